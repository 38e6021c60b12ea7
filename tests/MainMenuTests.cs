using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The main menu and its settings, each run from the boot on the shipped prefabs.
public class MainMenuTests : GameTest
{
	// Boots in the current data folder and runs frames until the main menu is open.
	internal static UI_NewMainMenu BootToMenu()
	{
		GameHost.Boot();
		return PlayerHands.WaitForPanel<UI_NewMainMenu>();
	}

	[Fact]
	public void EulaAgreementIsWrittenAndReadBackOnTheNextBoot()
	{
		BootToMenu();
		var eula = UIManager.I().GetOpenPanel<UI_Eula>();
		Assert.NotNull(eula);

		PlayerHands.Press(eula, "panel/agree");
		Assert.True(GameHost.RunUntil(() => Directory.GetFiles(data, "*_toc.sav").Length == 1 && UIManager.I().GetOpenPanel<UI_Eula>() == null, 120));
		Assert.Contains("\"eulaAgreed\": true", File.ReadAllText(Directory.GetFiles(data, "*_toc.sav")[0]));

		BootToMenu();
		Assert.True(OobletsTOCHolder.instance.loaded && OobSave.OobletsTOC.Get().eulaAgreed);
		Assert.Null(UIManager.I().GetOpenPanel<UI_Eula>());
		PlayerHands.AssertNoErrors();
	}

	// On a pad: the EULA opens with "agree" selected, and the pad's confirm presses it (Unity's event
	// system submits the selected button): the EULA closes, agreed.
	[Fact]
	public void PadConfirmPressesTheSelectedButton()
	{
		BootToMenu();
		var eula = UIManager.I().GetOpenPanel<UI_Eula>();
		Assert.Equal(eula.transform.Find("panel/agree").gameObject, EventSystem.current.currentSelectedGameObject);
		PlayerHands.Pad().TapButton("confirm", new Rewired.Joystick(0, "pad"));
		Assert.True(GameHost.RunUntil(() => UIManager.I().GetOpenPanel<UI_Eula>() == null, 120), "the EULA stayed open");
		Assert.True(OobSave.OobletsTOC.Get().eulaAgreed);
		PlayerHands.AssertNoErrors();
	}

	// On a pad alone: the pad's confirm agrees to the EULA; a confirm with nothing selected does nothing; the stick held
	// makes the game offer gamepad mode, which the confirm takes, and the menu selects its new game. The name is
	// typed on the on-screen keys (the selection moved to each key, as the stick's navigation would; one letter is
	// too short and the keyboard stays), the look, outfit and preview confirmed; the boat brings the player to Badgetown, where play begins.
	[Fact]
	public void PadAloneAgreesAndStartsANewGame()
	{
		BootToMenu();
		var pad = new Rewired.Joystick(0, "pad");
		void Confirm() { PlayerHands.Pad().TapButton("confirm", pad); PlayerHands.Run(0.5f); }
		Confirm();
		Assert.Null(UIManager.I().GetOpenPanel<UI_Eula>());
		Confirm();
		PlayerHands.Pad().SetAxis("movement_vert", 1f, pad);
		PlayerHands.WaitForPanel<UI_ConfirmationDialog>(300);
		PlayerHands.Pad().SetAxis("movement_vert", 0f, pad);
		Confirm();
		Assert.Equal(DeveloperSettings.ControlScheme.controller, MetaManager.I().ControlScheme());
		Assert.Equal(UI_NewMainMenu.instance.transform.Find("panel/newGame").gameObject, EventSystem.current.currentSelectedGameObject);
		Confirm();

		var keyboard = PlayerHands.WaitForPanel<UI_NewOnScreenKeyboard>();
		foreach (string key in new[] { "row2/j", "done", "row1/o", "done" })
		{
			EventSystem.current.SetSelectedGameObject(keyboard.transform.Find("panel/" + key).gameObject);
			Confirm();
		}
		PlayerHands.WaitForPanel<UI_PlayerCreator>();
		PlayerHands.Run(0.5f);
		for (int step = 0; step < 3; step++) Confirm();
		PlayerHands.WaitForPanel<UI_OutfitChooser>();
		PlayerHands.Run(0.6f);
		Confirm();
		PlayerHands.WaitForPanel<UI_PreviewCharacter>();
		Confirm();
		PlayerHands.WaitForPanel<UI_BoatCutscene>(2400);
		Assert.True(GameHost.RunUntil(() => NewCutsceneSystem.instance != null, 60 * 90), "the boat did not land; " + PlayerHands.Why());
		IntroJobTests.Thought("Land at last! This must be Badgetown.");
		Assert.Equal("Jo", InventoryManager.I().playerName);
		PlayerHands.AssertNoErrors();
	}

	[Fact]
	public void QuitButtonEndsTheRun()
	{
		var menu = BootToMenu();
		Assert.True(menu.quitBtn.activeInHierarchy && !Engine.QuitRequested);
		PlayerHands.Press(menu, "panel/quit");
		Assert.True(Engine.QuitRequested);
		PlayerHands.AssertNoErrors();
	}

