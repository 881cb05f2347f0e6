/*
 * Player combat and shop placement. Start links both weapons to the combat component, registers
 * the hit callback, and rebuilds the main weapon through PrepareForNewGame. Update does nothing in
 * dialog, game-over or paused states, or once health reaches zero. While the shopping menu is
 * open, it only handles the back input. In shopping mode, it places the chosen prefab at a marker
 * and pays for it with souls. Otherwise, it aims and fires both weapons. Each hit costs one health
 * point and grants one second of blinking invincibility. Wand ranks tune the main weapon.
 */
using UnityEngine;
using System.Collections.Generic;

public class LDPlayer : MonoBehaviour
{
	//==============================================
	// PUBLIC VARIABLES
	//==============================================
	public TM_Weapon				mainWeapon;
	public TM_Weapon				clawWeapon;


	//==============================================
	// PRIVATE VARIABLES
	//==============================================
	TM_CombatComponent				myCombatComponent;

	// shopping
	bool							bInShoppingMode;
    [HideInInspector]
	public bool						bIgnoreInputThisFrame;
	[HideInInspector]
	public GameObject				shoppingMode_PrefabToPlace;
	public GameObject				shoppingMode_PlacementMarker;

	//==============================================
	// PUBLIC FUNCTIONS
	//==============================================
	
	//==============================================
	// PRIVATE FUNCTIONS
	//==============================================
	
	//==============================================
	// UNITY FUNCTIONS
	//==============================================


	// Upgradables
	public int						CurrentMaxHealth;
	public int						iHealth;
	public int						iCurrentWandRank = 1;
	public int						DefaultMaxHealth = 3;
	/// <summary>
	/// A positive value means hits are ignored and the sprite blinks.
	/// </summary>
	public float					fInvincibilityTimer;

	// sounds
	public AudioClip				clip_takeHit;
	public AudioClip				clip_die;
	
	//==============================================
	// Start player
	//==============================================
	void Start()
	{
		myCombatComponent = GetComponent<TM_CombatComponent>();
		mainWeapon.OwningCombatComponent = myCombatComponent;
		clawWeapon.OwningCombatComponent = myCombatComponent;
		myCombatComponent.AddOnHitFunction( OnHitByProjectile );

		// Must run after myCombatComponent is set, because it assigns that component to the new
		// weapon.
		PrepareForNewGame();
	}

	public void PrepareForNewGame()
	{
		// stats
		CurrentMaxHealth = DefaultMaxHealth;
		iHealth = CurrentMaxHealth;
		fInvincibilityTimer = 0.0f;
		iCurrentWandRank  = 1;

		// visuals
		if(mainWeapon != null)
			Destroy( mainWeapon.gameObject );

		GameObject go = Instantiate( Resources.Load<GameObject>("Prefabs/prefab_weapon_player_main") );
		go.transform.position = transform.position;
		go.transform.parent = transform;
		mainWeapon = go.GetComponent<TM_Weapon>();
		mainWeapon.OwningCombatComponent = myCombatComponent;

		// Re-shows the sprite that OnHitByProjectile hid on death.
		GetComponent<SpriteRenderer>().enabled = true;
	}
	
