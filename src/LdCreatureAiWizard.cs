/*
 * A wizard enemy that keeps its distance from the nearest valid creature, fires ranged attacks and
 * has a timed big spell. Update advances the casting preparation before it re-checks the target,
 * then defers to the base class. While a cast is in progress, movement, normal attacks and
 * reactions to touching other enemies are all suppressed. Lore and artifact treasure power it up
 * by shortening spell timings.
 */
using UnityEngine;

public class LdCreatureAiWizard : LDCreatureAI_Base 
{
	// Use this for initialization
	public override void Start () 
	{
		base.Start();
		trackingTargetState = ETrackingTargetState.keep_distance;

		// The first big-spell countdown is drawn from the x to y range of TimeBetweenBigSpells as
		// it stands at spawn.
		fCountdownToBigCast = Random.Range(TimeBetweenBigSpells.x, TimeBetweenBigSpells.y);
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

		UpdateCastingPrep();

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
		// Holding still during a cast keeps the wizard from walking away from the target it is
		// casting at.
		if (castingState == ECastingState.casting_in_process)
		{
			return;
		}

		float fMinDist = GetTooCloseRange();
		float fMaxDist = fMinDist * 1.2f;
		Vector2 toTarget = currentTarget.transform.position - transform.position;
		float fTargDistance = toTarget.sqrMagnitude;

		trackingTargetState = ETrackingTargetState.advance_towards;
		// The same distance band as the ranger uses: squared distance under the minimum squared
		// backs away, over 1.2 times the minimum squared advances, and anything between stays put.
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
		// base.UpdateAttacks is skipped too while casting, so no attack logic runs at all until
		// the cast ends.
		if (castingState == ECastingState.casting_in_process)
		{
			// cant attack while casting
		}
		else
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
	}

	protected override void HandleTouchOtherEnemyAI(LDCreatureAI_Base otherAI)
	{
		if (castingState == ECastingState.casting_in_process)
		{
			return;
		}

		// otherwise...
		base.HandleTouchOtherEnemyAI(otherAI);
	}

	protected override void HandleTreasure(LDTreasureComponent treasure)
	{
		if (treasure.bCollected)
		{
			return;
		}

		// Weapons are returned before CollectMe, so they stay on the field. Money reaches
		// CollectMe without a power-up.
		if (treasure.treasureType == ETreasureType.weapons)
		{
			// no weapons treasure for wizards.. 
			return;
		}

		if (treasure.treasureType == ETreasureType.lore)
		{
			// cast extra times!
			PowerUp();
		}
		else if (treasure.treasureType == ETreasureType.artifact)
		{
			PowerUp(7);
		}

		treasure.CollectMe(false);
	}

	protected override void PowerUp(int iNumTimes = 1)
	{
		base.PowerUp(iNumTimes);

		// Each power-up multiplies both spell-interval bounds and the cast speed multiplier by
		// 0.7. An artifact's seven power-ups leave about 0.08 of each.
		for (int i = 0; i < iNumTimes; i++)
		{
			TimeBetweenBigSpells.x *= 0.7f;
			TimeBetweenBigSpells.y *= 0.7f;
			CastSpeedMultiplier *= 0.7f;
		}
	}


}
