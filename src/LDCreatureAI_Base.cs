/*
 * Per-frame behaviour shared by creatures. Outside the gameplay state, Update does nothing.
 * Otherwise, unless the creature is dying, it runs the UpdateAttacks hook and the movement state
 * machine, then ticks the target-refresh and freeze timers. Subclasses pick targets and call the
 * attack helpers, which route through DoAttack and hold the creature still for a set time. Damage
 * arrives through the hit callback that Start registers with the combat component.
 * OnHitByProjectile calls TakeDamage, which can call Die. Damage taken during a channeled cast
 * adds up and can break the spell. The spell calls OnCastComplete when it finishes. A freeze
 * blocks attacks and new casts and breaks a cast that is in progress.
 */
using UnityEngine;
using System.Collections.Generic;

//==============================================
// FRIENDLY/ENEMY AI
//==============================================

public class LDCreatureAI_Base : MonoBehaviour
{
	//==============================================
	// PUBLIC VARIABLES
	//==============================================

		// ---- Health ----
	public float		MaxHealth;
	/// <summary>
	/// InitStats fills this from MaxHealth. TakeDamage calls Die once it reaches zero or less.
	/// </summary>
	protected float		fCurrentHealth;
	
	// ---- Combat ----
	protected TM_CombatComponent	myCombatComponent;
	
	// ---- Movement ----
    [HideInInspector]
	public LDAIMoveComponent myMoveComponent;
	/// <summary>
	/// Gates both the knockback from hits and the push-apart from touching other AIs.
	/// </summary>
	public bool				ShouldMoveAwayFromOtherAI;
	/// <summary>
	/// A creature is pushed away only when its own ShouldMoveAwayFromOtherAI and the other
	/// creature's flag are both true.
	/// </summary>
	public bool				OtherAIShouldMoveAwayFromMe;
	/// <summary>
	/// This is the default stop distance for MoveTowardTarget. The code compares it squared against
	/// the squared distance.
	/// </summary>
	public float			AvoidDistance = 0.5f;

	protected GameObject	currentTarget;
	
	// ---- State Machine ----
	protected EMoveState	moveState;
	/// <summary>
	/// Set once, in Die. After that the creature stops attacking and moving, ignores further
	/// damage, and is no longer a valid target.
	/// </summary>
	protected bool			bDying;
	protected bool			bEscaped;
	
	// ---- Timers ----
	protected float			fAttackStopMovingTimer;
	/// <summary>
	/// Only heading_for_exit is checked here. In that state, TakeDamage keeps currentTarget instead
	/// of clearing it.
	/// </summary>
	protected ETrackingTargetState	trackingTargetState;

	// ---- Gameplay ----
	public EAllegiance		MyAllegiance;
	/// <summary>
	/// Counts down in Update. When it reaches zero, currentTarget is cleared so that the next
	/// target pick starts fresh.
	/// </summary>
	protected float			fTimeToRefreshCombatTarget;

	/// <summary>
	/// A positive value means the creature is frozen. DoAttack, StartCastingBigSpell and CanMove
	/// all check it.
	/// </summary>
	protected float			fFrozenTimer;
	protected GameObject	particle_frozen;

	public AudioClip		clip_takeDamage;
    public AudioClip        clip_placedInWorld;

	public int				AddedHype;
	public int				AddedThreat;
	public int				CurrentLevel;
	/// <summary>
	/// An enemy's death grants SoulValue times the square of CurrentLevel. For example, 5 at level
	/// 3 grants 45 souls.
	/// </summary>
	public int				SoulValue;
	public int				PlacementCost;

	// ---- Movement ----
	[Space(12)]
	[Header("Movement")]
	public float			BaseMoveSpeed;
	protected float			moveSpeed;
	public float			TimeToRefreshBestCombatTarget;
	
	// ---- Melee Attacks ----
	[Header("Melee Attacks")]
	[Space(12)]
	public TM_Weapon		MeleeWeapon;
	public float			MeleeAttackRange;
	public float			MeleeAttack_StillTime;
	
