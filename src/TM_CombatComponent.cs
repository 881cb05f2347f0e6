using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Takes the hits of projectiles for its object. A hit is accepted when one of the on-hit
/// functions returns true.
/// </summary>
public class TM_CombatComponent : MonoBehaviour
{
	//==============================================
	// PUBLIC VARIABLES
	//==============================================
	public EAllegiance		MyAllegiance;

	//==============================================
	// PRIVATE VARIABLES
	//==============================================
	List<System.Func<TM_Projectile,bool>>	onHitFunctions = new List<System.Func<TM_Projectile,bool>>();

	//==============================================
	// PUBLIC FUNCTIONS
	//==============================================
	public void AddOnHitFunction( System.Func<TM_Projectile,bool> onHit )
	{
		onHitFunctions.Add(onHit);
	}

	public bool OnHitByProjectile( TM_Projectile proj )
	{
		bool bAccepted = false;
		foreach(System.Func<TM_Projectile,bool> onHit in onHitFunctions)
			bAccepted |= onHit(proj);

		return bAccepted;
	}
}
