using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's scene and GameManager are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays a feature through the start's scene and its frames, as the program joins them.
public class GameTests
{
	/// <summary>
	/// Looked up on each use, so the player of a freshly built scene is found.
	/// </summary>
	static LDPlayer Player => GameManager.playerObject.GetComponent<LDPlayer>();

	public GameTests()
	{
		// A fixed seed keeps random spawn doors, wave picks and knight aim the same on every run.
		UnityEngine.Random.InitState(7);
		Scene.Build();
		// One frame lets the new scene's objects run their first update before a test asserts
		// anything.
		Run("", 1);
	}

	// holds the keys for that many frames of 1/30 s, as a typed line does
	static void Run(string keys, int iFrames = 30)
	{
		// An empty string holds no key, releasing all of them; an unknown key name makes
		// Enum.Parse throw.
		Input.SetKeys(keys.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(k => Enum.Parse<KeyCode>(k, true)));
		for(int i=0; i< iFrames; ++i)
			PlayerLoop.Step(1.0f / 30.0f);
	}

	static GameObject Prefab(string name) => Resources.Load<GameObject>("Prefabs/" + name);

	// the shop closed without a wave, to fight what a test puts in the room
	static T Spawn<T>(string name, float x, float y) where T : LDCreatureAI_Base
	{
		GameManager.theShoppingMenu.SetActive(false);
		GameManager.AddCreatureToRoom(Prefab(name), new Vector3(x, y, 0));
		// This relies on AddCreatureToRoom appending the new creature at the end of the list.
		return GameManager.creaturesInRoom.Last().GetComponent<T>();
	}

	// projectiles of no one's side, dropped on the target
	static void Hit(Component target, string projectile = "prefab_projectile_wand", int iTimes = 1)
	{
		for(int i=0; i< iTimes; ++i)
			UnityEngine.Object.Instantiate(Prefab(projectile)).transform.position = target.transform.position;
		// One frame lets the dropped projectiles collide before the caller checks the result.
		Run("", 1);
	}

	/// <summary>
	/// Unity names instances "&lt;prefab&gt;(Clone)"; inactive ones are skipped.
	/// </summary>
	static List<GameObject> Live(string name) => PlayerLoop.sceneObjects.FindAll(go => go.name == name + "(Clone)" && go.activeInHierarchy);

	static void Place(int iEntry)
	{
		// The entry key is held for two frames, then return is pressed for one frame.
		Run("alpha" + iEntry, 2);
		Run("return", 1);
	}

	[Fact]
	public void NewGameBuildsTwoDoorsAndOpensTheShop()
	{
		Assert.Equal(EGameState.gameplay, GameManager.GetGameState());
		Assert.Equal(2, GameManager.theWaveManager.NumDoors());
		Assert.True(GameManager.theShoppingMenu.bActive);
		Assert.Equal(40, GameManager.CurrentSouls);
		Assert.Equal(3, Player.iHealth);
		Assert.Equal(1, Player.iCurrentWandRank);
	}

	[Fact]
	public void WasdMovesThePlayerAndThePlayfieldHoldsIt()
	{
		GameManager.theShoppingMenu.SetActive(false);
		Run("d");
		Assert.Equal(4.0f, Player.transform.position.x, 1);
		Run("w a", 300);
		Assert.Equal(new Vector3(TM_Utilities.PlayfieldMinX, TM_Utilities.PlayfieldMaxY, 0), Player.transform.position);
	}

	[Fact]
	public void TheWandKillsForSoulsAndTheClawFreezes()
	{
		Spawn<LdCreatureAiFighter>("prefab_enemy_fighter", 0, 2).CurrentLevel = 2;
		Run("space uparrow", 60);
		Assert.Empty(GameManager.creaturesInRoom);
		// The starting 40 plus 20 for the level 2 fighter makes 60.
		Assert.Equal(40 + 5 * 2 * 2, GameManager.CurrentSouls);

		LdCreatureAiFighter fighter = Spawn<LdCreatureAiFighter>("prefab_enemy_fighter", 0, -1);
		Run("leftshift uparrow", 6);
		Assert.False(fighter.CanMove());
	}

