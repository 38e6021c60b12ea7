/*
 * Declares three enums for town projects: a serializable tag that names each project, a set of
 * project statuses, and the kinds of unlock requirement.
 */
using System;

namespace TownProjects {
    [Serializable]
    public enum TownProjectTag {
        /// <summary>
        /// Tags count up from zero, so openTownHall is 0 and level10Wildlands is 32. Inserting a
        /// tag shifts every later value, while appending one keeps them stable.
        /// </summary>
        openTownHall,
        printyPress,
        legacy_cleanupTrash,
        mimpins,
        hankerbot,
        threePlennysOrders,
        legacy_farmExpansion0,
        houseFixUp0,
        legacy_houseExpansion1,
        legacy_houseExpansion2,
        badgetownOobnetTower,
        wildlands,
        frunbuns,
        scanner,
        peaksnubs,
        dancebarn,
        legacy_treabieAltar,
        balloon,
        mamooniaTower,
        scanSixOoblets,
        legacy_exportCrateA,
        legacy_cleanupTrashB,
        legacy_exportCrateB,
        scanTwelveOoblets,
        legacy_exportCrateC,
        reconstitooterNew,
        mossprouts,
        giftBasketA,
        giftBasketB,
        nullwhereTower,
        level2Wildlands,
        level6Wildlands,
        level10Wildlands
    }
    
    /// <summary>
    /// Unlike the tag enum, this enum and the next one have no Serializable attribute.
    /// </summary>
    public enum TownProjectStatus { hidden, available, active, activeSeen, doneTimer, done, custom, locked };
    
    public enum TownProjectUnlockRequirement { badgeQuantity, otherTownProject, playerLevel, wip, custom_nullwhereTower, custom_mamooniaTower }
}
