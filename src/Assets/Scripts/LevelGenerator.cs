/*
 * Builds a vertical level once, a frame after Start, with depth growing downward as world y = -10
 * × NextLoc. Checkpoint markers follow a randomly sized X/O rhythm, one per Beat. Coin rows trace
 * a column path that steps by at most one per row. Obstacles every four beats avoid the path's
 * columns where possible. Three stars go at fixed heights and a landing platform at the bottom.
 * rowPos is shared between the coin and obstacle phases.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class LevelGenerator : MonoBehaviour
{
	public float Beat = 3.5f;
	public float LevelHeight = 300;

	public List<GameObject> BasicBlock;
	public GameObject LandingPlatform;
	public GameObject SafePrefab;
	public GameObject StarPrefab;
	public GameObject StartCliffPrefab;
	public GameObject CheckpointBellPrefab;
	public GameObject CheckpointBeatPrefab;
	public Transform CoinHolder;
	public Transform CheckpointHolder;
	public Transform ObstacleHolder;
	public GameObject PostGameCanvasRef;

	public Image HeightIndicator;
	public Color HeightIndicatorColor;

	public int MinRowStep = 1;
	public int MaxRowStep = 5;

	public CanvasOptimizer Optimizer;

    public string _Rythm = "XXOXXOXXO";

    // Use this for initialization
    IEnumerator Start()
	{
		yield return new WaitForEndOfFrame();
		GenerateRows();
	}

    private void GenerateRows() {
        // Base is 8..31 and Second lies between Base/4 and Base/2 inclusive, e.g. Base 12 gives
        // 3..6.
        int Base = Random.Range(8, 32);
        int Second = Random.Range(Base / 4, Base / 2 + 1);
        print("Base: " + Base + "," + Second);
        _Rythm = EuclideanRhytm.Bjorklund(Base, Second, "X", "O");
        print("Rhytm (" + Base + "," + Second + "): " + _Rythm);

        int beatIndex = 0;
        float NextLoc = Beat * 2f;

		// With defaults Beat 3.5 and LevelHeight 300, markers start at NextLoc 7 (y −70) and run
		// while NextLoc < 3000. Each beat uses the next rhythm character, wrapping around; 'X'
		// gives a bell.
		while (NextLoc < LevelHeight*10f)
        {
            if (_Rythm[beatIndex % _Rythm.Length] == 'X') {
                GameObject checkBell = Instantiate(CheckpointBellPrefab, new Vector3(0f, NextLoc * -10, 0), Quaternion.identity) as GameObject;
                checkBell.transform.SetParent(CheckpointHolder);
            }
            else {
                GameObject checkBeat = Instantiate(CheckpointBeatPrefab, new Vector3(0f, NextLoc * -10, 0), Quaternion.identity) as GameObject;
                checkBeat.transform.SetParent(CheckpointHolder);
            }

            NextLoc += Beat;
            beatIndex++;
		}

        NextLoc = Beat;
        List<int> rowPos = new List<int>();
        // Integer Range excludes the maximum, so the starting column is −1, 0 or 1.
        int LastCoinDex = Random.Range(-1, 2);

        rowPos.Add(LastCoinDex);

        int coinCounter = 0;

		while (NextLoc < LevelHeight * 10f)
		{
			// rowPos[k] is the column for NextLoc = k × Beat; each step is −1, 0 or +1, clamped to
			// −1..2.
			rowPos.Add(Mathf.Clamp(rowPos[rowPos.Count - 1] + Random.Range(-1, 2), -1, 2));

			Vector3 coinPos = Vector3.zero;
			coinPos.x = rowPos[rowPos.Count - 1] * 10;
			// Coin rows sit one beat deeper than NextLoc.
			coinPos.y = NextLoc * -10 - Beat * 10f;

			GameObject coinRow = Instantiate(SafePrefab, coinPos, Quaternion.identity) as GameObject;
			coinRow.transform.SetParent(CoinHolder);
			coinRow.GetComponent<Coin>().CoinIndex = coinCounter++;
			Optimizer.subjects.Add(coinRow);
			NextLoc += Beat;
		}

		// Stars go above the start at y 32, 132 and 232, in columns −2..2.
		for (int i = 0; i < 3; i++)
		{
			int r = Random.Range(-2, 3);
			GameObject Star = Instantiate(StarPrefab, new Vector3(r * 10, 32 + (i * 100), 0), Quaternion.identity) as GameObject;
			CoinSpawner cs = Star.GetComponent<CoinSpawner>();
			cs.Optimizer = Optimizer;
		}

		NextLoc = Beat * 2.5f;

		int BlockCounter = 0;
		while (NextLoc < LevelHeight * 10f)
		{
			int whileCut = 0;

			int r = Random.Range(-2, 3);

			// Redraws r while it equals rowPos at floor or ceil of NextLoc / Beat, e.g. 8.75 / 3.5
			// = 2.5 checks rowPos[2] and rowPos[3]. After six redraws the last r is kept.
			while (rowPos[Mathf.FloorToInt(NextLoc / Beat)] == r || rowPos[Mathf.CeilToInt(NextLoc / Beat)] == r)
			{
				if (whileCut > 5)
				{
					print("Counter overflow");
					break;
				}

				r = Random.Range(-2, 3);
				whileCut++;
			}
			BlockCounter++;

            // With no block prefabs nothing is placed, though the counter still advances.
            if (BasicBlock.Count > 0)
            {
                GameObject block = BasicBlock[Random.Range(0, BasicBlock.Count)];

                GameObject newBlock = Instantiate(block, new Vector3(r * 10, NextLoc * -10, 0), Quaternion.identity) as GameObject;
                newBlock.transform.SetParent(ObstacleHolder);
            }

            NextLoc += Beat*4;
		}

		GameObject platform = Instantiate(LandingPlatform, new Vector3(0, -LevelHeight * 100.5f - 6f, 50), Quaternion.identity) as GameObject;
		// LandingDetector.Start later replaces this with the tagged canvas it finds itself.
		platform.GetComponent<LandingDetector>().PostGameCanvasRef = PostGameCanvasRef;
	}

	/// <summary>
	/// Called by LevelGeneratorHandler when this generator is activated.
	/// </summary>
	public void SetHeightIndicatorColor()
	{
		HeightIndicator.color = HeightIndicatorColor;
	}

	/// <summary>
	/// Returns 0 or 1 at index 1, always −1 at index 5, and −1 or 0 otherwise, since the integer
	/// maximum is exclusive.
	/// </summary>
	int Change(int posIndex)
	{
		if (posIndex == 1)
		{
			return Random.Range(0, 2);
		}
		else if (posIndex == 5)
		{
			return Random.Range(-1, 0);
		}
		else
		{
			return Random.Range(-1, 1);
		}
	}
}
