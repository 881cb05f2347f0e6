/*
 * Runs a timed spell cast and then fires its effect. StartCast stores the caster and sets the
 * countdown to CastingTime times the multiplier, and Update ticks it down each frame. When the
 * countdown drops below zero, CastSpell tells the caster's creature AI that the cast is complete,
 * runs the named spell script, and then removes the component. OnSpellBroken skips the script and
 * only cleans up.
 */
using UnityEngine;

public class LDChanneledSpell : MonoBehaviour
{
	//==============================================
	// PUBLIC VARIABLES
	//==============================================

	public string		SpellName;
	public float		CastingTime;
	public string		ScriptToCallOnCast;

	public GameObject	CastingObject;
	public float		DamageRequiredToBreakCast;

	//==============================================
	// PRIVATE VARIABLES
	//==============================================
	bool				bCastingStarted;
	/// <summary>
	/// Seconds left in the cast. For example, CastingTime 3 with multiplier 0.5 gives 1.5 seconds.
	/// </summary>
	float				fTimeRemaining;

	//==============================================
	// PUBLIC FUNCTIONS
	//==============================================

	//==============================================
	// PRIVATE FUNCTIONS
	//==============================================


	//==============================================
	// UNITY FUNCTIONS
	//==============================================

	// Update is called once per frame
	public void Update()
	{
		if(bCastingStarted)
		{
			fTimeRemaining -= Time.deltaTime;

			// The test is strictly below zero, so the spell fires on the first frame after the
			// countdown passes zero.
			if(fTimeRemaining < 0.0f)
			{
				// The flag is cleared before CastSpell so that the cast cannot fire a second time.
				bCastingStarted = false;
				CastSpell();
			}
		}
	}

	public void StartCast( GameObject caster, float fCastTimeMultiplier = 1.0f )
	{
		CastingObject	= caster;
		bCastingStarted = true;
		fTimeRemaining	= CastingTime;

		fTimeRemaining *= fCastTimeMultiplier;
	}

	void CastSpell()
	{
		// The AI is notified before the script runs, so it resets its casting state and particle
		// even if the script has further effects.
		if( CastingObject != null )
		{
			LDCreatureAI_Base ai = CastingObject.GetComponent<LDCreatureAI_Base>();
			if(ai != null)
				ai.OnCastComplete();
		}

		TM_Utilities.CallSpellScript(ScriptToCallOnCast,this, CastingObject);
		Cleanup ();
	}

	void Cleanup()
	{
		bCastingStarted = false;
		// This destroys only this component, after 0.1 seconds, and leaves its GameObject in
		// place.
		Destroy(this, 0.1f);
	}

	public void OnSpellBroken()
	{
		Cleanup ();
	}
}
