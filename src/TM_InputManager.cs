using UnityEngine;

/// <summary>
/// The game's controls: W A S D move, the arrows aim, Space fires the wand, LeftShift the claw.
/// </summary>
public static class TM_InputManager
{
	public static Vector2 GetMoveVector()
	{
		return GetAxes(KeyCode.D, KeyCode.A, KeyCode.W, KeyCode.S);
	}

	public static Vector2 GetAimVector()
	{
		return GetAxes(KeyCode.RightArrow, KeyCode.LeftArrow, KeyCode.UpArrow, KeyCode.DownArrow);
	}

	public static bool IsAnyFireKeyPressed(bool bAlt)
	{
		return Input.GetKey(bAlt ? KeyCode.LeftShift : KeyCode.Space);
	}

	public static bool IsAnyFireTriggerPulled(bool bAlt)
	{
		// a gamepad's left trigger is the alt fire, its right the main fire
		return Input.GetKey(bAlt ? KeyCode.JoystickButton6 : KeyCode.JoystickButton7);
	}

	public static bool HasBackBeenPressedDuringShoppingMode()
	{
		return Input.GetKeyDown(KeyCode.Escape);
	}

	public static bool IsShoppingPlacementButtonDown()
	{
		return Input.GetKeyDown(KeyCode.Return);
	}

	static Vector2 GetAxes(KeyCode right, KeyCode left, KeyCode up, KeyCode down)
	{
		Vector2 v = Vector2.zero;
		if(Input.GetKey(right))	v.x += 1.0f;
		if(Input.GetKey(left))	v.x -= 1.0f;
		if(Input.GetKey(up))	v.y += 1.0f;
		if(Input.GetKey(down))	v.y -= 1.0f;
		return v;
	}
}
