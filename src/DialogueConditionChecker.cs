/*
 * Evaluates named dialogue conditions against current game state and returns true or false. Text
 * containing a pipe goes to the parameterized checker. Any other text is matched against a fixed
 * set of keys, each of which reads one manager, status or scene object. Unrecognized keys yield
 * false. The static bell flag is cleared whenever it is checked, so it reports true at most once
 * per setting.
 */
using System;
using UnityEngine;

public class DialogueConditionChecker : MonoBehaviour
{
	public static bool CheckCustomCondition(string text, DialogueGroup dg)
	{
		if (text.Contains("|"))
		{
			return DialogueConditionChecker.CheckCustomCondition_Parameter(text);
		}
		if (text == "RehomeWasCancelled")
		{
			return OobletDepositInteractor.playerCanceledRehome;
		}
		if (text == "HouseIsSizeZero")
		{
			return WorldItemManager.I().playerHouse.buildingSize == 0;
		}
		if (text == "HouseIsSizeOne")
		{
			return WorldItemManager.I().playerHouse.buildingSize == 1;
		}
		if (text == "HouseIsSizeTwo")
		{
			return WorldItemManager.I().playerHouse.buildingSize == 2;
		}
		if (text == "PlayerBelongsToClubhouse")
		{
			return InventoryManager.I().playerClub > Clubhouse.none;
		}
		if (text == "BelongsToSameClubhouse")
		{
			// Compares against the club of the NPC held in the shared whoIsCurrentlyTalking field,
			// so that field must be set before this check runs.
			return InventoryManager.I().playerClub == StaticNPCData.Get(DialogueGroup.whoIsCurrentlyTalking).clubhouse;
		}
		if (text == "PlayerIsClubMossprouts")
		{
			return InventoryManager.I().playerClub == Clubhouse.mossprouts;
		}
		if (text == "PlayerIsClubFrunbuns")
		{
			return InventoryManager.I().playerClub == Clubhouse.frunbuns;
		}
		if (text == "PlayerIsClubPeaksnubs")
		{
			return InventoryManager.I().playerClub == Clubhouse.peaksnubs;
		}
		if (text == "PlayerIsClubMimpins")
		{
			return InventoryManager.I().playerClub == Clubhouse.mimpins;
		}
		if (text == "PlayerHasNewOoblet")
		{
			return WorldManager.ResearchOoblet.PlayerHasANonResearchedOoblet();
		}
		if (text == "FigurinesHaveNeverBeenExplained")
		{
			return !WorldManager.I().figurinesExplained;
		}
		if (text == "PlayerCouldSellItemToMerchant")
		{
			// Looks up the merchant for the scene the game reports it is in; true when that
			// merchant returns at least one item.
			SceneInfo sceneInfo = SceneInfo.Get(GameManager.I().WhatSceneAreWeIn());
			return sceneInfo.merchant.GetItems().Count >= 1;
		}
		if (text == "QuestHasReward")
		{
			if (dg.associatedQuest != null)
			{
				return dg.associatedQuest.HasReward();
			}
			Debug.LogError("needs to pass parameter to refer to which quest");
			return false;
		}
		else if (text == "QuestHasItemToStart")
		{
			Reward[] preQuestItemRecieve = dg.associatedQuest.questData.preQuestItemRecieve;
			return preQuestItemRecieve != null && preQuestItemRecieve.Length != 0;
		}
		if (text == "BalloonPersonTalkedToViaBell")
		{
			// Read-then-reset: only the first check after the flag is set returns true, and later
			// checks return false until it is set again.
			bool result = DialogueConditionChecker.balloonPersonTalkedToviaBell;
			DialogueConditionChecker.balloonPersonTalkedToviaBell = false;
			return result;
		}
		if (text == "BalloonIsRunning")
		{
			return TownProjectState.Get(TownProjects.TownProjectTag.balloon).IsDone();
		}
		// Last key; any text not matched above also ends here and returns false.
		return text == "PlayerIsOwedBadge" && Badges.BadgeManager.I().PlayerIsOwedBadge();
	}

	private static bool CheckCustomCondition_Parameter(string text)
	{
		// "PlayerHasMoney|50" splits into ["PlayerHasMoney", "50"] and passes when the player has
		// 50 or more money; any other first segment returns false.
		string[] array = text.Split(new char[]
		{
			'|'
		});
		if (array[0] == "PlayerHasMoney")
		{
			// int.Parse throws on a non-numeric amount, and a key with no second segment makes
			// array[1] out of range.
			int quantity = int.Parse(array[1]);
			return InventoryManager.I().money >= quantity;
		}
		return false;
	}

	/// <summary>
	/// Static flag read and reset to false by the BalloonPersonTalkedToViaBell check.
	/// </summary>
	public static bool balloonPersonTalkedToviaBell;
}
