using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// class used to control waves.
/// </summary>
public class LDWaveManager : MonoBehaviour 
{
	int iMaxDoors = 6;

	List<GameObject> listOfDoors;
	Queue<GameObject> queueEnemiesToSpawnThisWave;

	bool bWaveReady;

	public int iWaveNum;
	float fTimeUntilNextSpawn;

	// Use this for initialization
	void Start () 
	{
		listOfDoors = new List<GameObject>();
	}

	/// <summary>
	/// Destroys all doors and resets the count
	/// </summary>
	public void StartNewGame()
	{
		foreach (GameObject door in listOfDoors)
		{
			// The short delay lets the doors finish this frame before they are removed; the list
			// is replaced right after, so stale references are dropped.
			Destroy(door, 0.1f);
		}
		listOfDoors = new List<GameObject>();
		iWaveNum = 0;
		bWaveReady = false;
	}
	
	public void Update()
	{
		// Nothing spawns until BuildWave has filled the queue, so the queue is never read before
		// it exists.
		if (bWaveReady == false)
		{
			return;
		}

		if (GameManager.GetGameState() != EGameState.gameplay)
		{
			return;
		}

		fTimeUntilNextSpawn -= Time.deltaTime;
		if (fTimeUntilNextSpawn < 0.0f)
		{
			// Spawn pace is integer-divided: at wave 5 the wave term takes off 0.2s (5/2 = 2), and
			// a queue of 45 takes off another 0.2s (45/20 = 2), giving a 0.6s delay.
			fTimeUntilNextSpawn = 1.0f;	// pace of spawns

			// every two rounds, get faster. 
			fTimeUntilNextSpawn -= (0.1f * (iWaveNum / 2));

			// the more in the list, the faster
			float fQueueSpeedAdjust = (queueEnemiesToSpawnThisWave.Count / 20 ) * 0.1f;
			fTimeUntilNextSpawn -= fQueueSpeedAdjust;
			if (fTimeUntilNextSpawn < 0.2f)
			{
				fTimeUntilNextSpawn = 0.2f;	// fastest spawn: 1 per 0.2 seconds
			}

			// faster spawn with more doors
			int iNumToSpawn = (NumDoors() / 3) + 1;
			for (int i = 0; i < iNumToSpawn; i++)
			{
				if (queueEnemiesToSpawnThisWave.Count > 0) 
				{
						// note: we're dequeueing from the queue, not peeking.
					GameObject creatureObject = queueEnemiesToSpawnThisWave.Dequeue();
					if (creatureObject != null)
					{
						// Assumes at least one door exists once a wave is ready; Random.Range with
						// int bounds never returns the upper bound, so any door can be picked.
						GameObject doorObject = listOfDoors[Random.Range(0, listOfDoors.Count)];

						Vector3 creaturePos = doorObject.transform.position;
						creaturePos.y -= 0.5f;
						GameManager.AddCreatureToRoom(creatureObject, creaturePos);
					}
				}
			}
		}
	}

	public GameObject GetClosestDoor(Vector3 vOrigin)
	{
		float closestDoorDist = float.MaxValue;
		GameObject closestDoor = null;

		foreach (GameObject door in listOfDoors)
		{
			float dist = (door.transform.position - vOrigin).sqrMagnitude;
			if (dist < closestDoorDist)
			{
				closestDoor = door;
				closestDoorDist = dist;
			}
		}

		return closestDoor;
	}


// WAVE INFO
	public void AdvanceWave()
	{
		iWaveNum ++;
		BuildWave();
	}