	// ---- Ranged Attacks ----
	[Header("Ranged Attacks")]
	[Space(12)]
	public TM_Weapon		RangedWeapon;
	public float			RangedAttackRange;
	public float			RangedAttack_StillTime;

	// ---- Casting ----
	[Header("Casting")]
	[Space(12)]
	public Vector2			TimeBetweenBigSpells;
	protected float			fCountdownToBigCast;
	protected ECastingState	castingState;
	public GameObject		Prefab_CastingParticle;
	protected GameObject	myCastingParticle;
	/// <summary>
	/// Only the first entry is ever instantiated.
	/// </summary>
	public List<LDChanneledSpell> Prefab_SpellsToCast;
	protected LDChanneledSpell activeSpell;
	protected float			fDamageTakenDuringCast;
	/// <summary>
	/// Copied from the spell when the cast starts. Damage taken during the cast must exceed it to
	/// break the spell.
	/// </summary>
	protected float			fDamageRequiredToBreakSpell;

	/// <summary>
	/// Passed to StartCast, where it scales the spell's casting time. A value of 0.5 halves the
	/// cast.
	/// </summary>
	public float			CastSpeedMultiplier = 1.0f;

	//==============================================
	// PUBLIC FUNCTIONS
	//==============================================
	
	//==============================================
	// PRIVATE FUNCTIONS
	//==============================================
	
	//==============================================
	// UNITY FUNCTIONS
	//==============================================
	public virtual void Start()
	{
		InitStats();
		
		// This component must exist. Its hit callback is the only route by which damage reaches
		// this AI.
		myCombatComponent = GetComponent<TM_CombatComponent>();
		myCombatComponent.AddOnHitFunction( OnHitByProjectile );

		if(MeleeWeapon != null)
			MeleeWeapon.OwningCombatComponent = myCombatComponent;

		if(RangedWeapon != null)
			RangedWeapon.OwningCombatComponent = myCombatComponent;

		myMoveComponent = GetComponent<LDAIMoveComponent>();

		// Keeps the level at least 1, so the squared level used for souls and the level-up count
		// start from a sane value.
		if(CurrentLevel <= 0)
			CurrentLevel = 1;
	}
	
	protected virtual void InitStats()
	{
		moveSpeed		= BaseMoveSpeed;
		fCurrentHealth	= MaxHealth;
	}
	
	public virtual void Update()
	{
		// Every timer, including freeze and target refresh, pauses outside gameplay.
		if(GameManager.GetGameState() != EGameState.gameplay)
			return;

		if(bDying == false)
		{
			UpdateAttacks();
			UpdateMovement();
		}

		// A timer of zero or less never expires. That is how TimeToRefreshBestCombatTarget 0 keeps
		// a target indefinitely.
		if(fTimeToRefreshCombatTarget > 0.0f)
		{
			fTimeToRefreshCombatTarget -= Time.deltaTime;
			if(fTimeToRefreshCombatTarget <= 0.0f)
				currentTarget = null;
		}

		if(fFrozenTimer > 0.0f)
		{
			fFrozenTimer -= Time.deltaTime;
			if(fFrozenTimer <= 0.0f)
				RemoveFreeze();
		}
	}
	
	/// <summary>
	/// Only the normal state moves. The attacking and powering_up states stand still until
	/// fAttackStopMovingTimer runs out.
	/// </summary>
	protected virtual void UpdateMovement()
	{
		switch(moveState)
		{
		case EMoveState.normal:
			MoveTowardTarget();
			break;
			
		case EMoveState.attacking:
			fAttackStopMovingTimer -= Time.deltaTime;
			if(fAttackStopMovingTimer <= 0.0f)
				moveState = EMoveState.normal;
			break;

		case EMoveState.powering_up:
			fAttackStopMovingTimer -= Time.deltaTime;
			if(fAttackStopMovingTimer <= 0.0f)
				moveState = EMoveState.normal;
			break;
		}
	}
	
	/// <summary>
	/// This is an empty hook that subclasses override to choose targets and attack.
	/// </summary>
	protected virtual void UpdateAttacks()
	{
	}
	
