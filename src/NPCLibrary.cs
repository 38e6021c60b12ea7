/*
 * Central asset that holds NPC static templates, per-NPC status templates, fallback animation
 * clips, many shared dialogue groups, gestures, stickers and reward data. It is reached through
 * DataLibrary by Get.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NPCLibrary : ScriptableObject {
	public StaticNPCData[] npcTemplates;
	public NPCStatus[] npcStatuses;

	public AnimationClip fallbackAnimationClip;
	public AnimationClip fallbackAnimationClip2;
	public AnimationClip npcBattleClip;
	public AnimationClip tinstleCelebrate;

	
	public DialogueGroup passoutDialogue;
	public DialogueGroup fallbackDialogue;
	public DialogueGroup[] dancebarnDialogues;
	public DialogueGroup autoReplaceDialogue;
	public DialogueGroup autoReplaceDialogue_player;
	public DialogueGroup postBattleReward_player;
	public DialogueGroup postTournament_npc;
	public DialogueGestureLibrary gestureLib;
	public NPCName[] justFallbackNPCs;
	public DialogueGroup giftThanks;
	public DialogueGroup giftNoThanks;


	public DialogueGroup giftThanks_replacer;
	public DialogueGroup giftNoThanks_replacer;
	public DialogueGroup hereSticker;
	public DialogueGroup [] tinstleBadgeDialogues;
	public String[] postTournamentDialogues_win, postTournamentDialogues_lose, 
		postTournamentDialogues_final_win, postTournamentDialogues_final_lose;
	public DialogueGroup[] genericsToAssign;
	public DialogueGroup.DialogueGesture[] dailyoGestures;
	public ItemLibrary.ItemAndAmountGroup[] hankers;
	public GameObject dailyoIndicator;
	public StickerRewardLibrary stickerRewardLibrary;
	public StickerItem[] stickers;

	public static NPCLibrary Get() {
		return DataLibrary.Get().npcLibrary;
	}
	public NPCStatus GetNPCStatusTemplate(NPCName whose) {
		// Indexes by the enum's integer value, so npcStatuses must be ordered exactly like
		// NPCName.
		return npcStatuses[(int)whose];
	}

	/// <summary>
	/// These two names mark a line with no speaker, or the player's own thoughts, rather than a
	/// real NPC.
	/// </summary>
	public static bool NotNPC(NPCName npc) {
		return npc == NPCName.nobody || npc == NPCName.playersOwnThoughts;
	}
	/// <summary>
	/// Walks enum values 0 up to the name count, which assumes NPCName values are contiguous from
	/// 0. It skips names without static data, and skips unmet ones when asked, keeping only those
	/// whose data reports IsDailyoNPC. Each call builds a new list.
	/// </summary>
	public List<NPCName> GetBefriendableNPCs(bool filterOutUnmet = false) {
		
		List<NPCName> names = new List<NPCName>();
		for (int i = 0; i < Enum.GetNames(typeof(NPCName)).Length; i++) {
			NPCName test = (NPCName)i;
			StaticNPCData da = StaticNPCData.Get(test);
			if (da == null) {
				continue;
			}
			if (filterOutUnmet && !NPCStatus.Get(test).met) {
				continue;
			}

			if (da.IsDailyoNPC()) {
				names.Add(test);
			}
			
		}
		return names;

	}
	
}
