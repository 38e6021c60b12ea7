using System.Linq;
using UnityEngine;
using Xunit;

// The letters the default event chain sends on the first days: each is read at the
// mailbox, and a letter with a gift hands it over when it is done.
public class MailJobTests : GameTest
{
	static void Night()
	{
		DayJobTests.GoToBed();
		DayJobTests.ThroughSummaries();
	}

	static SentMail Next() => InventoryManager.I().mail2.First(m => m.deliverOnDay <= GameManager.I().day);

	// At the mailbox on the farm (out of the house by its door) the player opens the next letter; it
	// shows its sender and its text to the end.
	static UI_MailMessage OpenLetter(SentMail letter)
	{
		if (GameObject.Find("mailbox") == null) DayJobTests.OutOfTheHouse();
		DayJobTests.StandBefore("mailbox");
		PlayerHands.PressKey(KeyCode.Return);
		var mail = PlayerHands.WaitForPanel<UI_MailMessage>();
		Assert.Equal("From: " + StaticNPCData.Get(letter.fromWhom).visualName, mail.defaultMail.Find("fromwhom").GetComponent<TMPro.TMP_Text>().text);
		Assert.True(GameHost.RunUntil(() => mail.canClose, 600), "the letter did not finish; " + PlayerHands.Why());
		Assert.DoesNotContain(letter, InventoryManager.I().mail2);
		return mail;
	}

	// Padrig's letter comes on day 4 with the planklets it speaks of: "done" hands them over. The
	// night after, Sprin's and Tinstle's letters come (Outgrid's is on its way); cancel puts a letter
	// away like its button.
	[Fact]
	public void ReadDay4AndDay5Letters()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		Night();
		DayJobTests.ReadDailyChallengeNotes();
		Night();
		Night();
		Assert.Equal(4, GameManager.I().day);
		var padrig = InventoryManager.I().mail2.Single(m => m.fromWhom == NPCName.padrig);
		var planklet = padrig.Gift().items[0].itm;
		Assert.Contains("planklets", padrig.mailTemplate.Message);
		int had = InventoryManager.PlayerInv().HowManyOfThis(planklet);

		// The letters of days 3 and 4 wait too (Meed's brings a grow potion); the oldest comes first.
		while (InventoryManager.I().mail2.Any(m => m.deliverOnDay <= 4))
		{
			var letter = Next();
			var mail = OpenLetter(letter);
			PlayerHands.Press(mail, "panel/done");
			if (letter.HasGift()) PlayerHands.Press(PlayerHands.WaitForPanel<UI_JunkGet_Simple>(), "panel/get");
			Assert.True(GameHost.RunUntil(() => UI_JunkGet_Simple.ClosedOrClosing() && UIManager.I().GetOpenPanel<UI_MailMessage>() == null, 600), "the letter stayed; " + PlayerHands.Why());
			PlayerHands.Run(0.5f);
		}
		Assert.Equal(had + 3, InventoryManager.PlayerInv().HowManyOfThis(planklet));

		Night();
		Assert.Equal(5, GameManager.I().day);
		Assert.Equal(new[] { NPCName.sprin, NPCName.tinstle }, InventoryManager.I().mail2.Where(m => m.deliverOnDay == 5).Select(m => m.fromWhom).OrderBy(n => n).ToArray());
		// The first is put away by its button, the second by cancel.
		for (int i = 0; i < 2; i++)
		{
			var letter = Next();
			var mail = OpenLetter(letter);
			if (i == 0) PlayerHands.Press(mail, "panel/done"); else PlayerHands.Tap("cancel");
			if (letter.HasGift()) PlayerHands.Press(PlayerHands.WaitForPanel<UI_JunkGet_Simple>(), "panel/get");
			Assert.True(GameHost.RunUntil(() => UIManager.I().GetOpenPanel<UI_MailMessage>() == null && GameManager.I().InNormalState(), 600), "the letter stayed open");
			PlayerHands.Run(0.5f);
		}
		Assert.Equal(NPCName.outgrid, InventoryManager.I().mail2.Single().fromWhom);
		PlayerHands.AssertNoErrors();
	}

	// Every letter the default chain sends over the first twenty days has its text and a sender the
	// NPC library knows, and a gift it has is an item.
	[Fact]
	public void EveryScheduledLetterHasItsSender()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		var chain = Object.FindObjectOfType<EventChain_Default>();
		for (int day = 2; day <= 20; day++) chain.NewDay_Instance(day, GameManager.DayTag.sunny);
		var sent = InventoryManager.I().mail2;
		Assert.Equal(13, sent.Count);
		foreach (var letter in sent)
		{
			Assert.False(string.IsNullOrEmpty(letter.mailTemplate.Message));
			Assert.False(string.IsNullOrEmpty(StaticNPCData.Get(letter.fromWhom).visualName));
			Assert.True(!letter.HasGift() || letter.Gift().items.All(g => g.itm != null && g.amount > 0));
		}
		PlayerHands.AssertNoErrors();
	}
}
