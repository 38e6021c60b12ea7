using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The player's part in the ooblet jobs: walking up to a wild herd, challenging it, dancing the
// battle out from the hand of cards and taking what the win brings.
public static class BattleHands
{
	// Turns the player on the spot to face the target.
	public static void Face(Transform target)
	{
		Vector3 at = Player.instance.transform.position, to = target.position - at;
		to.y = 0;
		Player.instance.Teleport(at, Quaternion.LookRotation(to));
		GameHost.RunFrames(2);
	}

	// Presses the pet key at the creature faced and waits out the petting's cutscene, and half a
	// second more.
	public static void Pet()
	{
		PlayerHands.PressKey(KeyCode.E);
		Assert.True(GameHost.RunUntil(() => GameManager.I().currentState == GameManager.GameState.cutscene, 300), "no petting; " + PlayerHands.Why());
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState(), 1200), "the petting did not end; " + PlayerHands.Why());
		PlayerHands.Run(0.5f);
	}

	// The wild herd of the first game scene (its challenger leads it).
	public static HerdLog Herd() => RegionLog.Get(SceneTag.newBadgetown_whitebox).herdLogs[0];

	// Walks up to the herd's challenger, waits for it to come over happy, faces it and presses
	// interact; the challenge popup asks for its favourite food and confirm accepts: the planner opens.
	public static UI_BattlePlanner ChallengeWildHerd()
	{
		MeetChallenger();
		PlayerHands.Tap("confirm");
		PlayerHands.WaitForPanel<UI_OobletChallengePopup2>();
		PlayerHands.Tap("confirm");
		return PlayerHands.WaitForPanel<UI_BattlePlanner>();
	}

	// Walks up to the herd's challenger, waits for it to come over happy and faces it.
	public static SimpleHerder MeetChallenger()
	{
		var herder = Herd().GetChallenger();
		Assert.NotNull(herder);
		// (Walks up again if the player was still being moved when it first got there.)
		bool noticed = false;
		for (int i = 0; i < 6 && !noticed; i++)
		{
			PlayerHands.StepUpTo(herder.transform);
			noticed = GameHost.RunUntil(() => herder.currentState == SimpleHerder.State.happyToSeePlayer, 120);
		}
		Assert.True(noticed, "the herd did not notice the player; state " + GameManager.I().currentState + " herder " + herder.currentState + " at " + herder.transform.position + " player " + Player.instance.transform.position + " modal " + UIManager.I().modalOpen);
		PlayerHands.Run(1f);
		Face(herder.transform);
		return herder;
	}

	// Puts the first follow baby in the team and presses dance: the battle begins with the hand dealt.
	public static BattleHandler BeginBattle(UI_BattlePlanner planner)
	{
		PlayerHands.PressListItem(planner, "panel/ooblets", 0);
		PlayerHands.Run(0.2f);
		PlayerHands.Press(planner, "panel/begin");
		PlayerHands.WaitForPanel<UI_BattleShowHand>(3000);
		return BattleHandler.instance;
	}

	// Dances the battle out from the hand: on each of the player's turns clicks a card that can be
	// performed and presses perform, or presses skip when none can (or on every turn, to lose); returns once
	// the battle is won or lost.
	public static void PlayBattle(int maxFrames = 20000, bool skipAll = false)
	{
		var bh = BattleHandler.instance;
		for (int guard = 0; guard < 200; guard++)
		{
			bool myTurn = GameHost.RunUntil(() => bh.battleHasEnded || (bh.battleState_new == BattleHandler.BattleState.playerChooseMove
				&& UI_BattleShowHand.instance != null && !UI_BattleShowHand.instance.opening && UIManager.I().highestModal == null), maxFrames);
			Assert.True(myTurn, "the player's turn did not come; state " + bh.battleState_new + "; " + PlayerHands.Why());
			if (bh.battleHasEnded) return;
			GameHost.RunFrames(5);

			var card = skipAll ? null : UI_BattleShowHand.instance.GetComponentsInChildren<BattleCardInHand>()
				.FirstOrDefault(c => c.state != BattleCardInHand.CardState.hidden && bh.playerTeam.hand.Contains(c.move) && c.move.CanBePerformed());
			if (card == null)
			{
				PlayerHands.Press(UI_BattleOobletSelector.instance, "panel/skip/btn");
				GameHost.RunUntil(() => bh.battleHasEnded || bh.battleState_new != BattleHandler.BattleState.playerChooseMove, 600);
				continue;
			}
			// A click on the card (the pointer's click the card listens for), then perform.
			var trigger = card.moveRenderer.transform.Find("cardButton").GetComponent<EventTrigger>();
			Assert.True(trigger != null, "the card takes no clicks");
			trigger.OnPointerClick(new PointerEventData(EventSystem.current));
			GameHost.RunFrames(2);
			Assert.Equal(BattleHandler.BattleState.playerConfirmTarget, bh.battleState_new);
			PlayerHands.Press(UI_BattleShowHand.instance, "panel/perform");
			GameHost.RunUntil(() => bh.battleHasEnded || bh.battleState_new != BattleHandler.BattleState.playerPerformMove, 600);
		}
	}

	// After a win: the XP panel fills the dancer's meter; on a level up the level-up card waits for "nice!".
	public static UI_OobletLevelUp TakeXP()
	{
		PlayerHands.WaitForPanel<UI_OobletEarnXP>();
		var lvlUp = PlayerHands.WaitForPanel<UI_OobletLevelUp>(3000);
		Assert.True(GameHost.RunUntil(() => lvlUp.defaultButton.activeInHierarchy, 600), "the level-up card has no button");
		PlayerHands.Press(lvlUp, "panel/done");
		// A level that teaches a move shows its card; "ok!" takes it.
		var move = UI_JunkGet_BattleMove.instance;
		if (move != null) { PlayerHands.Run(1f); PlayerHands.Press(move, "panel/get"); Assert.True(GameHost.RunUntil(UI_JunkGet_BattleMove.ClosedOrClosing, 600)); }
		return lvlUp;
	}

	// After a wild win: "get seed?" yes, the player's thought is read on, the seed is taken; the
	// battle then ends and the game is back in the scene.
	public static void TakeSeed(bool backInScene = true)
	{
		PlayerHands.Press(PlayerHands.WaitForPanel<UI_ConfirmationDialog>(3000), "panel/box/yep");
		PlayerHands.WaitForPanel<UI_DialogueBubble_Player>(3000);
		for (int i = 0; i < 8 && GameManager.I().currentState == GameManager.GameState.dialogue; i++)
		{
			PlayerHands.Run(1f);
			PlayerHands.Tap("confirm");
		}
		PlayerHands.Press(PlayerHands.WaitForPanel<UI_JunkGet_Simple>(3000), "panel/get");
		if (backInScene) Assert.True(GameHost.RunUntil(() => BattleHandler.instance == null && !BattleHandler.currentlyInBattle && GameManager.I().InNormalState(), 3000),
			"the battle did not end; " + PlayerHands.Why());
	}
}
