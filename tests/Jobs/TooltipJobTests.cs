using UnityEngine;
using Xunit;

public class TooltipJobTests : GameTest
{
	// Interaction: facing a placed thing, the HUD's tooltip names what the interact key
	// does in words, not the method's name.
	[Fact]
	public void TooltipNamesTheInteractionInWords()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");

		var well = Object.FindObjectOfType<WishyWellInteractor>().transform;
		Player.instance.Teleport(well.position - Vector3.forward * 1.5f, Quaternion.LookRotation(Vector3.forward));
		var tip = UI_TooltipHUD.instance.tooltips[0];
		bool shown = GameHost.RunUntil(() => InputController.I().lookingAt != null && InputController.I().lookingAt.transform.IsChildOf(well) && tip.root.activeSelf, 60);
		Assert.True(shown, "no tooltip at the well; " + PlayerHands.Why());
		PlayerHands.Run(0.1f);
		Assert.Equal("Make a wish", tip.text.text);
		PlayerHands.AssertNoErrors();
	}
}
