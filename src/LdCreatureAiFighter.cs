using UnityEngine;

public class LdCreatureAiFighter : LDCreatureAI_Base 
{
	// Use this for initialization
	public override void Start () 
	{
		base.Start();
	}
	
	// Update is called once per frame
	public override void Update () 
	{
		if (GameManager.GetGameState() != EGameState.gameplay)
		{
			return;
		}
		// A dying creature neither retargets nor runs base behaviour.
		if (bDying)
		{
			return;
		}

		if (currentTarget != null)
		{
			// A target without LDCreatureAI_Base is kept as it is; only a creature that is no
			// longer valid gets dropped.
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
			// Squared lengths are compared, so the range is squared too.
			if (toTarget.sqrMagnitude < (MeleeAttackRange * MeleeAttackRange))
			{
				StartMeleeAttack(MeleeWeapon, toTarget.normalized, MeleeAttack_StillTime);
			}
		}


		base.UpdateAttacks();
	}

	protected override float GetTooCloseRange()
	{
		return MeleeAttackRange;
	}

	protected override void HandleTreasure(LDTreasureComponent treasure)
	{
		if (treasure.bCollected)
		{
			return;
		}

		if (treasure.treasureType == ETreasureType.lore)
		{
			// no fighter treasure in lore... 
			return;
		}

		if (treasure.treasureType == ETreasureType.weapons)
		{
			PowerUp();
		}
		else if (treasure.treasureType == ETreasureType.artifact)
		{
			// An artifact counts as seven weapon pickups.
			PowerUp(7);
		}

		treasure.CollectMe(false);
	}

	protected override void PowerUp(int iNumTimes = 1)
	{
		base.PowerUp(iNumTimes);

		if (MeleeWeapon != null)
		{
			for (int i = 0; i < iNumTimes; i++)
			{
				// Each stack shortens the cooldown by 30%: one pickup gives 0.7x, and an artifact
				// gives 0.7^7, about 0.08x.
				MeleeWeapon.BurstCooldown *= 0.7f;
			}
		}


	}
}