	public virtual bool IsValidTarget()
	{
		if(bDying)
			return false;
		
		return true;
	}
	
	public virtual bool ShouldRemoveFromCreatureList()
	{
		if(bDying || bEscaped)
			return true;
		
		return false;
	}
	
	/// <summary>
	/// Picks the enemy nearest by squared distance and skips creatures that are dying. Opponents
	/// without an AI component are still considered. On a null or empty list, the current target
	/// stays as it is.
	/// </summary>
	protected void PickNearestTarget()
	{
		List<GameObject> opponents = GameManager.GetCreaturesWhoAreMyEnemy(MyAllegiance);
		
		if(opponents != null &&
		   opponents.Count > 0)
		{
			float closestRange = float.MaxValue;
			
			foreach(GameObject creature in opponents)
			{
				LDCreatureAI_Base ai = creature.GetComponent<LDCreatureAI_Base>();
				if(ai != null && ai.bDying == true)
					continue;

				float dist = (creature.transform.position - transform.position).sqrMagnitude;
				if(dist < closestRange)
				{
					closestRange  = dist;
					currentTarget = creature;
				}
			}
		}

		// Arms the refresh countdown only when a refresh time is configured.
		if(TimeToRefreshBestCombatTarget != 0.0f)
			fTimeToRefreshCombatTarget = TimeToRefreshBestCombatTarget;
	}
	
	protected void TargetPlayer()
	{
		currentTarget = GameManager.playerObject;
	}

	protected void TargetNearestExit()
	{
		currentTarget = GameManager.theWaveManager.GetClosestDoor(transform.position);
	}
	
	/// <summary>
	/// Asks the move component for a step toward the target, but only outside the too-close range.
	/// For example, AvoidDistance 0.5 compares the squared distance against 0.25. Movement is only
	/// requested here, not applied.
	/// </summary>
	protected virtual void MoveTowardTarget()
	{
		if(currentTarget != null)
		{
			Vector2 moveVector = currentTarget.transform.position - transform.position;
            float distance = moveVector.sqrMagnitude;
			float tooCloseRange = GetTooCloseRange();
			if(distance > (tooCloseRange*tooCloseRange))
			{
				moveVector.Normalize();

                myMoveComponent.AddDesiredMoveThisFrame( moveVector * Time.deltaTime * moveSpeed );
			}
		}
	}

	protected virtual void AvoidTarget()
	{
		if(currentTarget != null)
		{
			Vector2 moveVector = currentTarget.transform.position - transform.position;
			moveVector.Normalize();
			
			// The -1.2 factor moves the creature away at 1.2 times its normal speed.
			myMoveComponent.AddDesiredMoveThisFrame( moveVector * Time.deltaTime * moveSpeed * -1.2f);
		}
	}

	protected virtual float GetTooCloseRange()
	{
		return AvoidDistance;
	}
	
	/// <summary>
	/// The stand-still time is set only when a burst actually starts. Leftover time from an earlier
	/// attack still switches the creature to attacking.
	/// </summary>
	protected void StartMeleeAttack(TM_Weapon weapon, Vector2 vDirection, float fStandStillTime)
	{
		if( DoAttack( weapon, vDirection ) )
		{
			fAttackStopMovingTimer	= fStandStillTime;
		}
		
		if(fAttackStopMovingTimer > 0.0f)
			moveState = EMoveState.attacking;
	}
	
	protected void StartRangedAttack(TM_Weapon weapon, Vector2 vDirection, float fStandStillTime)
	{
		if( DoAttack( weapon, vDirection ) )
		{
			fAttackStopMovingTimer	= fStandStillTime;
		}
		
		if(fAttackStopMovingTimer > 0.0f)
			moveState = EMoveState.attacking;
	}

	/// <summary>
	/// Returns false when the creature is frozen or has no weapon. Otherwise it points the weapon
	/// sprite along the direction and returns whether the burst started.
	/// </summary>
	protected bool DoAttack( TM_Weapon weapon, Vector2 vDirection )
	{
		if(fFrozenTimer > 0.0f)
			return false;

		if(weapon == null)
			return false;

		TM_Utilities.PointSpriteInDirection(vDirection, weapon.gameObject);
		
		return weapon.StartBurst();
	}

