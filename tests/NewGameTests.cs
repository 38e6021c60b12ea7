using UnityEngine;
using Xunit;

public class NewGameTests : GameTest
{
	// Main menu -> new game -> name, look, outfit -> begin: the game runs in its first scene.
	[Fact]
	public void NewGameReachesFirstGameScene()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");

		Assert.Equal(SceneTag.newBadgetown_whitebox, GameManager.I().currentScene);
		Assert.True(GameManager.I().InNormalState() && GameManager.I().gameRunning);
		Assert.Equal(MetaManager.MetaManagerState.game, MetaManager.I().state);
		Assert.NotNull(Player.instance);
		Assert.NotNull(PlayerCreator.worldInstance);
		Assert.StartsWith("game_", MetaManager.I().gameName);

		// What the player chose in the creator (second skin, hair and hair colour of the lists).
		var look = ItemLibrary.Get();
		Assert.Equal("Tess", InventoryManager.I().playerName);
		Assert.Equal(look.playerCreator_possibleSkinColours[1], InventoryManager.I().playerSkinIndex);
		Assert.Same(look.playerCreator_possibleHairs[1], InventoryManager.I().hair);
		Assert.Equal(look.playerCreator_possibleHairColours[1], InventoryManager.I().hairColor);
		// The outfit chooser's "next": the second preset's clothes are worn; its top is the body's, the legs hidden under it.
		var outfit = look.playerCreator_possibleOutfits[1].wornItems;
		Assert.Equal<CollectableItem>(outfit, InventoryManager.I().wornItems);
		Assert.Equal(((WearableItem)outfit[0]).wearableProperties.skin, PlayerCreator.worldInstance.upperSkin.sharedMesh.name);
		Assert.True(PlayerCreator.worldInstance.lowerSkin == null);

		// The scenario's first day.
		var scenario = DeveloperSettings.Get().quickStart;
		Assert.Equal(scenario.money, InventoryManager.I().money);
		Assert.Equal(scenario.startDay, GameManager.I().day);
		Assert.NotNull(UIManager.I().GetOpenPanel<UI_GameHUD>());

		PlayerHands.AssertNoErrors();
	}
}