	[Fact]
	public void HitsCostOneHealthWithASecondOfInvincibilityUntilGameOver()
	{
		GameManager.theShoppingMenu.SetActive(false);
		Hit(Player, "prefab_projectile_bolt");
		Assert.Equal(2, Player.iHealth);
		Hit(Player, "prefab_projectile_bolt");
		// A second bolt within the same invincible second costs nothing.
		Assert.Equal(2, Player.iHealth);
		// 30 frames is one second; with Hit's own frame the next bolt lands after invincibility
		// ends.
		Run("", 30);
		Hit(Player, "prefab_projectile_bolt");
		// The next bolt takes the last point of health and ends the game.
		Run("", 31);
		Hit(Player, "prefab_projectile_bolt");
		Assert.Equal(EGameState.gameover, GameManager.GetGameState());

		Run("return", 1);
		Assert.Equal(EGameState.gameplay, GameManager.GetGameState());
		Assert.Equal(3, Player.iHealth);
		Assert.True(GameManager.theShoppingMenu.bActive);
	}

	[Fact]
	public void PlacingPaysForTreasureAndTheDragon()
	{
		Place(1);
		// Entry 1 costs 10: 40 souls become 30.
		Assert.Equal(30, GameManager.CurrentSouls);
		Assert.Equal(1, GameManager.TreasureTypeCount[(int)ETreasureType.money]);
		Assert.Equal(2, GameManager.CurrentHype);

		GameManager.SpendSouls(25);
		// With 30 - 25 = 5 souls left, a second placement is refused.
		Run("return", 1);
		Assert.Equal(1, GameManager.TreasureTypeCount[(int)ETreasureType.money]);

		GameManager.GainSouls(40);
		Run("escape", 1);
		Place(5);
		// 5 + 40 = 45 souls; the dragon costs 40, leaving 5.
		Assert.Equal(5, GameManager.CurrentSouls);
		Assert.Equal(5, GameManager.CurrentThreat);
	}

	[Fact]
	public void TheShopClosesOnlyWithMoreHypeThanThreat()
	{
		Run("escape", 1);
		Assert.Equal(EGameState.waiting_for_dialog, GameManager.GetGameState());
		Run("return", 1);
		Assert.Equal(EGameState.gameplay, GameManager.GetGameState());
		Assert.True(GameManager.theShoppingMenu.bActive);

		Place(1);
		Assert.False(GameManager.theShoppingMenu.bActive);
		Run("escape", 1);
		Assert.True(GameManager.theShoppingMenu.bActive);
		Run("escape", 1);
		Assert.False(GameManager.theShoppingMenu.bActive);
		Assert.Equal(1, GameManager.theWaveManager.iWaveNum);
	}

	[Fact]
	public void UpgradesChangeTheWandHealthAndDoors()
	{
		GameManager.GainSouls(1000);
		TM_Weapon wand = Player.mainWeapon;
		Run("alpha6", 1);
		Assert.Equal(0.12f, wand.BurstCooldown);
		Run("alpha6", 1);
		Assert.Equal(new List<float> { 2 }, wand.AnglesToFireMultipleProjectilesFrom);
		Run("alpha6", 1);
		Assert.Equal(new List<float> { 10, -10 }, wand.AnglesToFireMultipleProjectilesFrom);
		Assert.Equal(0.1f, wand.BurstCooldown);
		Run("alpha6", 1);
		Assert.Equal(1.25f, wand.ProjectileSpeedMultiplier);

		Run("alpha7", 1);
		Player.iHealth = 1;
		Run("alpha8", 1);
		Assert.Equal(4, Player.iHealth);

		for(int i=0; i< 5; ++i)
			Run("alpha9", 1);
		Assert.Equal(6, GameManager.theWaveManager.NumDoors());
		// Six doors lie symmetric about x = 0.
		Assert.Equal(new[] { -8.5f, -4.5f, -1.5f, 1.5f, 4.5f, 8.5f }, Live("prefab_door").Select(d => d.transform.position.x).OrderBy(x => x));
		// 1040 - 100 - 30 - 10 - 120 = 780. Five presses of alpha9 add and charge only four doors.
		Assert.Equal(1000 + 40 - 4 * 25 - 30 - 10 - 4 * 30, GameManager.CurrentSouls);
	}