	//==============================================
	void Update()
	{
		if( GameManager.GetGameState() == EGameState.waiting_for_dialog
			|| GameManager.GetGameState() == EGameState.gameover
			|| GameManager.GetGameState() == EGameState.paused )
			return;
		
		if(iHealth <= 0)
			return;

		if(GameManager.theShoppingMenu.bActive)
		{
			if(TM_InputManager.HasBackBeenPressedDuringShoppingMode())
			{
				// Leaving the menu when hype does not exceed threat goes to
				// HandleMoreThreatThanHype. A tie counts as too much threat.
				if(GameManager.CurrentHype <= GameManager.CurrentThreat)
					GameManager.HandleMoreThreatThanHype();
				else
					GameManager.EndShoppingMode();
			}
			// Returns whether or not back was pressed, so nothing else runs this frame, including
			// the invincibility countdown.
			return;
		}

		// are we in shopping mode?
		if(bInShoppingMode)
		{
			UpdatePlacePrefab();

			if(TM_InputManager.HasBackBeenPressedDuringShoppingMode())
			{
				// In placement mode, back reopens the shopping menu.
				GameManager.theShoppingMenu.SetActive(true);
			}
		}
		else
		{
			UpdateWeapon(mainWeapon, false);
			UpdateWeapon(clawWeapon, true);
		}

		// did we just get hit?
		if(fInvincibilityTimer > 0.0f)
		{
			SpriteRenderer sr = GetComponent<SpriteRenderer>();
			// Toggling every frame makes the sprite blink.
			sr.enabled = !sr.enabled;
			
			fInvincibilityTimer -= Time.deltaTime;
			// Makes sure the sprite ends visible whatever the toggle state.
			if(fInvincibilityTimer <= 0.0f)
				sr.enabled = true;
		}

		bIgnoreInputThisFrame = false;
	}

	public void IncreaseWandRank()
	{
		iCurrentWandRank ++;
		// Reapplies the full settings for the new rank.
		UpdateWandToCurrentRank();
	}

	public void IncreaseMaxHealth()
	{
		CurrentMaxHealth ++;
		HealToFull ();
	}

	public void HealToFull()
	{
		iHealth = CurrentMaxHealth;
	}

	// Shopping
	public void SetShoppingMode(bool active)
	{
		bInShoppingMode = active;

		if(shoppingMode_PlacementMarker != null)
			shoppingMode_PlacementMarker.SetActive( bInShoppingMode );

		// Both weapons are hidden while placing and shown again afterwards. Both must be non-null.
		mainWeapon.gameObject.SetActive(!bInShoppingMode);
		clawWeapon.gameObject.SetActive(!bInShoppingMode);
	}

	public void SetShoppingPrefab(GameObject prefab)
	{
		if(prefab == null)
			return;
		
		shoppingMode_PrefabToPlace = prefab;
		
		SpriteRenderer markerSR	= shoppingMode_PlacementMarker.GetComponent<SpriteRenderer>();
		SpriteRenderer prefabSR	= prefab.GetComponent<SpriteRenderer>();
		
		markerSR.sprite			= prefabSR.sprite;
		// A grey, translucent copy of the prefab's sprite serves as the placement preview.
		markerSR.color			= new Color(0.5f,0.5f,0.5f,0.8f);
	}

	void UpdateWeapon(TM_Weapon thisWeapon, bool bUseAltFire)
	{
		TM_SpriteAnimator sa = thisWeapon.GetComponent<TM_SpriteAnimator>();

		Vector2 aimVector = TM_InputManager.GetAimVector();

		if(aimVector != Vector2.zero)
		{
			// turn to face the direction I'm aiming
			Vector3 rotation = thisWeapon.transform.rotation.eulerAngles;
			// Vector2.Angle is unsigned (0 to 180), so right-hand aims are negated. For example,
			// aim (1,0) gives 90, then -90, pointing right.
			rotation.z = Vector2.Angle(Vector2.up, aimVector);
			if(aimVector.x > 0.0f)
				rotation.z *= -1.0f;
			thisWeapon.transform.rotation = Quaternion.Euler(rotation);
		}

		// start an attack bursting weapon if we're firing
		if( TM_InputManager.IsAnyFireKeyPressed(bUseAltFire) ||
			TM_InputManager.IsAnyFireTriggerPulled(bUseAltFire))
		{
			// StartBurst is called on every frame the fire input is held.
			thisWeapon.StartBurst();

			if(sa != null)
				sa.StartIfNotRunning("fire");
		}
		else
		if(sa != null)
		{
			sa.SetAnimation("idle");
		}
	}

