/*
 * Keeps the room's state in static fields that other scripts read and change: the creatures and
 * treasure placed, a count of treasure by type, and the player's souls. Start copies the inspector
 * references into statics, and the game only starts in the first Update, so every Start has
 * already run by then. A game alternates between shop and wave: StartNewGame resets the room and
 * opens the shop, EndShoppingMode starts the next wave, and Update reopens the shop once the wave
 * manager reports all spawns complete and no enemy creature is left. Hype and threat are summed
 * afresh on every read.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Runs the game's flow: new games, the shop between waves, the dialog and game over. The
/// scripts read the room's state through its static members.
/// </summary>
public class GameManager : MonoBehaviour
{
	//==============================================
	// PUBLIC VARIABLES
	//==============================================
	public GameObject		PlayerObject;
	public LDWaveManager	WaveManager;
	public LDShoppingMenu	ShoppingMenu;
	public GameObject		Prefab_Door;
	public Vector3[]		StartingDoorPositions;
	public int				StartingSouls;
	public int[]			TreasureCosts;		// a cost per ETreasureType

	public static GameObject				playerObject;
	public static LDWaveManager				theWaveManager;
	public static LDShoppingMenu			theShoppingMenu;
	public static List<GameObject>			creaturesInRoom = new List<GameObject>();
	public static List<LDTreasureComponent>	treasureInRoom = new List<LDTreasureComponent>();
	/// <summary>
	/// One slot per ETreasureType member. PlaceTreasure and OnTreasurePickedUp keep it in step with
	/// treasureInRoom.
	/// </summary>
	public static int[]						TreasureTypeCount = new int[4];
	public static int						CurrentSouls;

	//==============================================
	// PRIVATE VARIABLES
	//==============================================
	static GameManager		instance;
	static EGameState		gameState;
	static bool				bWaveInProgress;
	bool					bFirstGameStarted;

	//==============================================
	// PUBLIC FUNCTIONS
	//==============================================
	public static EGameState GetGameState()
	{
		return gameState;
	}

	/// <summary>
	/// The sum of AddedHype over the treasure in the room and the friendly creatures. For example,
	/// a money and an artifact treasure with no friendly creature give 2 + 12 = 14.
	/// </summary>
	public static int CurrentHype
	{
		get
		{
			int iHype = 0;
			foreach(LDTreasureComponent treasure in treasureInRoom)
				iHype += treasure.AddedHype;
			foreach(LDCreatureAI_Base ai in GetCreatures(EAllegiance.friendly))
				iHype += ai.AddedHype;
			return iHype;
		}
	}

	/// <summary>
	/// Only friendly creatures add threat.
	/// </summary>
	public static int CurrentThreat
	{
		get
		{
			int iThreat = 0;
			foreach(LDCreatureAI_Base ai in GetCreatures(EAllegiance.friendly))
				iThreat += ai.AddedThreat;
			return iThreat;
		}
	}

	public static void GainSouls(int iSouls)
	{
		CurrentSouls += iSouls;
	}

	/// <summary>
	/// This does not check the balance: callers compare CurrentSouls first, as the shop's PickEntry
	/// does.
	/// </summary>
	public static void SpendSouls(int iSouls)
	{
		CurrentSouls -= iSouls;
	}

	public static int GetCostToPlaceTreasure(ETreasureType type)
	{
		// This needs instance, so it works only after Start has run.
		return instance.TreasureCosts[(int)type];
	}

	public static void PlaceNewTreasure(GameObject prefab, Vector3 vPos)
	{
		PlaceTreasure( Instantiate(prefab).GetComponent<LDTreasureComponent>(), vPos );
	}

	public static void PlaceTreasure(LDTreasureComponent treasure, Vector3 vPos)
	{
		treasure.transform.position = vPos;
		// Clearing bCollected lets a treasure that was taken earlier be placed again.
		treasure.bCollected = false;
		treasureInRoom.Add(treasure);
		TreasureTypeCount[(int)treasure.treasureType] ++;
	}

	public static void OnTreasurePickedUp(LDTreasureComponent treasure)
	{
		treasureInRoom.Remove(treasure);
		TreasureTypeCount[(int)treasure.treasureType] --;
	}

	public static void AddCreatureToRoom(GameObject prefab, Vector3 vPos)
	{
		GameObject go = Instantiate(prefab);
		go.transform.position = vPos;
		creaturesInRoom.Add(go);
		TM_AudioManager.PlayClip( go.GetComponent<LDCreatureAI_Base>().clip_placedInWorld );
	}

	public static List<GameObject> GetCreaturesWhoAreMyEnemy(EAllegiance allegiance)
	{
		// An enemy's opponents also include the player, who is not in creaturesInRoom.
		List<GameObject> opponents = creaturesInRoom.FindAll(c => c.GetComponent<LDCreatureAI_Base>().MyAllegiance != allegiance);
		if(allegiance == EAllegiance.enemy)
			opponents.Add(playerObject);
		return opponents;
	}

	public static void BuildDoor(Vector3 vPos)
	{
		GameObject door = Instantiate(instance.Prefab_Door);
		door.transform.position = vPos;
		theWaveManager.AddDoorToList(door);
	}

	public static void EndShoppingMode()
	{
		theShoppingMenu.SetActive(false);
		playerObject.GetComponent<LDPlayer>().SetShoppingMode(false);
		// The wave manager advances the wave before the wave is marked in progress. Only then can
		// Update's check reopen the shop.
		theWaveManager.AdvanceWave();
		bWaveInProgress = true;
	}

	public static void HandleMoreThreatThanHype()
	{
		Debug.Log("Hype (" + CurrentHype + ") must exceed threat (" + CurrentThreat + ") before the next wave. Press Return.");
		// This only changes the state. Update brings back play when Return is pressed.
		gameState = EGameState.waiting_for_dialog;
	}

	public static void StartGameOver()
	{
		gameState = EGameState.gameover;
		Debug.Log("Game over at wave " + theWaveManager.iWaveNum + ". Press Return to play again.");
	}

	//==============================================
	// PRIVATE FUNCTIONS
	//==============================================
	static List<LDCreatureAI_Base> GetCreatures(EAllegiance allegiance)
	{
		return creaturesInRoom.ConvertAll(c => c.GetComponent<LDCreatureAI_Base>()).FindAll(ai => ai.MyAllegiance == allegiance);
	}

	void StartNewGame()
	{
		gameState = EGameState.gameplay;
		playerObject.GetComponent<LDPlayer>().PrepareForNewGame();
		theWaveManager.StartNewGame();

		// Every object is destroyed before the lists are cleared, so none is left behind in the
		// scene untracked.
		foreach(GameObject creature in creaturesInRoom)
			Destroy(creature);
		foreach(LDTreasureComponent treasure in treasureInRoom)
			Destroy(treasure.gameObject);
		creaturesInRoom.Clear();
		treasureInRoom.Clear();
		TreasureTypeCount = new int[4];

		CurrentSouls = StartingSouls;
		// Doors are built after the wave manager's StartNewGame, which runs earlier in this
		// method.
		foreach(Vector3 vPos in StartingDoorPositions)
			BuildDoor(vPos);

		OpenShop();
	}

	void OpenShop()
	{
		bWaveInProgress = false;
		theShoppingMenu.SetActive(true);
	}

	//==============================================
	// UNITY FUNCTIONS
	//==============================================
	void Start()
	{
		instance		= this;
		playerObject	= PlayerObject;
		theWaveManager	= WaveManager;
		theShoppingMenu	= ShoppingMenu;
	}

	void Update()
	{
		// the first game starts once every Start has run
		if(!bFirstGameStarted)
		{
			bFirstGameStarted = true;
			StartNewGame();
			// Returning here means the new game's state is first checked on the next frame.
			return;
		}

		switch(gameState)
		{
		case EGameState.gameover:
			// GetKeyDown means a Return held over many frames restarts only once.
			if(Input.GetKeyDown(KeyCode.Return))
				StartNewGame();
			break;

		case EGameState.waiting_for_dialog:
			if(Input.GetKeyDown(KeyCode.Return))
				gameState = EGameState.gameplay;
			break;

		case EGameState.gameplay:
			// Creatures whose AI asks to be removed leave the list before the end-of-wave check
			// counts the enemies.
			creaturesInRoom.RemoveAll(c => c.GetComponent<LDCreatureAI_Base>().ShouldRemoveFromCreatureList());

			// the wave is out and beaten
			if(bWaveInProgress && theWaveManager.AllSpawnsComplete() && GetCreatures(EAllegiance.enemy).Count == 0)
				OpenShop();
			break;
		}
	}
}
