/*
 * Prints a numbered menu when opened, and while open during play it takes the number keys 1 to 9.
 * Entries are numbered from 1: the prefabs for sale first, then the four upgrades. With five
 * prefabs, keys 6 to 9 are the upgrades. A prefab is handed to the player to place and is not paid
 * for here. An upgrade is paid at once if souls allow, and the menu is printed again.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The shop between waves: number keys pick a prefab to place or buy an upgrade.
/// </summary>
public class LDShoppingMenu : MonoBehaviour
{
	//==============================================
	// PUBLIC VARIABLES
	//==============================================
	public List<GameObject>		PrefabsForSale;
	public int[]				UpgradeCosts;	// wand, max health, healing, door
	public bool					bActive;

	static readonly string[]	upgradeNames = { "wand", "max health", "heal", "door" };

	//==============================================
	// PUBLIC FUNCTIONS
	//==============================================
	public void SetActive(bool bNowActive)
	{
		bActive = bNowActive;
		if(!bActive)
			return;

		string menu = "Shop:";
		// The loop index runs over both parts, and the upgrade index is i minus the number of
		// prefabs.
		for(int i=0; i< PrefabsForSale.Count + upgradeNames.Length; ++i)
		{
			if(i < PrefabsForSale.Count)
				menu += " " + (i+1) + " " + PrefabsForSale[i].name + " " + GetPrefabCost(PrefabsForSale[i]) + ",";
			else
				menu += " " + (i+1) + " " + upgradeNames[i - PrefabsForSale.Count] + " " + UpgradeCosts[i - PrefabsForSale.Count] + ",";
		}
		Debug.Log(menu + " souls " + GameManager.CurrentSouls + ", hype " + GameManager.CurrentHype + " vs threat " + GameManager.CurrentThreat + ". Escape: next wave.");
	}

	//==============================================
	// PRIVATE FUNCTIONS
	//==============================================
	int GetPrefabCost(GameObject prefab)
	{
		LDTreasureComponent treasure = prefab.GetComponent<LDTreasureComponent>();
		if(treasure != null)
			return GameManager.GetCostToPlaceTreasure(treasure.treasureType);

		// Anything that is not treasure is taken to be a creature with a PlacementCost.
		return prefab.GetComponent<LDCreatureAI_Base>().PlacementCost;
	}

	void PickEntry(int iEntry)
	{
		LDPlayer player = GameManager.playerObject.GetComponent<LDPlayer>();

		// a prefab goes to the player, who pays for it on placement
		if(iEntry < PrefabsForSale.Count)
		{
			player.SetShoppingPrefab(PrefabsForSale[iEntry]);
			player.SetShoppingMode(true);
			// This keeps the same key press from also counting as placement input on this frame.
			player.bIgnoreInputThisFrame = true;
			SetActive(false);
			return;
		}

		int iUpgrade = iEntry - PrefabsForSale.Count;
		// Past the last upgrade, or too few souls, and the key does nothing.
		if(iUpgrade >= UpgradeCosts.Length || GameManager.CurrentSouls < UpgradeCosts[iUpgrade])
			return;

		// The door upgrade is refused, with no souls spent, while the wave manager allows no more
		// doors.
		if(iUpgrade == 3 && !GameManager.theWaveManager.CanAddDoor())
			return;

		GameManager.SpendSouls(UpgradeCosts[iUpgrade]);
		switch(iUpgrade)
		{
		case 0:
			player.IncreaseWandRank();
			break;
		case 1:
			player.IncreaseMaxHealth();
			break;
		case 2:
			player.HealToFull();
			break;
		case 3:
			GameManager.theWaveManager.IncreaseDoorCount();
			break;
		}
		// Reopening prints the menu again with the new soul count.
		SetActive(true);
	}

	//==============================================
	// UNITY FUNCTIONS
	//==============================================
	void Update()
	{
		if(!bActive || GameManager.GetGameState() != EGameState.gameplay)
			return;

		// KeyCode.Alpha1 + i relies on Alpha1 to Alpha9 being consecutive enum values.
		for(int i=0; i< 9; ++i)
		{
			if(Input.GetKeyDown(KeyCode.Alpha1 + i))
				PickEntry(i);
		}
	}
}