	/// <summary>
	/// Only waiting_to_start does work here. During a cast, the spell's own timer drives completion
	/// through OnCastComplete.
	/// </summary>
	virtual protected void UpdateCastingPrep()
	{
		switch(castingState)
		{
		case ECastingState.waiting_to_start:
			fCountdownToBigCast -= Time.deltaTime;
			if(fCountdownToBigCast <= 0.0f)
			{
				StartCastingBigSpell();
			}
			break;
		}
	}

	/// <summary>
	/// If the creature is frozen, the method returns while the state is still waiting and the
	/// countdown is at or below zero. The next call after the thaw then starts the cast.
	/// </summary>
	virtual protected void StartCastingBigSpell()
	{
		if(fFrozenTimer > 0.0f)
			return;

		castingState = ECastingState.casting_in_process;

		myCastingParticle = Instantiate(Prefab_CastingParticle);
		myCastingParticle.transform.position = transform.position;
		myCastingParticle.transform.localScale = transform.localScale;
		// Parenting the particle keeps it on the creature while the creature moves.
		myCastingParticle.transform.parent = transform;

		activeSpell = Instantiate( Prefab_SpellsToCast[0] ).GetComponent<LDChanneledSpell>();
		activeSpell.StartCast(gameObject, CastSpeedMultiplier);

		fDamageTakenDuringCast = 0.0f;
		fDamageRequiredToBreakSpell = activeSpell.DamageRequiredToBreakCast;
	}

	/// <summary>
	/// Called by the spell when it finishes, and by OnSpellBroken. It returns the creature to
	/// waiting and rolls a new delay from TimeBetweenBigSpells.
	/// </summary>
	virtual public void OnCastComplete()
	{
		castingState = ECastingState.waiting_to_start;

		fCountdownToBigCast = Random.Range(TimeBetweenBigSpells.x, TimeBetweenBigSpells.y);

		if(myCastingParticle != null)
			Destroy(myCastingParticle);
	}

	/// <summary>
	/// Tells the spell to clean up without running its script, then resets the casting state as a
	/// completed cast would.
	/// </summary>
	virtual public void OnSpellBroken()
	{
		activeSpell.OnSpellBroken();
		OnCastComplete();
	}
	
	/// <summary>
	/// Returns null when the room has no treasure. When bButGetAnythingICanGetMyHandsOn is false,
	/// only the desired type is considered. A generic best is replaced by any treasure of the
	/// desired type, or by a closer generic one. A best of the desired type is kept for the rest of
	/// the loop. Example: wanting a weapon from [far coin, weapon, near coin], the far coin is
	/// taken first, the weapon replaces it, and the near coin is skipped.
	/// </summary>
	virtual protected LDTreasureComponent LookForTreasure( ETreasureType desiredType, bool bButGetAnythingICanGetMyHandsOn)
	{
		LDTreasureComponent best = null;
		float closestDist = float.MaxValue;

		foreach(LDTreasureComponent nextTreasure in GameManager.treasureInRoom)
		{
			if(!bButGetAnythingICanGetMyHandsOn && nextTreasure.treasureType != desiredType)
				continue;

			// we've already got the good stuff and this isn't good stuff
			if(best != null && best.treasureType == desiredType && nextTreasure.treasureType != desiredType)
				continue;

			float dist = (transform.position - nextTreasure.transform.position).sqrMagnitude;

			bool bBestIsGeneric = false;
			if(best != null)
				bBestIsGeneric = best.treasureType != desiredType;
			
			if(bBestIsGeneric && nextTreasure.treasureType == desiredType)
			{
				// we're replacing something generic with the desired type
				best			= nextTreasure; // new target
				closestDist		= dist;
			}
			else if(best == null ||
					(bBestIsGeneric && dist < closestDist))
			{
				// otherwise if we don't have anything or what we have is generic and this is closer it's new best
				best			= nextTreasure; // new target
				closestDist		= dist;
			}
		}

		return best;
	}
	
