/*
 * Defines the kinds of player and world actions that are tracked as statistics. System is imported
 * only for the Serializable attribute.
 */
using System;

namespace Stats {
    /// <summary>
    /// Members take implicit integer values from zero in declaration order, so notApplicable is 0
    /// and toolUsed is 1. Inserting or reordering members shifts every later value, which changes
    /// the meaning of any data stored by number.
    /// </summary>
    [Serializable]
	public enum ActionType { notApplicable, toolUsed, scanOoblet, tileWeeded, tileTilled, plantedSeed_all, plantedSeed_specific, wildOobletDefeated, npcDefeated, plantedOobletSeed, taughtMove, raiseOoblet, harvestCrop, sellItem, winBattle, friendStickerGot, craftItem_specific, wateringCanFilled, moneyEarned, npcMet, plennysOrderComplete, cleanedUpTrash, wateredTile, fedOoblet, reconstitootedACan, forageableCollected, raiseOoblet_gleamy, craftItem_edible, collectedClothing, collectedAccessory, friendshipPointsEarned, badgetownBuildingEntered, fish, forageableCollected_nullwhere, forageableCollected_portForward, forageableCollected_mamoonia, forageableCollected_badgetown, wonTournament, tinstleTaskCompleted, sellCraftedItem, sellItem_specific, forageableCollected_specific, friendshipPointsEarned_specific, reconstitootedAmItem, discovery, buyClothing, earnedBadge, sellItem_meed, sellItem_dubble, collectOobletSeed, giftItem, harvestCrop_specific, talkedToBadgetownResident, buyFromDubble, buyFromMeed, buyFromClubhouse, craftItem_sprinkler, breakRock, collectUncommonSeed, collectGleamySeed, buildOobCoop, buyFurniture, levelUpOoblet, assembleARecipe, earnedAnyBadge, changeClothing, talkedToNPC_specific, increasedHouseSize, placedFurniture, depositedAnOoblet, raiseOoblet_specific, snowOccured, mine};
}