	public void BuildWave()
	{
		// Wave 1 with no treasure and two doors gives 5 fighters and nothing else; wave 4 gives 8
		// fighters, 4 rangers, 2 wizards and 1 thief.
		int iExtraFighters = iWaveNum / 5;

		int fighters =  4 + iWaveNum + iExtraFighters;	// fighters, on at first wave
		int rangers 	= 0;	// rangers. start at wave2
		int wizards		= 0;// wizards start at wave 3
		int thieves		= 0;// thieves start at wave 4
		int knights		= 0;

		if (iWaveNum >= 2)
		{
			rangers = fighters/2;
		}
		if (iWaveNum >= 3)
		{
			wizards = fighters/4;
		}
		if (iWaveNum >= 4)
		{
			thieves = fighters/5;
		}

		// if there's larger quantities of money treasure, add more enemies.
		int iNumMoneyUnits = GameManager.TreasureTypeCount[(int)ETreasureType.money ];
		int iNumWeaponsUnits = GameManager.TreasureTypeCount[(int)ETreasureType.weapons ];
		int iNumLoreUnits = GameManager.TreasureTypeCount[(int)ETreasureType.lore ];
		int iNumArtifactUnits = GameManager.TreasureTypeCount[(int)ETreasureType.artifact ];
		if (iNumMoneyUnits > 5)
		{
			fighters += iNumMoneyUnits / 3;
			rangers += iNumMoneyUnits / 3;
			wizards += iNumMoneyUnits / 3;
			thieves += iNumMoneyUnits / 2;
		}
		if (iNumWeaponsUnits > 2)
		{
			fighters += iNumWeaponsUnits / 2;
		}
		if (iNumLoreUnits > 1)
		{
			wizards += iNumLoreUnits / 2;
		}
		if (iNumArtifactUnits > 0)
		{
			fighters += 5 * iNumArtifactUnits;
			rangers += 5 * iNumArtifactUnits;
			wizards += 5 * iNumArtifactUnits;
			thieves += 5 * iNumArtifactUnits;
			knights += iNumArtifactUnits;
		}

		// The dragon bonus adds knights only from wave 10 upward, because of integer division.
		if (GameManager.creaturesInRoom.Exists(c => c.name.Contains("dragon")) == true)
		{
			knights += iWaveNum / 10;
		}

		// if there's more than 2 doors total, up the number of enemies.
		int numExtraDoors = NumDoors() - 2;
		if (numExtraDoors > 0)
		{
			// every door after the second will yield 30% more enemies. 
			float fExtraMultiplier = numExtraDoors * 0.3f;
			fighters += (int) (fighters * fExtraMultiplier);
			rangers += (int) (rangers * fExtraMultiplier);
			wizards += (int) (wizards * fExtraMultiplier);
			thieves += (int) (thieves * fExtraMultiplier);
		}

		// Treasure and door bonuses are applied first and the early-wave bans come after, so
		// wizards and thieves stay at zero before waves 3 and 4 whatever treasure is held.
		if (iWaveNum < 3) 
		{
			wizards = 0;
		}
		if (iWaveNum < 4) 
		{
			thieves = 0;
		}


		// build the queue
		queueEnemiesToSpawnThisWave = new Queue<GameObject>();
		for (int i = 0; i < fighters; i++)
		{
			queueEnemiesToSpawnThisWave.Enqueue(Resources.Load<GameObject>("Prefabs/prefab_enemy_fighter"));
		}
		for (int i = 0; i < rangers; i++)
		{
			queueEnemiesToSpawnThisWave.Enqueue(Resources.Load<GameObject>("Prefabs/prefab_enemy_ranger"));
		}
		for (int i = 0; i < wizards; i++)
		{
			queueEnemiesToSpawnThisWave.Enqueue(Resources.Load<GameObject>("Prefabs/prefab_enemy_wizard"));
		}
		for (int i = 0; i < thieves; i++)
		{
			queueEnemiesToSpawnThisWave.Enqueue(Resources.Load<GameObject>("Prefabs/prefab_enemy_thief"));
		}
		for (int i = 0; i < knights; i++)
		{
			queueEnemiesToSpawnThisWave.Enqueue(Resources.Load<GameObject>("Prefabs/prefab_enemy_knight"));
		}

		bWaveReady = true;
	}
	public bool AllSpawnsComplete()
	{
		// Throws if called before the first BuildWave, because the queue is only created there.
		return (queueEnemiesToSpawnThisWave.Count == 0); // this will get smaller as we spawn
	}

// DOOR STUFF
	public void AddDoorToList(GameObject doorObject)
	{
		if (listOfDoors == null)
		{
			listOfDoors = new List<GameObject>();
		}

		// Adding the same door twice is ignored, so the door count does not grow twice.
		if (listOfDoors.Contains(doorObject) == false)
		{
			listOfDoors.Add(doorObject);
		}
	}


	public bool CanDoorBeBuiltHere(Vector3 vPos)
	{
		if ((listOfDoors != null) && (listOfDoors.Count > 0))
		{
			switch (listOfDoors.Count)
			{
			case 0:
			case 1:
				return true;
			case 2:
				// already two doors on the grid. we can only build more to the sides
				return true;
			}

			return true;
		}
		else
		{
			return true;
		}
	}


	public bool CanAddDoor()
	{
		// Throws if called before Start has created the list and no door has been added.
		return (listOfDoors.Count < iMaxDoors);
	}


	public void IncreaseDoorCount()
	{
		if (CanAddDoor() == false)
		{
			return; 	// extra safety check :/
		}
		// Doors 3 and 5 go left of door 0, and doors 4 and 6 go right of door 1; door counts 1 and
		// 2 fall through and build at door 0's position. This assumes at least one door already
		// exists.
		int iNextDoorNum = listOfDoors.Count + 1;
		Vector3 vDesiredPos = listOfDoors[0].transform.position;
		switch (iNextDoorNum)
		{
		case 3:
			vDesiredPos.x -= 3.0f;
			break;
		case 5:
			vDesiredPos.x -= 7.0f;
			break;

		case 4:
			vDesiredPos = listOfDoors[1].transform.position;
			vDesiredPos.x += 3.0f;
			break;
		case 6:
			vDesiredPos = listOfDoors[1].transform.position;
			vDesiredPos.x += 7.0f;
			break;
		}

		// Only asks GameManager to build; the door is counted once it comes back through
		// AddDoorToList.
		GameManager.BuildDoor(vDesiredPos);
	}

	public int NumDoors()
	{
		return listOfDoors.Count;
	}



}