	/// <summary>
	/// Ignored once the creature is dying. Damage first reduces health, then counts toward breaking
	/// a cast in progress.
	/// </summary>
	virtual protected void TakeDamage( float fBaseDamage, TM_CombatComponent attacker )
	{
		if(bDying == false)
		{
			if(clip_takeDamage != null)
				TM_AudioManager.PlayClip( clip_takeDamage );

			fCurrentHealth -= fBaseDamage;
			if(fCurrentHealth <= 0.0f)
			{
				Die(attacker);
			}

			if( castingState == ECastingState.casting_in_process)
			{
				fDamageTakenDuringCast += fBaseDamage;
				// The comparison is strictly greater. With a threshold of 10, two hits of 5 reach
				// exactly 10 and do not break the cast; a third hit does.
				if(fDamageTakenDuringCast > fDamageRequiredToBreakSpell)
				{
					OnSpellBroken();
				}
			}

			// Clearing the target makes the subclass choose again after a hit, unless the creature
			// is heading for an exit.
			if( trackingTargetState != ETrackingTargetState.heading_for_exit)
				currentTarget = null;
		}
	}
	
	/// <summary>
	/// Runs only once. It breaks any active spell, grants souls for enemies, plays the matching
	/// death particle, hides the creature, and destroys it a second later.
	/// </summary>
	virtual protected void Die( TM_CombatComponent attacker )
	{
		if(bDying)
			return;

		bDying = true;

		if(activeSpell != null)
			activeSpell.OnSpellBroken();
		
		string deathParticlePath = "Prefabs/prefab_particle_enemy_death";

		if(this.MyAllegiance == EAllegiance.friendly)
			deathParticlePath = "Prefabs/prefab_particle_ally_death";
		else
			GameManager.GainSouls( SoulValue * (CurrentLevel * CurrentLevel) );

		GameObject go = Instantiate(Resources.Load<GameObject>( deathParticlePath ));
		go.transform.position = transform.position;
		go.transform.localScale = transform.localScale;
		Destroy(go, 1.0f);
		
        // Deactivating stops Update and triggers straight away. Destroy still runs after one
        // second.
        gameObject.SetActive(false); // turn off my visuals
		Destroy(gameObject,1.0f);
	}

	virtual public bool OnHitByProjectile(TM_Projectile proj)
	{
		TakeDamage( proj.fDamage, proj.owningCombatComponent );

		// Knockback pushes away from the shooter's position. It falls back to the projectile's
		// position when the projectile has no owning component.
		Vector2 hitDir = proj.transform.position;
		if(proj.owningCombatComponent != null)
			hitDir = proj.owningCombatComponent.transform.position;
		// Creatures that are casting do not get knocked back.
		if(ShouldMoveAwayFromOtherAI &&
		   castingState != ECastingState.casting_in_process)
		{
		    myMoveComponent.AddImpetus( ((Vector2)transform.position - hitDir).normalized, proj.fDamageForce, proj.fForceDecayTime,true );
		}

		if(proj.ApplyFreezeTimer > 0.0f)
			ApplyFreeze(proj.ApplyFreezeTimer);

		// Always reports the hit as taken.
		return true;
	}

	/// <summary>
	/// Unity calls this on every physics step while the colliders overlap, so the push-apart
	/// repeats for as long as the contact lasts.
	/// </summary>
	virtual public void OnTriggerStay2D(Collider2D hitObject)
	{
		LDCreatureAI_Base ai = hitObject.gameObject.GetComponent<LDCreatureAI_Base>();
		if(ai != null)
		{
			HandleTouchOtherEnemyAI(ai);
		}
	}

	virtual public void OnTriggerEnter2D(Collider2D hitObject)
	{
		LDTreasureComponent treasure = hitObject.gameObject.GetComponent<LDTreasureComponent>();
		if( treasure != null )
		{
			// Creatures collect treasure on contact. CollectMe ignores repeat calls on the same
			// item.
			HandleTreasure(treasure);
		}
	}

	virtual protected void HandleTreasure( LDTreasureComponent treasure)
	{
		treasure.CollectMe();
	}