	void UpdatePlacePrefab()
	{
		// rotate to aim
		Vector2 aimVector = TM_InputManager.GetAimVector();

		if(aimVector != Vector2.zero)
		{
			// The marker sits 1.2 units along the aim from the player. It stays where it was when
			// there is no aim input.
			shoppingMode_PlacementMarker.transform.position = transform.position + (Vector3)aimVector*1.2f;
		}

		if( !bIgnoreInputThisFrame )
		{
			if( TM_InputManager.IsShoppingPlacementButtonDown() )
			{
				// A prefab with a treasure component is priced by GameManager. Any other prefab is
				// treated as a creature and priced by its PlacementCost. Souls equal to the cost
				// are enough, and they are spent after placing.
				LDTreasureComponent treasure = shoppingMode_PrefabToPlace.GetComponent<LDTreasureComponent>();

				if(treasure != null)
				{
					int cost = GameManager.GetCostToPlaceTreasure(treasure.treasureType);
					if(GameManager.CurrentSouls >= cost)
					{
						GameManager.PlaceNewTreasure( shoppingMode_PrefabToPlace, shoppingMode_PlacementMarker.transform.position );
						GameManager.SpendSouls( cost );
					}
					else
					{// play noise saying can't afford
					}
				}
				else
				{
					// A prefab with neither component makes monster null here.
					LDCreatureAI_Base monster = shoppingMode_PrefabToPlace.GetComponent<LDCreatureAI_Base>();
					int cost = monster.PlacementCost;
					if(GameManager.CurrentSouls >= cost)
					{
						GameManager.AddCreatureToRoom( shoppingMode_PrefabToPlace, shoppingMode_PlacementMarker.transform.position );
						GameManager.SpendSouls( cost );
					}
					else
					{// play noise saying can't afford
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Each case sets the whole configuration for its rank and replaces the angle list rather than
	/// adding to it. Rank 1, and any rank above 5, change nothing.
	/// </summary>
	public void UpdateWandToCurrentRank()
	{
		switch(iCurrentWandRank)
		{
		case 1:
			break;
		case 2:
			mainWeapon.BurstCooldown = 0.12f;
			break;
		case 3:
			mainWeapon.BurstCooldown = 0.12f;
			mainWeapon.AnglesToFireMultipleProjectilesFrom = new List<float>();
			mainWeapon.AnglesToFireMultipleProjectilesFrom.Add(2);
			mainWeapon.ShotInaccuracy = 5.0f;
			break;
		case 4:
			mainWeapon.BurstCooldown = 0.1f;
			mainWeapon.AnglesToFireMultipleProjectilesFrom = new List<float>();
			mainWeapon.AnglesToFireMultipleProjectilesFrom.Add(10);
			mainWeapon.AnglesToFireMultipleProjectilesFrom.Add(-10);
			mainWeapon.ShotInaccuracy = 5.0f;
			break;
		case 5:
			mainWeapon.BurstCooldown = 0.1f;
			mainWeapon.AnglesToFireMultipleProjectilesFrom = new List<float>();
			mainWeapon.AnglesToFireMultipleProjectilesFrom.Add(10);
			mainWeapon.AnglesToFireMultipleProjectilesFrom.Add(-10);
			mainWeapon.ShotInaccuracy = 5.0f;
			mainWeapon.ProjectileSpeedMultiplier = 1.25f;
			break;

		}
	}


	/// <summary>
	/// Returns false during invincibility, so the hit is ignored. Every other hit removes exactly
	/// one health point, whatever the projectile's damage.
	/// </summary>
	virtual public bool OnHitByProjectile(TM_Projectile proj)
	{
		if(fInvincibilityTimer > 0.0f)
			return false;
		
		fInvincibilityTimer = 1.0f;

		iHealth --;
		if(iHealth <= 0)
		{
			TM_AudioManager.PlayClip( clip_die );
			
			SpriteRenderer sr = GetComponent<SpriteRenderer>();
			sr.enabled = false;

			// Health at zero also stops Update's input handling from the next frame.
			GameManager.StartGameOver();

		}
		else
		{
			TM_AudioManager.PlayClip( clip_takeHit );
		}

		return true;
	}
}