	[Fact]
	public void WavesFollowBuildWaveAndTheShopReopensWhenBeaten()
	{
		LDWaveManager waves = GameManager.theWaveManager;
		string Wave(int iWave)
		{
			waves.iWaveNum = iWave;
			waves.BuildWave();
			// Read by reflection, so renaming the private field breaks this helper.
			var queue = (Queue<GameObject>)typeof(LDWaveManager).GetField("queueEnemiesToSpawnThisWave", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(waves);
			// Counts are grouped by the part of the name after the last '_', in order of first
			// appearance.
			return string.Join(" ", queue.GroupBy(c => c.name).Select(g => g.Key.Split('_').Last() + ":" + g.Count()));
		}
		Place(1);
		Run("escape", 1);
		Run("escape", 1);
		// A large timer keeps the player alive through the whole wave.
		Player.fInvincibilityTimer = 1000;
		Vector3 first = GameManager.creaturesInRoom[0].transform.position;
		Assert.Contains(first.x, new[] { -1.5f, 1.5f });
		Assert.Equal(4.0f, first.y);
		Run("", 150);
		Assert.Equal(5, GameManager.creaturesInRoom.Count);
		Assert.False(GameManager.theShoppingMenu.bActive);
		// A copy is iterated because kills remove creatures from the live list.
		foreach(GameObject enemy in GameManager.creaturesInRoom.ToList())
			Hit(enemy.transform, iTimes: 3);
		Run("", 1);
		Assert.True(GameManager.theShoppingMenu.bActive);

		Assert.Equal("fighter:5", Wave(1));
		Assert.Equal("fighter:8 ranger:4 wizard:2 thief:1", Wave(4));
		// Six money treasures and one more door enlarge the same wave 4.
		GameManager.TreasureTypeCount[(int)ETreasureType.money] = 6;
		waves.IncreaseDoorCount();
		Assert.Equal("fighter:13 ranger:7 wizard:5 thief:5", Wave(4));
	}

	[Fact]
	public void AFighterClosesInStrikesAndPowersUpOnWeapons()
	{
		LdCreatureAiFighter fighter = Spawn<LdCreatureAiFighter>("prefab_enemy_fighter", 0, 1);
		Run("", 60);
		Assert.InRange(fighter.transform.position.y, -1.05f, -0.9f);
		Assert.Equal(2, Player.iHealth);

		GameManager.PlaceNewTreasure(Prefab("prefab_treasure_weapons"), fighter.transform.position);
		Run("", 1);
		Assert.Equal(2, fighter.CurrentLevel);
		Assert.Equal(0.7f, fighter.MeleeWeapon.BurstCooldown, 3);
		Assert.Equal(0, GameManager.TreasureTypeCount[(int)ETreasureType.weapons]);
	}

	[Fact]
	public void ARangerHoldsItsDistanceShootsAndGainsAnAngle()
	{
		LdCreatureAiRanger ranger = Spawn<LdCreatureAiRanger>("prefab_enemy_ranger", 0, 0);
		Run("", 60);
		Assert.InRange(ranger.transform.position.y - Player.transform.position.y, 3.0f, 3.6f);
		Assert.True(Player.iHealth < 3);

		GameManager.PlaceNewTreasure(Prefab("prefab_treasure_weapons"), ranger.transform.position);
		Run("", 1);
		Assert.Single(ranger.RangedWeapon.AnglesToFireMultipleProjectilesFrom);
	}

	[Fact]
	public void AWizardCastsItsRingUnlessDamageOrAFreezeBreaksIt()
	{
		foreach(string breaker in new[] { null, "prefab_projectile_wand", "prefab_projectile_claw" })
		{
			Scene.Build();
			Run("", 1);
			// Set on the prefab before spawning, so the clone casts after one second.
			Prefab("prefab_enemy_wizard").GetComponent<LdCreatureAiWizard>().TimeBetweenBigSpells = new Vector2(1, 1);
			Player.fInvincibilityTimer = 1000;
			LdCreatureAiWizard wizard = Spawn<LdCreatureAiWizard>("prefab_enemy_wizard", 0, 2);
			Run("", 45);
			Assert.Single(Live("prefab_particle_casting"));
			if(breaker != null)
				Hit(wizard, breaker, breaker == "prefab_projectile_wand" ? 2 : 1);
			Run("", 60);
			Assert.Equal(breaker == null, Live("prefab_projectile_bolt").Count >= 12);
		}
	}

	[Fact]
	public void AThiefTakesMoneyFirstEscapesAndDropsItsLootWhenKilled()
	{
		GameManager.PlaceNewTreasure(Prefab("prefab_treasure_lore"), new Vector3(0, 2, 0));
		GameManager.PlaceNewTreasure(Prefab("prefab_treasure_money"), new Vector3(3, 0, 0));
		LdCreatureAiThief thief = Spawn<LdCreatureAiThief>("prefab_enemy_thief", 0, 3);
		Run("", 60);
		// The lore lay 1 unit away and the money about 4.2, yet the money went first.
		Assert.Equal(new[] { 0, 0, 1, 0 }, GameManager.TreasureTypeCount);
		Run("", 150);
		Assert.Empty(GameManager.creaturesInRoom);
		Assert.Empty(GameManager.treasureInRoom);
		// The thief left through the top of the room, taking the lore too.
		Assert.InRange(thief.transform.position.y, 3.0f, 4.0f);

		GameManager.PlaceNewTreasure(Prefab("prefab_treasure_money"), new Vector3(0, -1, 0));
		thief = Spawn<LdCreatureAiThief>("prefab_enemy_thief", 0, 0);
		Run("", 15);
		Assert.Empty(GameManager.treasureInRoom);
		Hit(thief, iTimes: 2);
		Assert.Equal(1, GameManager.TreasureTypeCount[(int)ETreasureType.money]);
		// Killing the thief puts the money back into the room, active.
		Assert.True(GameManager.treasureInRoom[0].gameObject.activeSelf);
	}

	[Fact]
	public void AKnightFiresBurstsInRandomDirections()
	{
		LDCreatureAIKnight knight = Spawn<LDCreatureAIKnight>("prefab_enemy_knight", 0, 3);
		Run("", 35);
		List<GameObject> bolts = Live("prefab_projectile_bolt");
		Assert.Equal(2, bolts.Count);
		Assert.NotEqual(bolts[0].transform.rotation.eulerAngles.z, bolts[1].transform.rotation.eulerAngles.z);
	}

	[Fact]
	public void TheDragonFightsEnemiesAndDrops16TreasuresWhenKilled()
	{
		GameManager.AddCreatureToRoom(Prefab("prefab_monster_dragon"), new Vector3(0, 0, 0));
		Spawn<LdCreatureAiFighter>("prefab_enemy_fighter", 0, 2);
		Run("", 90);
		// The dragon killed the fighter for 5 souls and never touched the player.
		Assert.Equal(45, GameManager.CurrentSouls);
		Assert.Equal(3, Player.iHealth);

		// Index 0 is the dragon, since the fighter it killed is gone.
		Hit(GameManager.creaturesInRoom[0].transform, "prefab_projectile_bolt", 20);
		// All 16 treasures are counted on the kill frame; the dragon leaves the room on the next
		// frame.
		Assert.Equal(16, GameManager.treasureInRoom.Count);
		Run("", 1);
		Assert.Empty(GameManager.creaturesInRoom);
	}

	[Fact]
	public void AFrozenCreatureNeitherMovesNorAttacksUntilItThaws()
	{
		LdCreatureAiFighter fighter = Spawn<LdCreatureAiFighter>("prefab_enemy_fighter", 0, 2);
		Hit(fighter, "prefab_projectile_claw");
		Hit(fighter, "prefab_projectile_claw");
		fighter.transform.position = new Vector3(0, -1.2f, 0);
		// Two claw hits hold the fighter for more than 33 frames but less than 37.
		Run("", 33);
		Assert.Equal(new Vector3(0, -1.2f, 0), fighter.transform.position);
		Assert.Equal(3, Player.iHealth);
		Run("", 4);
		Assert.True(fighter.CanMove());
		Assert.Equal(Color.white, fighter.GetComponent<SpriteRenderer>().color);
		// Once thawed, it strikes within 15 frames.
		Run("", 15);
		Assert.Equal(2, Player.iHealth);
	}
}
