using System.Linq;
using UnityEngine;
using Xunit;

public class StorageJobTests : GameTest
{
	static bool InScene(SceneTag s) => GameManager.I().currentScene == s && GameManager.I().InNormalState() && Player.instance != null;

	// From the first scene: the path west to the farm, then up to the house door and on through it
	// (the door takes the player once she is a step into it).
	internal static void WalkHome()
	{
		PlayerHands.WalkTo(new Vector3(-8f, 0f, -5f), 0f, () => InScene(SceneTag.playerFarm));
		PlayerHands.WalkTo(new Vector3(-5f, 0f, -0.5f), 0.3f);
		PlayerHands.WalkTo(new Vector3(-5f, 0f, 3f), 0f, () => InScene(SceneTag.playerHouse));
	}

	// Storage: in the house the chest the game placed on day one is used; its panel lists
	// the pockets and the chest; "deposit all" moves every stack the chest can hold, "take all"
	// brings them back.
	[Fact]
	public void ChestDepositAndTakeAll()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		WalkHome();

		var chest = TileStuff.TileManager.I().furniture.Single(f => f.item.name == "chest" && f.scene == SceneTag.playerHouse);
		Assert.NotNull(chest.interactor);
		// Round to the chest's front (south) and step up to it, facing it.
		var front = chest.position + new Vector3(0f, 0f, -1.5f);
		PlayerHands.WalkTo(front, 0f, () => Vector3.Distance(Player.instance.transform.position, front) < 0.2f);
		PlayerHands.WalkTo(chest.position, 0f, () => InputController.I().lookingAt == chest.interactor.GetComponent<Interactable>(), 120);
		PlayerHands.PressKey(KeyCode.Return);
		var panel = PlayerHands.WaitForPanel<UI_NewContainer>();
		PlayerHands.Run(0.3f);
		Assert.Same(chest.contents, panel.container);
		Assert.Equal(6, panel.containerlbh.uiList.items.Count(i => i.activeSelf));

		var inv = InventoryManager.PlayerInv();
		var before = inv.itms.Where(c => !c.IsEmpty()).Select(c => c.template.name + "x" + c.amt).ToList();
		PlayerHands.Press(panel, "panel/allToContainer");
		PlayerHands.Run(0.2f);
		var stored = chest.contents.itms.Where(c => !c.IsEmpty()).Select(c => c.template.name + "x" + c.amt).ToList();
		var left = inv.itms.Where(c => !c.IsEmpty()).Select(c => c.template.name + "x" + c.amt).ToList();
		Assert.Equal(System.Math.Min(6, before.Count), stored.Count);
		Assert.Equal(before.OrderBy(x => x), stored.Concat(left).OrderBy(x => x));
		Assert.Equal(stored[0].Split('x')[1], panel.containerlbh.uiList.items[0].transform.Find("btn/amt_bg/amt").GetComponent<TMPro.TMP_Text>().text);

		PlayerHands.Press(panel, "panel/allToPlayer");
		PlayerHands.Run(0.2f);
		Assert.False(chest.contents.HasStuffInside());
		Assert.Equal(before.OrderBy(x => x), inv.itms.Where(c => !c.IsEmpty()).Select(c => c.template.name + "x" + c.amt).OrderBy(x => x));
		PlayerHands.AssertNoErrors();
	}
}
