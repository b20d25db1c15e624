using UnityEngine;
using System.Collections.Generic;

public class EuclideanRhytm : MonoBehaviour {

	public static string Rythm(int m, int k){
		
		return "mo";
	}
	
	/// <summary>
	/// Greatest common divisor by Euclid's algorithm; e.g. (8, 3) → (3, 2) → (2, 1) → (1, 0) gives
	/// 1.
	/// </summary>
	public static int RhythmBinary(int m, int k){
		if(k == 0) return m;
		return RhythmBinary(k, m%k);
	}
	
	
	/*
	 *	Toussaint, G.T. (2005) "The Euclidean Algorithm Generates Traditional Musical Rhythms," 
	 *  Proceedings of BRIDGES: Mathematical Connections in Art, Music and Science, pp. 47-56
	 */
	
	/*
		bjorklund(steps,pulses)
			 1. input: pulses ≤ steps
			 2. if pulses = 0 or pulses = steps,
				   return a uniform rhythm of given length
			 3. r =remainder of steps divided by pulses
			 4. let a = array of pulses+1 1's and remaining 0's
 
			 5. while r > 1
				let L = 1st element of a
				remove 1st element of a
 
				// Let A be the list of arrays in L, and B the list of arrays in a
				while A is not empty
					move 1st array from A to the end of B
				end
				let a = L
			6. Append remaining 0's in B to the arrays in a to create final rhythm
		 7. output: Euclidean rhythm E(p,s)
	*/
	
	public static string Bjorklund(int length, int hits, string X, string O) {
		// Starts with hits X strings followed by O strings; e.g. length 8, hits 3 with "x" and "."
		// ends as "x..x..x.".
		var tmp = new List<string>();
		
		for(int i = 0; i < length ; i++) {
			tmp.Add(i < hits ? X : O);	
		}
		int j = 0, k = hits;
		List<string> res = new List<string>();
		while(j < hits && k < length) {
			res.Add(tmp[j++] + tmp[k++]);
		}
		while (j < hits) {
			res.Add(tmp[j++]);
		}
		while (k < length) {
			res.Add(tmp[k++]);
		}
		// Each pass pairs the first k groups with trailing ones, and k becomes the smaller of the
		// two counts.
		return _BjorklundIteration(res, Mathf.Min(hits, length - hits));
	}
	
	static string _BjorklundIteration(List<string> tmp, int k) {
		List<string> res = new List<string>();
		// Hits of 0 or equal to length make k 0, so the result is all O or all X; otherwise it
		// stops when one remainder group or none is left.
		if (k == 0 || tmp.Count - k <= 1) {
			return MergeSubRhytms(tmp);
		}
		var j = 0; var kPrim = k;
		while (j < k && kPrim < tmp.Count) {
			res.Add(tmp[j++] + tmp[kPrim++]);
		}
		while (j < k) {
			res.Add(tmp[j++]);
		}
		while (kPrim < tmp.Count) {
			res.Add(tmp[kPrim++]);
		}
		return _BjorklundIteration(res, Mathf.Min(k, tmp.Count - k));
	}
	
	static string DebugTMP(List<string> tmp){
		var s = string.Empty;
		foreach (string p in tmp)
		{
			s = s + "["+p+"]";
		}
		return s;
	}
	
	static string MergeSubRhytms(List<string> subRythms) {
		var s = string.Empty;
		foreach(string p in subRythms) {
			s += p;
		}
		return s;
	}
}
