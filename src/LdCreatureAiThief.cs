using UnityEngine;
using System.Collections.Generic;

public class LdCreatureAiThief : LDCreatureAI_Base 
{
	List<GameObject> treasureIStole;
	public int MaxLootCount;

	// Use this for initialization
	public override void Start () 
	{
		base.Start();

		treasureIStole = new List<GameObject>();
	}
	
	// Update is called once per frame
	public override void Update () 
	{
		if (GameManager.GetGameState() != EGameState.gameplay || bDying)
		{
			return;
		}

		if (currentTarget != null)
		{
			// work out if the loot I'm aiming for has already been picked up.
			LDTreasureComponent treasure = currentTarget.GetComponent<LDTreasureComponent>();
			if (treasure != null)
			{
				// is the loot already collected?
				if (treasure.bCollected == true)
				{
					// can't steal this loot anymore. set target to invalid. 
					currentTarget = null;
				}
			}
		}

		if (currentTarget == null)
		{
			// find something to steal
			if (treasureIStole.Count < MaxLootCount)
			{
				// try to find money
				LDTreasureComponent closesttreasure = LookForTreasure(ETreasureType.money, true);
				if (closesttreasure != null)
				{
					currentTarget = closesttreasure.gameObject;
				}
			}

			if (currentTarget == null)
			{
				// find an exit
				TargetNearestExit();
				trackingTargetState = ETrackingTargetState.heading_for_exit;
			}
		}

		if (trackingTargetState == ETrackingTargetState.heading_for_exit)
		{
			if (currentTarget != null)
			{
				float distToExit = ((Vector2)(currentTarget.transform.position) - (Vector2)transform.position).sqrMagnitude;
				// An escape counts within a distance of 1 unit; both sides of the comparison are
				// squared, so this is the same as comparing squared distances.
				if (distToExit < 1.0f)
				{
					// escaped! 
					bEscaped = true;
					GetComponent<SpriteRenderer>().enabled = false;
					// The thief is hidden at once but destroyed a second later, so it disappears
					// on the spot.
					Destroy(gameObject, 1.0f);
				}
			}
		}

		base.Update();
	}

	protected override void UpdateAttacks()
	{
		// thieves will never attack.
	}

	protected override void HandleTreasure(LDTreasureComponent treasure)
	{
		if (treasure.bCollected)
		{
			return;
		}

		treasureIStole.Add(treasure.gameObject);

		if (treasure.treasureType == ETreasureType.artifact)
		{
			// golden sword power up
			PowerUp(7);
		}

		// The slowdown applies on every pickup, compounding to 0.9 per item.
		treasure.CollectMe(true);
		// slow guy down a bit. 
		moveSpeed *= 0.9f;
	}

	protected override void Die(TM_CombatComponent attacker)
	{
		if (bDying == false)
		{
			// drop treasure on death
			if (treasureIStole.Count > 0)
			{
				foreach (GameObject go in treasureIStole)
				{
					// Stolen treasure is reactivated and scattered within one unit of the thief,
					// kept inside the playfield.
					go.SetActive(true);
					LDTreasureComponent treasure = go.GetComponent<LDTreasureComponent>();
					Vector2 pos = transform.position;
					pos += Random.insideUnitCircle;
					pos = TM_Utilities.KeepTransformInPlayfield(pos);
					GameManager.PlaceTreasure(treasure, pos);
				}
			}
			base.Die(attacker);
		}
		else
		{
			base.Die(attacker);
		}
	}	

	protected override float GetTooCloseRange()
	{
		// Zero range means the thief never backs away from its target.
		return 0.0f;
	}

	protected override void PowerUp(int iNumTimes = 1)
	{
		base.PowerUp(iNumTimes);

		for (int i = 0; i < iNumTimes; i++)
		{
			moveSpeed ++;
			MaxLootCount ++;
		}
	}
}
