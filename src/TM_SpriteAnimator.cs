/*
 * Shows on the SpriteRenderer the frame of the current animation matching the time since it was
 * set, looping through its frames. Start falls back to the first listed animation when none is
 * set. StopAnim freezes the timer and keeps the frame shown, and PlayAnim resumes it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays named animations, each a list of frames, on the object's SpriteRenderer.
/// </summary>
public class TM_SpriteAnimator : MonoBehaviour
{
	[System.Serializable]
	public class TM_SpriteAnimation
	{
		public string		name;
		public List<Sprite>	frames;
		public float		fFrameTime;
	}

	//==============================================
	// PUBLIC VARIABLES
	//==============================================
	public List<TM_SpriteAnimation>	animations = new List<TM_SpriteAnimation>();

	//==============================================
	// PRIVATE VARIABLES
	//==============================================
	TM_SpriteAnimation	currentAnim;
	float				fTimer;
	bool				bPaused;

	//==============================================
	// PUBLIC FUNCTIONS
	//==============================================
	public void SetAnimation(string animName)
	{
		// An unknown name leaves currentAnim null, so Update stops changing the sprite.
		currentAnim	= animations.Find(a => a.name == animName);
		fTimer		= 0.0f;
	}

	public void StartIfNotRunning(string animName)
	{
		if(currentAnim == null || currentAnim.name != animName)
			SetAnimation(animName);
	}

	public void StopAnim()
	{
		bPaused = true;
	}

	public void PlayAnim()
	{
		bPaused = false;
	}

	//==============================================
	// UNITY FUNCTIONS
	//==============================================
	void Start()
	{
		if(currentAnim == null && animations.Count > 0)
			currentAnim = animations[0];
	}

	void Update()
	{
		if(currentAnim == null || bPaused)
			return;

		fTimer += Time.deltaTime;
		// With a frame time of 0.2 and 0.5 seconds elapsed, 0.5 / 0.2 = 2.5 truncates to frame 2.
		// A one-frame animation always shows frame 0.
		int iFrame = (int)(fTimer / currentAnim.fFrameTime) % currentAnim.frames.Count;
		GetComponent<SpriteRenderer>().sprite = currentAnim.frames[iFrame];
	}
}
