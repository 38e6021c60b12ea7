using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// Job 1 (main menu) and job 4 (settings), each run from the boot on the shipped prefabs.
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
}
