/*
 * Builds the game in code, first the prefabs and then the scene objects that point at them. Each
 * prefab is registered in Resources under a "Prefabs/" path, which takes the object and its
 * children out of the scene so that only copies of it take part in frames. The helpers Thing,
 * Projectile, Weapon and Creature each make a named object with a placeholder sprite, a collider
 * when given a radius, and the components its role needs. Projectile and Creature also register
 * what they make. The order of steps matters, because a field can only point at a prefab or a
 * loaded resource that already exists.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds in plain code what the game's Unity scene and its prefabs hold. The art and the
/// sounds are blank named placeholders.
/// </summary>
public static class Scene
{
	public static void Build()
	{
		PlayerLoop.Clear();

		//==============================================
		// PREFABS
		//==============================================
		TM_Projectile wandBolt	= Projectile("prefab_projectile_wand", 1, 10, 1.0f, 0.15f, 2, 0.2f);
		// The arguments are damage, speed, lifetime and radius, then push force, push decay time
		// and freeze time. The claw is the only projectile here that freezes.
		TM_Projectile clawSwipe	= Projectile("prefab_projectile_claw", 1, 8, 0.15f, 0.3f, 4, 0.2f, 1.0f);
		TM_Projectile sword		= Projectile("prefab_projectile_sword", 1, 6, 0.2f, 0.25f);
		TM_Projectile dragonBite	= Projectile("prefab_projectile_dragon_bite", 2, 6, 0.25f, 0.3f, 3, 0.2f);
		// Reach is speed times lifetime: the arrow flies 5 × 1.0 = 5 units, the ranger's attack
		// range, and the bolt flies 5 × 1.2 = 6 units.
		TM_Projectile arrow		= Projectile("prefab_projectile_arrow", 1, 5, 1.0f, 0.1f);
		TM_Projectile bolt		= Projectile("prefab_projectile_bolt", 1, 5, 1.2f, 0.15f);

		// With no owner, the wand gets the fixed name and no parent. The player is later given a
		// copy of this registered prefab.
		GameObject wand = Weapon(null, wandBolt, 0.25f).gameObject;
		Resources.Register("Prefabs/prefab_weapon_player_main", wand);

		// Particles are bare named objects with no sprite or components.
		foreach(string particle in new[] { "prefab_particle_enemy_death", "prefab_particle_ally_death", "particle_enemy_level_up", "prefab_particle_frozen", "prefab_particle_casting" })
			Resources.Register("Prefabs/" + particle, new GameObject(particle));

		// A radius of 0 gives the door no collider.
		GameObject door = Thing("prefab_door", 0);
		Resources.Register("Prefabs/prefab_door", door);

		var treasures = new List<GameObject>();
		// This order matches ETreasureType, so (int)type indexes the hype table: money 2, weapons
		// 3, lore 3, artifact 12. It also fixes the treasures list order that the dragon and the
		// shop rely on.
		foreach(ETreasureType type in new[] { ETreasureType.money, ETreasureType.weapons, ETreasureType.lore, ETreasureType.artifact })
		{
			GameObject go = Thing("prefab_treasure_" + type, 0.3f);
			LDTreasureComponent treasure = go.AddComponent<LDTreasureComponent>();
			treasure.treasureType		= type;
			treasure.AddedHype			= new[] { 2, 3, 3, 12 }[(int)type];
			treasure.clip_OnCollected	= Clip("treasure_taken");
			Resources.Register("Prefabs/" + go.name, go);
			treasures.Add(go);
		}

		// The arguments after the allegiance are health, move speed, soul value, the melee
		// projectile and its cooldown, and the ranged projectile and its cooldown. A null
		// projectile leaves that weapon unset.
		LdCreatureAiFighter fighter = Creature<LdCreatureAiFighter>("prefab_enemy_fighter", EAllegiance.enemy, 3, 1.2f, 5, sword, 1.0f, null, 0);
		fighter.MeleeAttackRange		= 1.0f;
		fighter.MeleeAttack_StillTime	= 0.5f;

		LdCreatureAiRanger ranger = Creature<LdCreatureAiRanger>("prefab_enemy_ranger", EAllegiance.enemy, 2, 1.2f, 6, null, 0, arrow, 2.5f);
		ranger.AvoidDistance			= 3.0f;
		ranger.RangedAttackRange		= 5.0f;
		ranger.RangedAttack_StillTime	= 0.3f;

		GameObject ring = new GameObject("prefab_spell_ring");
		LDChanneledSpell spell = ring.AddComponent<LDChanneledSpell>();
		spell.SpellName					= "ring";
		spell.CastingTime				= 2.0f;
		spell.ScriptToCallOnCast		= "StartBurst";
		spell.DamageRequiredToBreakCast	= 1.5f;
		TM_Weapon ringWeapon = ring.AddComponent<TM_Weapon>();
		ringWeapon.Prefab_Projectile	= bolt;
		ringWeapon.AnglesToFireMultipleProjectilesFrom = new List<float>();
		// i runs from 1 to 11 and adds offsets of 30 to 330 degrees. With the shot at offset 0
		// that StartBurst always fires, a cast throws 12 bolts, 30 degrees apart, in a full
		// circle.
		for(int i=1; i< 12; ++i)
			ringWeapon.AnglesToFireMultipleProjectilesFrom.Add(i * 30.0f);
		Resources.Register("Prefabs/prefab_spell_ring", ring);

		LdCreatureAiWizard wizard = Creature<LdCreatureAiWizard>("prefab_enemy_wizard", EAllegiance.enemy, 4, 1.2f, 10, null, 0, bolt, 2.0f);
		wizard.AvoidDistance			= 3.5f;
		wizard.RangedAttackRange		= 5.0f;
		wizard.RangedAttack_StillTime	= 0.3f;
		wizard.TimeBetweenBigSpells		= new Vector2(3, 5);
		// This load finds the casting particle only because it was registered earlier in Build.
		// Run before that, it returns null.
		wizard.Prefab_CastingParticle	= Resources.Load<GameObject>("Prefabs/prefab_particle_casting");
		wizard.Prefab_SpellsToCast		= new List<LDChanneledSpell> { spell };

		// The thief has no weapon at all, since both projectiles are null.
		LdCreatureAiThief thief = Creature<LdCreatureAiThief>("prefab_enemy_thief", EAllegiance.enemy, 2, 2.5f, 8, null, 0, null, 0);
		thief.AvoidDistance				= 0.0f;
		thief.MaxLootCount				= 2;

		// The knight is the only creature here with both a melee and a ranged weapon.
		LDCreatureAIKnight knight = Creature<LDCreatureAIKnight>("prefab_enemy_knight", EAllegiance.enemy, 8, 1.0f, 20, sword, 1.0f, bolt, 1.0f);
		knight.MeleeAttackRange			= 1.0f;
		knight.MeleeAttack_StillTime	= 0.5f;

		// The dragon is on the player's side and is worth 0 souls. It is sold in the shop for its
		// PlacementCost of 40 and adds 5 threat.
		LDCreatureAIDragon dragon = Creature<LDCreatureAIDragon>("prefab_monster_dragon", EAllegiance.friendly, 20, 2.0f, 0, dragonBite, 0.5f, null, 0);
		dragon.MeleeAttackRange			= 1.2f;
		dragon.MeleeAttack_StillTime	= 0.3f;
		dragon.PlacementCost			= 40;
		dragon.AddedThreat				= 5;
		// Indexes 0 to 2 are money, weapons and lore, following the loop order above.
		dragon.prefab_treasureOnDeath_coin		= treasures[0];
		dragon.prefab_treasureOnDeath_weapon	= treasures[1];
		dragon.prefab_treasureOnDeath_lore		= treasures[2];

		//==============================================
		// SCENE OBJECTS
		//==============================================
		// first in the scene, so that it runs first in each frame
		GameManager manager = new GameObject("game_manager").AddComponent<GameManager>();

		// A radius of 0.3 gives the player a collider, so projectiles can touch it.
		GameObject playerObject = Thing("player", 0.3f);
		LDPlayer player = playerObject.AddComponent<LDPlayer>();
		playerObject.AddComponent<LDPlayerMovement>().playerSpeed = 4.0f;
		playerObject.AddComponent<TM_CombatComponent>().MyAllegiance = EAllegiance.friendly;
		player.clip_takeHit	= Clip("player_hit");
		player.clip_die		= Clip("player_die");
		// The claw weapon becomes a child of the player, named "player_weapon".
		player.clawWeapon	= Weapon(playerObject, clawSwipe, 0.4f);
		player.mainWeapon	= Object.Instantiate(wand).GetComponent<TM_Weapon>();
		player.mainWeapon.transform.parent = playerObject.transform;
		// The marker has no collider and stays hidden until shopping mode shows it.
		player.shoppingMode_PlacementMarker = Thing("placement_marker", 0);
		player.shoppingMode_PlacementMarker.transform.parent = playerObject.transform;
		player.shoppingMode_PlacementMarker.SetActive(false);
		playerObject.transform.position = new Vector3(0, -2, 0);

		LDShoppingMenu shop = new GameObject("shop").AddComponent<LDShoppingMenu>();
		// The four treasures come first and the dragon fifth. The shop numbers entries from 1, so
		// keys 1 to 5 pick these and 6 to 9 pick the upgrades.
		shop.PrefabsForSale	= new List<GameObject>(treasures) { dragon.gameObject };
		// In order: wand, max health, heal, door.
		shop.UpgradeCosts	= new[] { 25, 30, 10, 30 };

		manager.PlayerObject	= playerObject;
		manager.WaveManager		= new GameObject("wave_manager").AddComponent<LDWaveManager>();
		manager.ShoppingMenu	= shop;
		manager.Prefab_Door		= door;
		manager.StartingDoorPositions	= new[] { new Vector3(-1.5f, 4.5f, 0), new Vector3(1.5f, 4.5f, 0) };
		manager.StartingSouls	= 40;
		// One cost per ETreasureType member, in enum order: money 10, weapons 15, lore 15,
		// artifact 60.
		manager.TreasureCosts	= new[] { 10, 15, 15, 60 };
	}

	//==============================================
	// PRIVATE FUNCTIONS
	//==============================================
	static AudioClip Clip(string name)
	{
		return new AudioClip { name = name };
	}

	// an object with a placeholder sprite and, for a radius above zero, a collider
	static GameObject Thing(string name, float fRadius)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<SpriteRenderer>().sprite = new Sprite { name = name };
		if(fRadius > 0.0f)
			go.AddComponent<CircleCollider2D>().radius = fRadius;
		return go;
	}

	static TM_Projectile Projectile(string name, float fDamage, float fSpeed, float fLifetime, float fRadius, float fForce = 0, float fDecay = 0, float fFreeze = 0)
	{
		GameObject go = Thing(name, fRadius);
		TM_Projectile proj = go.AddComponent<TM_Projectile>();
		proj.fDamage			= fDamage;
		proj.fSpeed				= fSpeed;
		proj.fLifetime			= fLifetime;
		proj.fDamageForce		= fForce;
		proj.fForceDecayTime	= fDecay;
		proj.ApplyFreezeTimer	= fFreeze;
		Resources.Register("Prefabs/" + name, go);
		return proj;
	}

	static TM_Weapon Weapon(GameObject owner, TM_Projectile projectile, float fCooldown)
	{
		GameObject go = new GameObject(owner == null ? "prefab_weapon_player_main" : owner.name + "_weapon");
		// A null owner leaves the parent null, so the weapon stands on its own.
		go.transform.parent = owner?.transform;
		TM_Weapon weapon = go.AddComponent<TM_Weapon>();
		weapon.Prefab_Projectile	= projectile;
		weapon.BurstCooldown		= fCooldown;
		return weapon;
	}

	// a creature prefab: its AI first, so that its move is made in the frame it asks for it
	static T Creature<T>(string name, EAllegiance side, float fHealth, float fSpeed, int iSoulValue, TM_Projectile melee, float fMeleeCooldown, TM_Projectile ranged, float fRangedCooldown) where T : LDCreatureAI_Base, new()
	{
		// Every creature gets a 0.3 collider, so projectiles can hit it.
		GameObject go = Thing(name, 0.3f);
		T ai = go.AddComponent<T>();
		go.AddComponent<TM_CombatComponent>().MyAllegiance = side;
		go.AddComponent<LDAIMoveComponent>();
		// One "idle" animation of a single frame. TM_SpriteAnimator's Start plays the first listed
		// animation when none is set.
		go.AddComponent<TM_SpriteAnimator>().animations.Add( new TM_SpriteAnimator.TM_SpriteAnimation { name = "idle", frames = new List<Sprite> { new Sprite { name = name + "_idle" } }, fFrameTime = 0.2f } );
		// The allegiance is set on both the combat component and the AI. Projectiles compare the
		// first, and GameManager's creature lists read the second.
		ai.MyAllegiance		= side;
		ai.MaxHealth		= fHealth;
		ai.BaseMoveSpeed	= fSpeed;
		ai.SoulValue		= iSoulValue;
		ai.ShouldMoveAwayFromOtherAI	= true;
		ai.OtherAIShouldMoveAwayFromMe	= true;
		ai.TimeToRefreshBestCombatTarget	= 2.0f;
		ai.clip_takeDamage		= Clip(name + "_hurt");
		ai.clip_placedInWorld	= Clip(name + "_arrives");
		if(melee != null)
			ai.MeleeWeapon = Weapon(go, melee, fMeleeCooldown);
		if(ranged != null)
			ai.RangedWeapon = Weapon(go, ranged, fRangedCooldown);
		Resources.Register("Prefabs/" + name, go);
		return ai;
	}
}
