using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Moves its creature each frame by the move its AI asked for plus any pushes under way.
/// </summary>
public class LDAIMoveComponent : MonoBehaviour
{
	class Impetus
	{
		public Vector2	vVelocity;
		public float	fDecayTime;
		public float	fTimeLeft;
	}

	//==============================================
	// PRIVATE VARIABLES
	//==============================================
	LDCreatureAI_Base	myCreature;
	Vector2				vDesiredMove;
	List<Impetus>		impetuses = new List<Impetus>();

	//==============================================
	// PUBLIC FUNCTIONS
	//==============================================
	public void AddDesiredMoveThisFrame(Vector2 vMove)
	{
		vDesiredMove += vMove;
	}

	// Pushes along vDirection at fForce units a second, fading to nothing over fDecayTime.
	public void AddImpetus(Vector2 vDirection, float fForce, float fDecayTime, bool bReplace = false)
	{
		if(bReplace)
			impetuses.Clear();

		if(fDecayTime > 0.0f)
			impetuses.Add( new Impetus { vVelocity = vDirection * fForce, fDecayTime = fDecayTime, fTimeLeft = fDecayTime } );
	}

	//==============================================
	// UNITY FUNCTIONS
	//==============================================
	void Start()
	{
		myCreature = GetComponent<LDCreatureAI_Base>();
	}

	void Update()
	{
		if(myCreature.CanMove())
		{
			Vector2 vMove = vDesiredMove;
			foreach(Impetus impetus in impetuses)
			{
				vMove += impetus.vVelocity * (impetus.fTimeLeft / impetus.fDecayTime) * Time.deltaTime;
				impetus.fTimeLeft -= Time.deltaTime;
			}
			impetuses.RemoveAll(i => i.fTimeLeft <= 0.0f);

			transform.position = TM_Utilities.KeepTransformInPlayfield( transform.position + (Vector3)vMove );
		}

		vDesiredMove = Vector2.zero;
	}
}
