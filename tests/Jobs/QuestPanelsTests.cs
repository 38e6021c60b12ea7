using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The quest and journal panels that no other job test opens: each opens through
// UIManager as the game's code opens it, shows its views and closes again, with no error.
public class QuestPanelsTests : GameTest
{
	static void CloseAndWait(UI_Panel panel)
	{
		panel.BeginClose();
		Assert.True(GameHost.RunUntil(() => panel == null, 300), panel.GetType().Name + " did not close; " + PlayerHands.Why());
	}

	[Fact]
	public void QuestAndJournalPanelsOpenShowTheirViewsAndClose()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");

		// The quest HUD (UI_GameHUD opens it for a fancy-HUD quest) and the quest panel.
		var hud = UIManager.I().GetPanel<UI_QuestHUD>();
		PlayerHands.Run(0.5f);
		Assert.Empty(hud.questRequirements.uiList.items);
		CloseAndWait(hud);
		UIManager.I().GetPanel<UI_QuestPanel>().Init();
		var quests = PlayerHands.WaitForPanel<UI_QuestPanel>();
		Assert.Equal(quests.qs.HasQuests(), quests.questsTitle.activeSelf);
		CloseAndWait(quests);

		// The badge page's info box follows the badge the player selects.
		PlayerHands.PressKey(KeyCode.Tab);
		var journal = PlayerHands.WaitForPanel<UI_GrumboireModal>();
		PlayerHands.WaitForPanel<UI_Inventory>();
		PlayerHands.Tap("hotbarUp");
		PlayerHands.WaitForPanel<UI_AlmanacFriends>();
		PlayerHands.Press(journal, "panel/tabs/badges");
		var badges = PlayerHands.WaitForPanel<UI_GrumboireBadges>();
		PlayerHands.Run(0.2f);
		EventSystem.current.SetSelectedGameObject(badges.badgesLbh.uiList.items[0].transform.Find("slot").gameObject);
		var info = PlayerHands.WaitForPanel<UI_BadgeInfo>();
		PlayerHands.Run(0.2f);
		Assert.True(info.infoBox.activeSelf);
		Assert.NotEqual("", info.infoBox_desc.textComponent.text);
		PlayerHands.PressKey(KeyCode.Tab);
		Assert.True(GameHost.RunUntil(() => UI_BadgeInfo.instance == null && UI_GrumboireModal.instance == null, 300), "the badge info stayed; " + PlayerHands.Why());
		PlayerHands.AssertNoErrors();
	}

	// The intro's club picker opens in the character creator's scene: one card per club, the ring
	// on the first club's spot; right steps to the next club, also after a confirm answered no; it
	// closes again.
	[Fact]
	public void ClubPickerShowsEachClubAndClosesAgain()
	{
		GameHost.Boot();
		PlayerHands.Press(PlayerHands.WaitForPanel<UI_NewMainMenu>(), "panel/newGame");
		PlayerHands.WaitForPanel<UI_NewOnScreenKeyboard>();
		var picker = UIManager.I().GetPanel<UI_ClubhouseChooser>();
		PlayerHands.Run(1f);
		var card = picker.clubhouses.uiList.items[(int)Clubhouse.mossprouts].transform;
		Assert.Equal("Mossprouts", card.Find("top/clubhouseName/text").GetComponent<TMPro.TMP_Text>().text);
		Assert.Equal("Gardening", card.Find("bottom/function").GetComponent<TMPro.TMP_Text>().text);
		Assert.Equal(GameObject.Find("mossprouts").transform.position, picker.rings[(int)Clubhouse.mossprouts].position);
		PlayerHands.StepRight();
		Assert.Equal(GameObject.Find("frunbuns").transform.position, picker.rings[(int)Clubhouse.frunbuns].position);
		PlayerHands.Tap("confirm");
		PlayerHands.Press(PlayerHands.WaitForPanel<UI_ConfirmationDialog>(), "panel/box/nuh");
		PlayerHands.StepRight();
		Assert.True(picker.rings[(int)Clubhouse.peaksnubs] != null, "the rings were gone after the no");
		Assert.Equal(GameObject.Find("peaksnubs").transform.position, picker.rings[(int)Clubhouse.peaksnubs].position);
		CloseAndWait(picker);
		PlayerHands.AssertNoErrors();
	}
}
