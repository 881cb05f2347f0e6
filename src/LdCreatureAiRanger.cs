/*
 * A ranger enemy that targets the nearest valid creature, holds itself in a distance band around
 * that target and fires its ranged weapon once the target is within range. Update clears a target
 * that is no longer valid, picks a new one when none is held, then hands off to the base class,
 * which drives the movement and attack overrides below. Weapon and artifact treasure power it up;
 * lore treasure is left where it lies.
 */
using UnityEngine;
using System.Collections.Generic;

public class LdCreatureAiRanger : LDCreatureAI_Base 
{
	// Use this for initialization
	public override void Start () 
	{
		base.Start();
		// Starts in keep_distance, so the ranger does not close in before its first movement
		// update.
		trackingTargetState = ETrackingTargetState.keep_distance;
	}
	
	// Update is called once per frame
	public override void Update () 
	{
		if (GameManager.GetGameState() != EGameState.gameplay)
		{
			return;
		}
		if (bDying)
		{
			return;
		}

		// A target that is valid one frame can stop being valid later, so it is checked again each
		// frame before the ranger attacks or moves.
		if (currentTarget != null)
		{
			LDCreatureAI_Base enemyAI = currentTarget.GetComponent<LDCreatureAI_Base>();
			if (enemyAI != null)
			{
				// is the target still fighting?
				if (enemyAI.IsValidTarget() == false)
				{
					// can't attack this enemy creature anymore. set target to invalid. 
					currentTarget = null;
				}
			}
		}

		if (currentTarget == null)
		{
			// find someone to attack
			PickNearestTarget();
		}

		base.Update();
	}

	protected override void MoveTowardTarget ()
	{
		if (currentTarget == null)
		{
			return;
		}
		// The ranger stays still inside a band from GetTooCloseRange to 1.2 times it. With a range
		// of 5, squared distances under 25 back off, over 36 advance, and anything between leaves
		// it in place.
		float fMinDist = GetTooCloseRange();
		float fMaxDist = fMinDist * 1.2f;
		Vector2 toTarget = currentTarget.transform.position - transform.position;
		// This is a squared distance, so the bounds below are squared too, which avoids a square
		// root.
		float fTargDistance = toTarget.sqrMagnitude;

		trackingTargetState = ETrackingTargetState.advance_towards;
		if (fTargDistance < (fMinDist * fMinDist))
		{
			// too close -- move away
			AvoidTarget();
			trackingTargetState = ETrackingTargetState.keep_distance;
		}
		else if (fTargDistance > (fMaxDist*fMaxDist))
		{
			base.MoveTowardTarget();
		}
	}

	public override bool OnHitByProjectile(TM_Projectile proj)
	{
		return base.OnHitByProjectile(proj);
	}

	protected override void UpdateAttacks()
	{
		if (currentTarget != null)
		{
			// get angle to target
			Vector2 toTarget = currentTarget.transform.position - transform.position;
			if (toTarget.sqrMagnitude < (RangedAttackRange *RangedAttackRange))
			{
				StartRangedAttack(RangedWeapon, toTarget.normalized, RangedAttack_StillTime);
			}
		}


		base.UpdateAttacks();
	}

	protected override void HandleTreasure(LDTreasureComponent treasure)
	{
		if (treasure.bCollected)
		{
			return;
		}

		if (treasure.treasureType == ETreasureType.lore)
		{
			// no ranger treasure in lore... 
			return;
		}

		if (treasure.treasureType == ETreasureType.weapons)
		{
			PowerUp();
		}
		else if (treasure.treasureType == ETreasureType.artifact)
		{
			PowerUp(7);
		}

		treasure.CollectMe(false);
	}

	/// <summary>
	/// For each power-up the burst cooldown is multiplied by 0.7 and one extra projectile angle
	/// between -5 and 5 is added. An artifact's seven power-ups leave about 0.08 of the cooldown
	/// and add seven angles.
	/// </summary>
	protected override void PowerUp(int iNumTimes = 1)
	{
		base.PowerUp(iNumTimes);

		if (RangedWeapon != null)
		{
			// add a shot! special fire count
			for (int i = 0; i < iNumTimes; i++)
			{
				RangedWeapon.BurstCooldown *= 0.7f;
				if (RangedWeapon.AnglesToFireMultipleProjectilesFrom == null)
				{
					// Created on first use, because the weapon may start with no extra-angle list.
					RangedWeapon.AnglesToFireMultipleProjectilesFrom = new List<float>();
				}
				RangedWeapon.AnglesToFireMultipleProjectilesFrom.Add(Random.Range(-5.0f, 5.0f));
			}
		}
	}

}
