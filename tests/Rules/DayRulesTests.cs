using System;
using System.Linq;
using UnityEngine;
using Xunit;
using DayTag = GameManager.DayTag;

// Rules of the lighting and the new day, on the shipped day presets.
public class DayRulesTests : GameTest
{
	// Every weather finds its own outdoor preset, the preset covers every minute of the day, and the
	// lighting rig blends its settings by the time: night into day over the first half hour of the
	// morning, day into night over the last half hour before eight.
	[Fact]
	public void TheLightingRigLightsTheTimeOfDayFromTheWeathersPreset()
	{
		var lib = DataLibrary.Get();
		foreach (DayTag w in Enum.GetValues(typeof(DayTag)))
			Assert.Contains(lib.GetLightingPresetByTags(w, LightingSceneTag.defaultOutdoors).tags, t => t.weather == w && t.sceneTag == LightingSceneTag.defaultOutdoors);
		var day = lib.GetLightingPresetByTags(DayTag.sunny, LightingSceneTag.defaultOutdoors);
		Assert.DoesNotContain(-1, Enumerable.Range(0, 1440).Select(day.GetCurrent));

		var go = new GameObject("lights");
		var ls = go.AddComponent<LightingSystem>();
		ls.manualControl = true;
		ls.primaryLight = go.AddComponent<Light>();
		ls.cam = new GameObject("cam").AddComponent<Camera>();
		ls.cam.gameObject.AddComponent<UnityStandardAssets.ImageEffects.ColorCorrectionRamp>();
		ls.templateRamp = new Texture2D(256, 1);
		RenderSettings.skybox = ls.skybox = new Material();
		float At(int time) { ls.newTime = time; ls.ForceLightSettings(day); return ls.primaryLight.intensity; }
		Assert.Equal(1f, At(720), 3);
		Assert.Equal(0.3f, At(23 * 60), 3);
		Assert.Equal(0.3f, At(2 * 60), 3);
		Assert.Equal(0.825f, At(6 * 60 + 15), 3);
		Assert.Equal(0.755f, At(19 * 60 + 50), 3);
	}

	// At midnight the new day moves the forecast to today, the lighting rig takes the presets of
	// yesterday, today and tomorrow, and the shops restock.
	[Fact]
	public void ANewDayMovesTheWeatherRelightsAndRestocks()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		var gm = GameManager.I();
		int day = gm.day;
		var (today, tomorrow) = (gm.todayTag, gm.tomorrowTag);
		ShopInventory.ShopItem Cupcakes() => ShopManager.I().cafeShop.availableItems.First(i => i.item.name == "Cupcake");
		int stock = Cupcakes().quantity;
		Cupcakes().quantity = 0;

		gm.ticksAsFloat = gm.timeOfDayInTicks = 1439;
		Assert.True(GameHost.RunUntil(() => gm.day == day + 1, 600), "no new day; " + PlayerHands.Why());
		Assert.Equal((today, tomorrow), (gm.yesterdayTag, gm.todayTag));
		Assert.Equal(new[] { gm.yesterdayTag, gm.todayTag, gm.tomorrowTag }.Select(w => DataLibrary.Get().GetLightingPresetByTags(w, LightingSystem.instance.tag)), LightingSystem.instance.days);
		Assert.Equal(stock, Cupcakes().quantity);
		PlayerHands.AssertNoErrors();
	}

	// The day's and travel's panels open through UIManager with their views, and close again; the
	// sleepy darkener darkens as energy runs below a tenth and goes when it is back.
	[Fact]
	public void TheDayAndTravelPanelsOpenAndClose()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		void OpenAndClose<T>(string view) where T : UI_Panel
		{
			var panel = UIManager.I().GetPanel<T>();
			PlayerHands.Run(0.5f);
			Assert.True(panel.transform.Find(view) != null, typeof(T).Name + " has no " + view);
			panel.BeginClose();
			Assert.True(GameHost.RunUntil(() => panel == null, 300), typeof(T).Name + " did not close");
		}
		OpenAndClose<UI_InfoDialog>("panel/box/text");
		OpenAndClose<UI_TownMap>("panel/map/npcs");
		OpenAndClose<UI_QuickRegionChange>("panel/list");
		OpenAndClose<UI_OverworldIndicators>("landing/text");
		OpenAndClose<UI_BoatCutscene>("panel/groupA/line0");

		InventoryManager.I().currentPlayerEnergy = NumberLibrary.PlayerEnergySize(true) * 0.05f;
		PlayerHands.Run(1f);
		Assert.Equal(0.5f, UI_SleepyDarkener.instance.transform.Find("panel").GetComponent<CanvasGroup>().alpha, 2);
		InventoryManager.I().currentPlayerEnergy = NumberLibrary.PlayerEnergySize(true);
		Assert.True(GameHost.RunUntil(() => UI_SleepyDarkener.instance == null, 300), "the darkener stayed");
		PlayerHands.AssertNoErrors();
	}
}
