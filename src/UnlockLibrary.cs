/*
 * Asset, reached through DataLibrary, that holds what town project unlocks need: the project list,
 * bundles, and each project's cutscenes, props, dialogue groups and reward mail. The fields named
 * header_ are not read in this file and split the other references into groups by project and set.
 * GetTownProject looks up a project by the int value of its TownProjectTag and returns null when
 * HelperMonkey.OutOfRange rejects that index.
 */
using Prime31;
using TownProjects;
using UnityEngine;

public class UnlockLibrary : ScriptableObject
{
    public static UnlockLibrary Get()
    {
        return DataLibrary.Get().unlockLibrary;
    }

    /// <summary>
    /// A const, so its false value is compiled into any code that reads it; changing it means
    /// rebuilding that code.
    /// </summary>
    public const bool enableRewardMail = false;

    public float header_collections;
    /// <summary>
    /// GetTownProject indexes this array by the tag's numeric value, so its order must follow
    /// TownProjectTag.
    /// </summary>
    public TownProjects.TownProject[] townProjects;
    public TownProjects.TownProjectBundle[] townProjectBundles;
    public TownProjects.TownProjectBundle[] townProjectBundles_v2;
    public TownProjects.TownProjectTag[] flatTownProjects;
    public GameObject fixUpHouse;

    public float header_townhall;
    public QuestStatus remindPlayer;
    public GameObject tinstlesCardboardDesk;
    public GameObject presentationBoard;
    public GameObject presentationBoard_interactable;

    /// <summary>
    /// Clubhouse references follow in four groups: frunbuns, mossprouts, mimpins and peaksnubs.
    /// </summary>
    public float header_clubhouses;
    public float header_small_frunbuns;
    public DialogueGroup meldaFrunbunsDialogue;
    public GameObject frunbunsRepairKit;
    public GameObject frunbunsFlag;
    public GameObject frunbunsRepairKit2;
    public CutsceneTemplate frunbunsCutscene1;
    public CutsceneTemplate frunbunsCutscene2;
    public CutsceneTemplate frunbunsCutscene3;

    public float header_small_mossprouts;
    public CutsceneTemplate mossproutsCutscene;
    public CutsceneTemplate mossproutsCutscene2;
    public CutsceneTemplate mossproutsCutscene3;
    public GameObject mossproutsRepairKit;

    public float header_small_mimpins;
    public DialogueGroup videonMimpinsDialogue;
    public GameObject mimpinsFixup;
    public CutsceneTemplate mimpins_inside;

    public float header_small_peaksnubs;
    public GameObject peaksnubsGate;
    public GameObject peaksnubsRepairKit;
    public GameObject peaksnubsFlag;
    public CutsceneTemplate peaksnubsCutscene1;
    public CutsceneTemplate peaksnubsCutscene2;
    public CutsceneTemplate peaksnubsCutscene3;

    /// <summary>
    /// The two gift basket groups, A and B, each have a prop and two cutscenes.
    /// </summary>
    public float header_giftBaksets;

    public float header_small_A;
    public GameObject giftBasketA;
    public CutsceneTemplate giftBasketA_cutscene1;
    public CutsceneTemplate giftBasketA_cutscene2;

    public float header_small_B;
    public GameObject giftBasketB;
    public CutsceneTemplate giftBasketB_cutscene1;
    public CutsceneTemplate giftBasketB_cutscene2;

    public float header_misc;
    public float header_small_reconstitoot;
    public SendableMailData reconstitootRewardMail;
    public CutsceneTemplate reconstitootCustscene;
    public CutsceneTemplate reconstitoot_new_cutscene;
    public CutsceneTemplate reconstitoot_new_cutscene2;

    public float header_small_scanner;
    public CutsceneTemplate scannerCutscene;

    public float header_small_hankerbot;
    public GameObject hankerbotDeposit;
    public CutsceneTemplate hankerbotCutscene;
    public CutsceneTemplate hankerbotCutscene2;

    /// <summary>
    /// Sets 1 to 4 follow, each split into smaller per-project groups.
    /// </summary>
    public float header_set1;
    public float header_small_printyPress;
    public CutsceneTemplate arahStickersCutscene;
    public CutsceneTemplate arahStickersCutscene2;
    public GameObject printypressDeposit;

    public float header_small_gotsaplopOrders;
    public CutsceneTemplate gotsaplopCutscene;
    public SendableMailData gotsaplopRewardMail;

    public float header_small_scanSixOoblets;
    public SendableMailData scanSixRewardMail;

    public float header_set2;
    public float header_small_oobnetTower;
    public DialogueGroup oobnet_dontLeave;
    public SendableMailData oobnetRewardMail;
    public CutsceneTemplate towerCutscene1;
    public CutsceneTemplate towerCutscene2;
    public CutsceneTemplate towerCutscene3;
    public CutsceneTemplate towerCutscene4;

    public float header_small_exportCrateA;
    public GameObject exportCrate;
    public CutsceneTemplate exportCrateA_cutscene1;
    public CutsceneTemplate exportCrateA_cutscene2;

    public float header_small_wilds;
    public CutsceneTemplate tp_wildsCutscene1;
    public CutsceneTemplate tp_wildsCutscene_yes;
    public CutsceneTemplate tp_wildsCutscene_no;

    public float header_set3;
    public float header_small_danceBarnProject;
    public GameObject dancebarnRepairkit;
    public CutsceneTemplate tinstle_danceBarnEnd;

    public float header_small_balloonProject;
    public NPCSchedule balloon_gimbleWait;
    public CutsceneTemplate tp_balloon1;
    public CutsceneTemplate tp_balloon2;
    public GameObject balloon_repairKit;
    public GameObject fixedBalloon;
    public GameObject brokenBalloon;

    /// <summary>
    /// This header is a string, as are two other small headers further down; none of them is read
    /// in this file.
    /// </summary>
    public string header_small_exportCrateB;
    public CutsceneTemplate exportCrateB_cutscene1;
    public CutsceneTemplate exportCrateB_cutscene2;

    public float header_small_reconstitootB;
    public SendableMailData reconstitootBRewardMail;

    public float header_set4;
    public float header_small_mamoonia;
    public CutsceneTemplate tp_gettingOnBalloon_mamoonia;
    public SendableMailData mamooniaRewardMail;

    public string header_small_exportCrateC;
    public CutsceneTemplate exportCrateC_cutscene1;
    public CutsceneTemplate exportCrateC_cutscene2;

    public string header_small_scanTwelveOoblets;
    public SendableMailData scanTwelveRewardMail;

    //bundle completion
    public float header_bundleCompleteStuff;
    /// <summary>
    /// The five bundle completion cutscenes are separate fields, not an array, so they cannot be
    /// picked by a bundle index.
    /// </summary>
    public QuestStatus bundleCompleteQuest;
    public CutsceneTemplate cs_bundle0Complete;
    public CutsceneTemplate cs_bundle1Complete;
    public CutsceneTemplate cs_bundle2Complete;
    public CutsceneTemplate cs_bundle3Complete;
    public CutsceneTemplate cs_bundle4Complete;

    /// <summary>
    /// Callers get null for a tag whose index HelperMonkey.OutOfRange rejects, for example a tag
    /// beyond the end of townProjects.
    /// </summary>
    public TownProject GetTownProject(TownProjectTag tag)
    {
        var index = (int)tag;
        if (HelperMonkey.OutOfRange(index, this.townProjects.Length))
        {
            return null;
        }
        return this.townProjects[index];        
    }
}
