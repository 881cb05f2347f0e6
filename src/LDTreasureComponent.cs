/*
 * A pickup. CollectMe runs once: it notifies GameManager, hides the item, plays its sound, and
 * destroys it after one second unless told to keep it.
 */
using UnityEngine;

public class LDTreasureComponent : MonoBehaviour
{
	public ETreasureType			treasureType;
	
	public AudioClip				clip_OnCollected;

	public bool						bCollected;

	public int						AddedHype;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void CollectMe(bool bDontDestroy = false)
	{	
		// The flag ensures GameManager is notified only once per item.
		if(bCollected)
			return;
		
		bCollected = true;

		GameManager.OnTreasurePickedUp(this);

		gameObject.SetActive(false);
		TM_AudioManager.PlayClip( clip_OnCollected );

		if(!bDontDestroy)
			Destroy(gameObject, 1.0f);
	}
}
