/*
 * Each frame, tries a ranged burst in a random direction before the base attacks.
 */
using UnityEngine;

public class LDCreatureAIKnight : LdCreatureAiFighter
{
	protected override void UpdateAttacks ()
	{
		StartRangedAttack(RangedWeapon, Random.insideUnitCircle, 0.0f);
		
		base.UpdateAttacks ();
	}

}