	[Fact]
	public void SettingsChangedFromTheMenuAreStoredAndSurviveAReboot()
	{
		PlayerHands.Press(BootToMenu(), "panel/settings");
		var settings = UIManager.I().GetOpenPanel<UI_Settings>();
		Assert.Equal("100%", settings.musicVolText.text);
		PlayerHands.Press(settings, "panel/music/down");
		PlayerHands.Press(settings, "panel/music/down");
		PlayerHands.Press(settings, "panel/farmMode/toggle");
		PlayerHands.Press(settings, "panel/resolution/up");
		Assert.Equal("92%", settings.musicVolText.text);
		Assert.Equal("1024 x 576", settings.resolutionText.text);
		Assert.Equal("off", settings.farmModeText.text);
		PlayerHands.Press(settings, "panel/apply");
		Assert.True(GameHost.RunUntil(() => UIManager.I().GetOpenPanel<UI_Settings>() == null, 120));

		var stored = JsonUtility.FromJson<MetaManager.UserPreferences>(PlayerPrefs.GetString(MetaManager.playerPrefsName));
		Assert.Equal((-4f, false), (stored.musicVolume, stored.farmToggle));

		BootToMenu();
		Assert.Equal((-4f, false), (MetaManager.I().UserPrefs().musicVolume, MetaManager.I().UserPrefs().farmToggle));
		// The volume reaches the mixer that the menu's music plays through (its sources' group's mixer).
		var musicSource = UnityEngine.Object.FindObjectsOfType<AudioSource>().First(s => s.outputAudioMixerGroup != null);
		musicSource.outputAudioMixerGroup.audioMixer.GetFloat(UI_Settings.musicChannel, out float music);
		Assert.Equal(-4f, music);
		// The window kept its size across the restart, so the game's fit check keeps the chosen resolution.
		Assert.Equal(((int)MetaManager.UserPreferences.Resolution._1024x576, 1024, 576), (MetaManager.I().UserPrefs().resolution, Screen.width, Screen.height));
		PlayerHands.AssertNoErrors();
	}

	// In a game: the settings' effects volume, turned down from the pause menu, is the level of
	// the mixer group that effects and ambience play through: the town's birds, and the plop of an
	// item picked up on the farm; the music's level stays.
	[Fact]
	public void EffectsVolumeSetsTheGroupEffectsPlayThrough()
	{
		GameHost.Boot();
		PlayerHands.StartNewGame("Tess");
		PlayerHands.PressKey(KeyCode.Escape);
		PlayerHands.Press(PlayerHands.WaitForPanel<UI_PauseMenu>(), "panel/mainMenuGrp/settings");
		var settings = PlayerHands.WaitForPanel<UI_Settings>();
		PlayerHands.Press(settings, "panel/sfx/down");
		PlayerHands.Press(settings, "panel/sfx/down");
		Assert.Equal("92%", settings.sfxVolText.text);
		PlayerHands.Press(settings, "panel/apply");
		Assert.True(GameHost.RunUntil(() => UIManager.I().GetOpenPanel<UI_Settings>() == null, 300), "the settings stayed open");
		PlayerHands.Tap("cancel");
		Assert.True(GameHost.RunUntil(() => GameManager.I().InNormalState() && UIManager.I().GetOpenPanel<UI_PauseMenu>() == null, 300), "the pause menu stayed open");

		var birds = AmbienceManager.I().currentAmbienceTrack;
		Assert.Equal("birds", birds.clip.name);
		AssertEffectsLevel(birds, -4f);
		var music = UnityEngine.Object.FindObjectsOfType<AudioSource>().First(s => s.isPlaying && s.outputAudioMixerGroup != null && s.outputAudioMixerGroup.name == "MusicGroup");
		music.outputAudioMixerGroup.audioMixer.GetFloat(UI_Settings.musicChannel, out float musicLevel);
		Assert.Equal(0f, musicLevel);

		FarmingJobTests.WalkToFarm();
		StaticPickup pickup = RegionLog.Get(SceneTag.playerFarm).staticPickups[0].loadedInWorld;
		PlayerHands.WalkTo(pickup.transform.position, 1.2f, maxFrames: 600);
		FarmingJobTests.Interact();
		var plop = UnityEngine.Object.FindObjectsOfType<AudioSource>().FirstOrDefault(s => s.clip != null && s.clip.name == "Plop");
		Assert.True(plop != null, "no plop was played");
		AssertEffectsLevel(plop, -4f);
		PlayerHands.AssertNoErrors();
	}

	// The source plays through the effects group, whose mixer holds the effects volume.
	static void AssertEffectsLevel(AudioSource source, float level)
	{
		Assert.Equal("SFXGroup", source.outputAudioMixerGroup?.name);
		source.outputAudioMixerGroup.audioMixer.GetFloat(UI_Settings.sfxChannel, out float sfx);
		Assert.Equal(level, sfx);
	}
}