	/// <summary>
	/// Each level scales size, weapon and melee range by 1.3, but only while CurrentLevel is below
	/// 8. Health grows by 1.2 and refills every time. Example: PowerUp(2) at level 1 gives scale
	/// 1.69, MaxHealth 1.44 times, level 3. The particle and the 2-second pause happen once per
	/// call, even when iNumTimes is 0.
	/// </summary>
	virtual protected void PowerUp( int iNumTimes = 1)
	{
		for(int i=0; i< iNumTimes; ++i)
		{
			if(CurrentLevel < 8)
			{
				gameObject.transform.localScale *= 1.3f;
		
				if(MeleeWeapon != null)
				{
					MeleeWeapon.gameObject.transform.localScale *= 1.3f;
					// A ScaledSize of zero jumps to 0.3 on the first level, because multiplying
					// zero would leave it at zero.
					if(MeleeWeapon.ScaledSize == 0.0f)
						MeleeWeapon.ScaledSize += 0.3f;
					else
						MeleeWeapon.ScaledSize *= 1.3f;

					MeleeAttackRange *= 1.3f;
				}
			}

			MaxHealth *= 1.2f;
			fCurrentHealth = MaxHealth;

			CurrentLevel ++;
		}

		GameObject go = Instantiate(Resources.Load<GameObject>("Prefabs/particle_enemy_level_up"));
		go.transform.position = transform.position;
		go.transform.localScale = transform.localScale;
		go.transform.parent = transform;

		fAttackStopMovingTimer = 2.0f;
		moveState = EMoveState.powering_up;
	}

	/// <summary>
	/// Pushes this creature away only when both creatures allow it and this one is in the normal
	/// move state.
	/// </summary>
	virtual protected void HandleTouchOtherEnemyAI( LDCreatureAI_Base otherAI)
	{
		if(!ShouldMoveAwayFromOtherAI)
			return;

		if(!otherAI.OtherAIShouldMoveAwayFromMe)
			return;

		if(moveState != EMoveState.normal)
			return;

		Vector2 repulsion = transform.position - otherAI.transform.position;
		repulsion.Normalize();
		// Unity's Normalize leaves a near-zero vector at zero, so creatures at the same spot get a
		// random push instead.
		if(repulsion == Vector2.zero)
			repulsion = Random.insideUnitCircle;
		
		myMoveComponent.AddImpetus( repulsion, moveSpeed*0.25f, 0.1f );
	}

	virtual public bool CanMove()
	{
		return (fFrozenTimer <= 0.0f);
	}

	/// <summary>
	/// The first freeze runs for the full time. It tints the sprite blue, stops the animation,
	/// places a particle one unit closer on z, and breaks any cast. Refreezing adds 20%: while
	/// frozen, a 5-second freeze adds 1 second.
	/// </summary>
	virtual public void ApplyFreeze(float fFreezeTime)
	{
		if(fFrozenTimer <= 0.0f)
		{
			particle_frozen = Instantiate(Resources.Load<GameObject>("Prefabs/prefab_particle_frozen"));

            Vector3 vPos = transform.position;
            vPos.z--;
			particle_frozen.transform.position = vPos;
			particle_frozen.transform.localScale = transform.localScale;
			particle_frozen.transform.parent = transform;
			GetComponent<SpriteRenderer>().color = new Color(0.5f,0.5f,1.0f,1.0f);
			fFrozenTimer = fFreezeTime;

			GetComponent<TM_SpriteAnimator>().StopAnim();

			if( castingState == ECastingState.casting_in_process)
			{
				OnSpellBroken();
			}
		}
		else
		{
			fFrozenTimer += fFreezeTime*0.2f;
		}
	}

	/// <summary>
	/// Update calls this when fFrozenTimer reaches zero. It restores the tint and animation and
	/// removes the particle.
	/// </summary>
	virtual public void RemoveFreeze()
	{
		GetComponent<SpriteRenderer>().color = Color.white;

		GetComponent<TM_SpriteAnimator>().PlayAnim();

		if(particle_frozen != null)
            Destroy(particle_frozen,0.01f);
	}
}
