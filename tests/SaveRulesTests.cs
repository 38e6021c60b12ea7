/*
 * Checks save-system and main-menu rules by calling OobSave, MetaManager and menu code directly,
 * reaching private members through reflection. Tests set static or singleton state (the version
 * being loaded, the TOC's game list, GameManager state and scene, the time of the last save
 * attempt) and then read the rule's answer; some step frames through GameHost so time-based guards
 * can expire. The repair test writes small save files to disk, routes them through
 * MetaManager.GetExistingSaves into a TocRepairHandler, and inspects the injected repairer once
 * its collection flag is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using OobSave;
using UnityEngine;
using Xunit;

// Rules of the save system and the main menu, as the code's own comments state them.
public class SaveRulesTests : GameTest
{
	/// <summary>
	/// Writing Time.unscaledTime into this private static field stands for a save attempt made just
	/// now.
	/// </summary>
	static readonly FieldInfo LastSaveAttempt = typeof(NewSaveManager).GetField("lastTimeSaveAttempted", BindingFlags.Static | BindingFlags.NonPublic);

	/// <summary>
	/// A slot with only a name is enough for counting against the cap.
	/// </summary>
	static OobletsTOC.SaveGame Slot(string name) => new OobletsTOC.SaveGame { gameName = name };

	[Fact]
	public void TocFindsSlotsCaseInsensitivelyAndListsTheirFolders()
	{
		var toc = new OobletsTOC();
		Assert.Empty(toc.GetAllDirectories());
		// The lookup with false only searches and returns null when nothing matches.
		Assert.Null(toc.GetSave("Farm", false));

		// Without the flag, a missing name creates a slot with day 0 and date 0.
		var farm = toc.GetSave("Farm");
		Assert.Equal(("Farm", 0, 0L), (farm.gameName, farm.gameDay, farm.saveFileDate));
		// Names compare ignoring case, so the creating lookup with "farm" returns the same slot
		// instead of adding one.
		Assert.Same(farm, toc.GetSave("fARM", false));
		Assert.Same(farm, toc.GetSave("farm"));
		toc.GetSave("B");
		// Folders are "SaveData/" plus the name, listed in the order the slots were added.
		Assert.Equal(new[] { "SaveData/Farm", "SaveData/B" }, toc.GetAllDirectories());
	}

	[Fact]
	public void GameCapCountsSlotsAgainstThePlatformSlotCount()
	{
		MainMenuTests.BootToMenu();
		var toc = OobletsTOC.Get();
		int cap = ServiceManager.Service.GetNumberOfSaveSlots();
		// A null game list counts as below the cap.
		toc.saveGames = null;
		Assert.False(OobletsTOC.ReachedGameCap());
		toc.saveGames = new List<OobletsTOC.SaveGame>();
		for (int i = 0; i < cap - 1; i++) toc.saveGames.Add(Slot("g" + i));
		Assert.False(OobletsTOC.ReachedGameCap());
		// Reaching the platform count exactly is enough to hit the cap.
		toc.saveGames.Add(Slot("last"));
		Assert.True(OobletsTOC.ReachedGameCap());
		PlayerHands.AssertNoErrors();
	}

	[Fact]
	public void SaveListsPadSlotZeroAndLoadedIdsFollowTheVersionRules()
	{
		var sm = NewSaveManager.I();
		var list = new List<SystemToggle_Save>();
		// Index 0 is padded with null, so the first real entry is stored as 1; a stored 0 can then
		// mean unset.
		Assert.Equal(1, sm.SaveThis(list, new SystemToggle_Save { sleep = true }));
		Assert.Equal(2, sm.SaveThis(list, new SystemToggle_Save { till = true }));
		Assert.Null(list[0]);

		// 6000 is the sortable form of version 0.6.0.
		NewSaveManager.versionBeingLoaded_asSortableInt = 6000;
		Assert.True(sm.GetLoadedObject<SystemToggle, SystemToggle_Save>(2, list).till);
		// A negative index gives null.
		Assert.Null(sm.GetLoadedObject<SystemToggle, SystemToggle_Save>(-1, list));
		// After 3025 a stored 0 is an unset field, even where the list's first entry is real.
		Assert.Null(sm.GetLoadedObject<SystemToggle, SystemToggle_Save>(0, new List<SystemToggle_Save> { new SystemToggle_Save() }));

		// Up to 3025 a stored 0 still names the list's first entry.
		NewSaveManager.versionBeingLoaded_asSortableInt = 3025;
		Assert.True(sm.GetLoadedObject<SystemToggle, SystemToggle_Save>(0, new List<SystemToggle_Save> { new SystemToggle_Save { sleep = true } }).sleep);
	}

	[Fact]
	public void VersionTextParsesToASortableInt()
	{
		// The private converter reads versionBeingLoaded_platformAgnostic and writes the sortable
		// static, so Parse returns whatever that static holds afterwards.
		var convert = typeof(NewSaveManager).GetMethod("ConvertVersionStringToSortableInt", BindingFlags.Instance | BindingFlags.NonPublic);
		int Parse(string version)
		{
			NewSaveManager.versionBeingLoaded_platformAgnostic = version;
			convert.Invoke(NewSaveManager.I(), null);
			return NewSaveManager.versionBeingLoaded_asSortableInt;
		}

		// The results fit major*10000 + minor*1000 + patch: 0.3.40 gives 3000 + 40, and 1.2.3
		// gives 10000 + 2000 + 3.
		Assert.Equal(3040, Parse("0.3.40"));
		Assert.Equal(6000, Parse("0.6.0"));
		Assert.Equal(12003, Parse("1.2.3"));

		// Two parts: nothing changes and the version stays unknown.
		NewSaveManager.versionKnown = false;
		// 12003 is the value left by the previous parse.
		Assert.Equal(12003, Parse("0.3"));
		Assert.False(NewSaveManager.versionKnown);
		// Three parts that do not all parse: the old value stays, yet the version counts as known.
		Assert.Equal(12003, Parse("0.x.1"));
		Assert.True(NewSaveManager.versionKnown);
	}

	[Fact]
	public void LatestSaveIsTheLargestNumberedFileWhateverTheSeparator()
	{
		// The private callback receives a file listing and the folder, and reports its choice
		// through the Action, which the test captures.
		var latest = typeof(MetaManager).GetMethod("GetLatestSaveOnGetFilesComplete", BindingFlags.Instance | BindingFlags.NonPublic);
		string Latest(params string[] files)
		{
			string found = null;
			latest.Invoke(MetaManager.I(), new object[] { files, "SaveData/g", (Action<string>)(s => found = s) });
			return found;
		}

		Assert.Equal("SaveData/g/4.sav", Latest("SaveData/g/0.sav", "SaveData/g/4.sav"));
		// Backslashes and a slash-like character both split the path; the answer uses forward
		// slashes, and 10 beats 4 by number rather than as text.
		Assert.Equal("SaveData/g/10.sav", Latest("SaveData\\g\\10.sav", "SaveData∕g∕4.sav", "SaveData/g/2.sav"));
		// Files without the .sav extension are ignored.
		Assert.Equal("SaveData/g/0.sav", Latest("SaveData/g/0.sav", "SaveData/g/notes.txt"));
		// A .sav whose name is not a number counts as no save, giving the empty string, as does an
		// empty listing.
		Assert.Equal(string.Empty, Latest("SaveData/g/backup.sav"));
		Assert.Equal(string.Empty, Latest());
	}

	[Fact]
	public void SavingIsRefusedUntilEveryGuardPasses()
	{
		MainMenuTests.BootToMenu();
		var gm = GameManager.instance;
		// At the main menu, saving is refused.
		Assert.False(NewSaveManager.SafeToSave());

		gm.currentScene = SceneTag.newBadgetown_whitebox;
		gm.TransitionState(GameManager.GameState.dialogue);
		Assert.False(NewSaveManager.SafeToSave());
		gm.TransitionState(GameManager.GameState.normal);
		Assert.True(NewSaveManager.SafeToSave());
		// Autosave also waits for the state to hold still for 4 s.
		Assert.False(NewSaveManager.SafeToSave_ViaAutoSave());
		// 235 frames fall just short of 4 s and six more pass it, consistent with 60 frames per
		// second.
		GameHost.RunFrames(235);
		Assert.False(NewSaveManager.SafeToSave_ViaAutoSave());
		GameHost.RunFrames(6);
		Assert.True(NewSaveManager.SafeToSave_ViaAutoSave());

		gm.temporarySaveDisable = true;
		Assert.False(NewSaveManager.SafeToSave());
		gm.temporarySaveDisable = false;

		// A non-game scene refuses saving on its own.
		gm.currentScene = SceneTag.reuseableNonGameScenes;
		Assert.False(NewSaveManager.SafeToSave());
		gm.currentScene = SceneTag.newBadgetown_whitebox;

		// The TOC not being loaded also refuses saving.
		OobletsTOCHolder.instance.loaded = false;
		Assert.False(NewSaveManager.SafeToSave());
		OobletsTOCHolder.instance.loaded = true;
		Assert.True(NewSaveManager.SafeToSave());

		// A save attempt blocks another for 0.25 s of unscaled time.
		LastSaveAttempt.SetValue(null, Time.unscaledTime);
		Assert.False(NewSaveManager.SafeToSave());
		// At 60 frames per second, 14 frames are under 0.25 s and 16 are past it.
		GameHost.RunFrames(14);
		Assert.False(NewSaveManager.SafeToSave());
		GameHost.RunFrames(2);
		Assert.True(NewSaveManager.SafeToSave());
		PlayerHands.AssertNoErrors();
	}

	[Fact]
	public void MenuTimeSpanFloorsToTheLargestWholeUnit()
	{
		// 59 s floors to zero minutes; only a count of 1 drops the plural s.
		Assert.Equal("0 minutes ago", UI_NewMainMenu.GetTimeSpan(TimeSpan.FromSeconds(59)));
		Assert.Equal("1 minute ago", UI_NewMainMenu.GetTimeSpan(TimeSpan.FromMinutes(1)));
		Assert.Equal("59 minutes ago", UI_NewMainMenu.GetTimeSpan(TimeSpan.FromMinutes(59.9)));
		// 90 minutes floors to 1 hour, and 30 hours below floors to 1 day.
		Assert.Equal("1 hour ago", UI_NewMainMenu.GetTimeSpan(TimeSpan.FromMinutes(90)));
		Assert.Equal("23 hours ago", UI_NewMainMenu.GetTimeSpan(TimeSpan.FromHours(23.9)));
		Assert.Equal("1 day ago", UI_NewMainMenu.GetTimeSpan(TimeSpan.FromHours(30)));
		Assert.Equal("2 days ago", UI_NewMainMenu.GetTimeSpan(TimeSpan.FromDays(2.5)));
	}

	[Fact]
	public void VersionStringSpellsTheBuildAndDebugFollowsTheBranch()
	{
		var dev = ScriptableObject.CreateInstance<DeveloperSettings>();
		dev.version = new[] { 1, 2, 3 };
		dev.buildBranch = DeveloperSettings.BuildBranch.stable;
		dev.buildType = DeveloperSettings.BuildType.none;
		dev.authType = DeveloperSettings.AuthType.patreon;
		Assert.Equal("v1.2.3_b_cc", dev.VersionString());
		// With both flags set, "Early Access" is prefixed and the patch is shown one higher
		// (1.2.4), while the stored array stays unchanged.
		Assert.Equal("Early Access v1.2.4_b_cc", dev.VersionString(true, true));
		Assert.Equal(new[] { 1, 2, 3 }, dev.version);

		var debugBuild = typeof(DeveloperSettings).GetMethod("DebugBuild", BindingFlags.Static | BindingFlags.NonPublic);
		// DebugBuild reads the settings from DataLibrary, so the test installs its instance there.
		DataLibrary.Get().devSettings = dev;
		Assert.False((bool)debugBuild.Invoke(null, null));
		dev.buildBranch = DeveloperSettings.BuildBranch.developerDebug;
		Assert.True((bool)debugBuild.Invoke(null, null));
		// The developerDebug branch also changes the letter after the version from b to g.
		Assert.Equal("v1.2.3_g_cc", dev.VersionString());
	}

	// The repair counts its collection done only once the last file of the last game folder has
	// been read, so every save of every game is in hand before the index is rebuilt from the newest.
	[Fact]
	public void RepairIsDoneOnlyOnceEverySaveIsCollected()
	{
		MainMenuTests.BootToMenu();
		void Write(string game, int index, int day)
		{
			string dir = Path.Combine(data, "SaveData", game);
			Directory.CreateDirectory(dir);
			// Each list holds an empty entry 0 with its data at index 1, matching the padding
			// SaveThis produces.
			File.WriteAllText(Path.Combine(dir, index + ".sav"), "{\"listOfMetaManager\":[{},{\"saveIndex\":" + index + "}],\"listOfGameManager\":[{},{\"day\":" + day + "}],\"listOfInventoryManager\":[{},{\"playerName\":\"Tess\"}]}");
		}
		// Game a gets two saves (days 1 and 2) and game b gets one, so grouping and the choice of
		// newest can both be checked.
		Write("a", 0, 1); Write("a", 1, 2); Write("b", 2, 5);

		var repair = new GameObject().AddComponent<TocRepairHandler>();
		var flags = BindingFlags.Instance | BindingFlags.NonPublic;
		var repairer = new TocRepairHandler.TocRepairer();
		// The repairer is injected into the private field so its collected saveFiles can be
		// inspected afterwards.
		typeof(TocRepairHandler).GetField("tocRepairer", flags).SetValue(repair, repairer);
		var done = typeof(TocRepairHandler).GetField("repairToc_collectionDone", flags);
		MetaManager.GetExistingSaves(repair.RepairToc_ProcessDirectories);

		Assert.True(GameHost.RunUntil(() => (bool)done.GetValue(repair), 10), "the repair never counted its collection done");
		// Saves are grouped per game folder, in folder order a then b.
		Assert.Equal(new[] { ("a", 2), ("b", 1) }, repairer.saveFiles.Select(f => (f.gameName, f.datas.Count)));
		var a = repairer.saveFiles[0];
		a.GetNewest();
		// GetNewest picks save index 1, so the entry carries that save's day 2.
		Assert.Equal((1, 2), (a.GenerateTocEntry().latestSave, a.GenerateTocEntry().gameDay));
		PlayerHands.AssertNoErrors();
	}
}
