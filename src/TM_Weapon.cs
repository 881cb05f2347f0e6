/*
 * StartBurst fires one projectile straight along the weapon's facing and one more for each listed
 * angle offset. It then refuses further bursts until BurstCooldown seconds of game time have
 * passed. Each projectile is a copy of the prefab placed at the weapon. It is given the weapon's
 * OwningCombatComponent so it passes over that component and its side, and it is sped up or scaled
 * by the weapon's settings.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Fires bursts of projectiles along its facing. A melee weapon fires a short-lived projectile.
/// </summary>
public class TM_Weapon : MonoBehaviour
{
	//==============================================
	// PUBLIC VARIABLES
	//==============================================
	public TM_Projectile		Prefab_Projectile;
	public float				BurstCooldown;
	public List<float>			AnglesToFireMultipleProjectilesFrom;
	public float				ShotInaccuracy;
	public float				ProjectileSpeedMultiplier = 1.0f;
	public float				ScaledSize;

	[HideInInspector]
	public TM_CombatComponent	OwningCombatComponent;

	//==============================================
	// PRIVATE VARIABLES
	//==============================================
	float						fCooldownEndTime;

	//==============================================
	// PUBLIC FUNCTIONS
	//==============================================
	public bool StartBurst()
	{
		if(Time.time < fCooldownEndTime)
			return false;

		// For example, at time 3.0 with a cooldown of 0.25, the next burst is possible from time
		// 3.25. A refused call returns false and leaves the end time unchanged.
		fCooldownEndTime = Time.time + BurstCooldown;

		FireProjectile(0.0f);
		if(AnglesToFireMultipleProjectilesFrom != null)
		{
			foreach(float fAngle in AnglesToFireMultipleProjectilesFrom)
				FireProjectile(fAngle);
		}
		return true;
	}

	//==============================================
	// PRIVATE FUNCTIONS
	//==============================================
	void FireProjectile(float fAngleOffset)
	{
		TM_Projectile proj = Instantiate(Prefab_Projectile);
		proj.owningCombatComponent	= OwningCombatComponent;
		// This changes the copy's speed, not the prefab's. With the default multiplier of 1, the
		// speed is unchanged.
		proj.fSpeed					*= ProjectileSpeedMultiplier;
		proj.transform.position		= transform.position;

		Vector3 rotation = transform.rotation.eulerAngles;
		// With ShotInaccuracy at 0 the range is empty, so the angle is exactly the facing plus the
		// offset.
		rotation.z += fAngleOffset + Random.Range(-ShotInaccuracy, ShotInaccuracy);
		proj.transform.rotation = Quaternion.Euler(rotation);

		if(ScaledSize != 0.0f)
			proj.transform.localScale *= 1.0f + ScaledSize;
	}
}
