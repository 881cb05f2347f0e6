/*
 * Moves the player each frame by the input vector times playerSpeed and deltaTime, then clamps the
 * result to the playfield. It does nothing in dialog, game-over or paused states, or while the
 * shopping menu is open.
 */
using UnityEngine;

public class LDPlayerMovement : MonoBehaviour
{
	public float playerSpeed;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		if( GameManager.GetGameState() == EGameState.waiting_for_dialog
		   || GameManager.GetGameState() == EGameState.gameover
		   || GameManager.GetGameState() == EGameState.paused )
		   return;

		if(GameManager.theShoppingMenu.bActive)
			return;

		// get movement
		Vector2 moveVector = TM_InputManager.GetMoveVector();

		Vector2 curPos	= transform.position;
		curPos			+= moveVector * Time.deltaTime * playerSpeed;
		// z is forced to zero before clamping.
		transform.position = TM_Utilities.KeepTransformInPlayfield( new Vector3(curPos.x,curPos.y,0) );
	}
}
