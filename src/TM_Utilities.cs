using UnityEngine;

/// <summary>
/// Helpers shared by the game's scripts.
/// </summary>
public static class TM_Utilities
{
	//==============================================
	// PUBLIC VARIABLES
	//==============================================
	// the room's floor; the doors stand along its top edge
	public static float		PlayfieldMinX = -9.0f;
	public static float		PlayfieldMaxX = 9.0f;
	public static float		PlayfieldMinY = -5.0f;
	public static float		PlayfieldMaxY = 4.0f;

	//==============================================
	// PUBLIC FUNCTIONS
	//==============================================
	public static void PointSpriteInDirection(Vector2 vDirection, GameObject go)
	{
		// the same convention as the player's aim: up is 0, right is -90
		Vector3 rotation = go.transform.rotation.eulerAngles;
		rotation.z = Vector2.Angle(Vector2.up, vDirection);
		if(vDirection.x > 0.0f)
			rotation.z *= -1.0f;
		go.transform.rotation = Quaternion.Euler(rotation);
	}

	public static Vector3 KeepTransformInPlayfield(Vector3 vPos)
	{
		vPos.x = Mathf.Clamp(vPos.x, PlayfieldMinX, PlayfieldMaxX);
		vPos.y = Mathf.Clamp(vPos.y, PlayfieldMinY, PlayfieldMaxY);
		return vPos;
	}

	public static void CallSpellScript(string script, LDChanneledSpell spell, GameObject caster)
	{
		spell.transform.position = caster.transform.position;

		TM_Weapon weapon = spell.GetComponent<TM_Weapon>();
		if(weapon != null)
			weapon.OwningCombatComponent = caster.GetComponent<TM_CombatComponent>();

		spell.gameObject.SendMessage(script);
	}
}
