using System.Linq;
using UnityEngine;
using Xunit;

// Processing machines: the starter is sent home from the journal; in the house the
// crunchster the game placed on day one is used: the sunbell goes in, the ooblet at home is put
// to work at it, the game clock's ticks turn the sunbell into syrup, and the syrup is taken out.
public class ProcessingJobTests : GameTest
{
	[Fact]
	public void CrunchSunbellWithHomeOoblet()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		var starter = OobletManager.I().playerOoblets[0].stats;

		// The journal's ooblets page (before the inventory): the starter is chosen and sent home.
		PlayerHands.OpenJournal();
		PlayerHands.Tap("hotbarDown");
		var page = PlayerHands.WaitForPanel<UI_GrumboireNewOoblets>();
		PlayerHands.PressListItem(page, "panel/lists/content/follow/list", 0);
		PlayerHands.Run(0.5f);
		PlayerHands.Press(page, "panel/info/menu/sendHome");
		PlayerHands.Run(0.5f);
		Assert.Equal(OobletStats.Status.atHome, starter.status);
		PlayerHands.Tap("cancel");
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && UIManager.I().GetOpenPanel<UI_GrumboireNewOoblets>() == null, 300), "the journal did not close; " + PlayerHands.Why());

		StorageJobTests.WalkHome();
		var machine = TileStuff.TileManager.I().furniture.Single(f => f.item.name == "crunchster" && f.scene == SceneTag.playerHouse);
		Assert.NotNull(machine.interactor);
		PlayerHands.StepUpTo(machine.interactor.transform);
		Assert.True(GameHost.RunUntil(() => InputController.I().lookingAt == machine.interactor.GetComponent<Interactable>(), 60), "not looking at the crunchster");
		PlayerHands.PressKey(KeyCode.Return);
		var panel = PlayerHands.WaitForPanel<UI_Processor>();
		Assert.Equal("Crunchster", panel.header.textComponent.text);
		Assert.Equal("choose an ingredient to crunch", panel.warning.textComponent.text);

		// Input: the sunbell, chosen from the pockets' processable items, one of it.
		var inv = InventoryManager.PlayerInv();
		var sunbell = inv.itms.First(c => !c.IsEmpty() && c.template.name == "Sunbell").template;
		PlayerHands.Press(panel, "panel/input");
		var chooser = PlayerHands.WaitForPanel<UI_FilteredInventoryList>();
		PlayerHands.Press(InventoryJobTests.Row(chooser, "panel/cells/list", 0).GetComponent<UnityEngine.UI.Button>());
		PlayerHands.Run(0.3f);
		PlayerHands.Press(chooser, "panel/quantity/commit");
		PlayerHands.Run(0.5f);
		Assert.Same(sunbell, machine.processor_inputItems.itm);
		Assert.Equal(0, inv.NumberOfThisItem(sunbell));
		Assert.Equal("Sunbell Syrup", panel.output.text);

		// The ooblet at home is put to work at the machine.
		PlayerHands.Press(panel, "panel/ooblet");
		var list = PlayerHands.WaitForPanel<UI_GenericOobletList>();
		PlayerHands.PressListItem(list, "panel/lists/content/home/list", 0);
		PlayerHands.Run(0.5f);
		Assert.Equal(OobletStats.Status.workingAtProcessor, starter.status);
		Assert.Same(starter, machine.oobcoop_assignedOoblets[0]);
		Assert.Equal(starter.nickName, panel.oobletName.text);

		// The clock ticks while the panel stays open; the ooblet's work turns the input into output.
		Assert.True(GameHost.RunUntil(() => !machine.OutputEmpty(), 60 * 120), "nothing processed: " + machine.processor_progress + "; job " + (starter.job == null ? "-" : starter.job.jobState.ToString()) + "; " + PlayerHands.Why());
		Assert.True(machine.InputEmpty());
		var syrup = machine.processor_outputItems.itm;
		Assert.Equal("SunbellSyrup", syrup.name);
		PlayerHands.Press(panel, "panel/output");
		PlayerHands.Run(0.3f);
		Assert.Equal(1, inv.NumberOfThisItem(syrup));
		Assert.True(machine.OutputEmpty());
		PlayerHands.AssertNoErrors();
	}
}
