/*
 * When its own Coin reports a consecutive pickup, spawns CoinsToSpawn coins in a wandering column
 * below it and adds each to Optimizer so they are toggled by camera height.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Coin))]
public class CoinSpawner : MonoBehaviour {
	public GameObject CoinPrefab;
	public float Beat; // "Tempo"
	public int CoinsToSpawn;
	public RuntimeAnimatorController CoinAnimController;
	
	public CanvasOptimizer Optimizer;
	
	// Use this for initialization
	void Start () {
		GetComponent<Coin>().OnCoinPickup += new Coin.CoinPickupEventHandler(SpawnCoins);
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	private void SpawnCoins() {
		var spawnHeight = 1.0f;
		
	    var indexes = new List<int>();
	    // Integer Random.Range excludes the maximum, giving -1, 0 or 1; this seed entry only
	    // steers the first coin.
	    indexes.Add(Random.Range(-1, 2));
	
	    var coinCount = 0;
	
	      while(coinCount < CoinsToSpawn){
	        // Each lane moves by -1, 0 or 1 and is clamped to -1..2, so x is -10, 0, 10 or 20.
	        indexes.Add(Mathf.Clamp(indexes[indexes.Count - 1] + Random.Range(-1, 2), -1, 2));
	
	        var spawnPos = Vector3.zero;
	        spawnPos.x = indexes[indexes.Count - 1] * 10;
	        spawnPos.y = transform.position.y - spawnHeight;
	
	        var coin = Instantiate(CoinPrefab, spawnPos, Quaternion.identity) as GameObject;
	        coin.GetComponent<Coin>().CoinIndex = coinCount++;
			
			// Assign the animator controller
			var coinAnimator = coin.GetComponent<Animator>();
			coinAnimator.runtimeAnimatorController = this.CoinAnimController;
			
			Optimizer.subjects.Add(coin);
	        // For example, Beat 0.5 places coins 1, 6 and 11 units below the spawner.
	        spawnHeight += (Beat * 10f);
	    }
	}
}
