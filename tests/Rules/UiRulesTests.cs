using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Rules the UI rests on, read from the game's own code: every panel it asks UIManager for has its
// prefab, and every interaction it offers has words for the tooltip.
public class UiRulesTests : GameTest
{
	static IEnumerable<Match> InSource(string pattern)
	{
		var dir = new DirectoryInfo(AppContext.BaseDirectory);
		while (!File.Exists(Path.Combine(dir.FullName, "src", "Game.csproj"))) dir = dir.Parent;
		return Directory.GetFiles(Path.Combine(dir.FullName, "src"), "*.cs", SearchOption.AllDirectories)
			.SelectMany(f => Regex.Matches(File.ReadAllText(f), pattern));
	}

	// GetPanel<T>(..., index) needs panelRefs -> collection -> a prefab at that index holding T.
	[Fact]
	public void EveryPanelTheCodeAsksForResolvesToItsPrefab()
	{
		var missing = new SortedSet<string>();
		foreach (Match m in InSource(@"(?:GetPanel|GetPanelMultiInstance)<(UI_\w+)>\((?:[^)]*?(?:index:\s*|null,\s*)(\d+)\))?"))
		{
			int index = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0;
			GameObject prefab = null;
			try { prefab = UILibrary.Get().GetPanelPrefabByType(m.Groups[1].Value, index); } catch (IndexOutOfRangeException) { }
			if (prefab == null || prefab.GetComponent(typeof(UIManager).Assembly.GetType(m.Groups[1].Value)) == null)
				missing.Add(m.Groups[1].Value + "[" + index + "]");
		}
		Assert.True(missing.Count == 0, "no prefab for " + string.Join(", ", missing));
	}

	// MethodStringToPrettyString falls back to the method's own name.
	[Fact]
	public void EveryInteractionHasTooltipWords()
	{
		var words = DataLibrary.Get().jobLibrary.methodPrettyStrings.Select(p => p.methodName).ToHashSet();
		var missing = InSource(@"completeAction \+= (?:new [\w.]+\()?(?:[\w().]+\.)?(\w+)\)?;")
			.Select(m => m.Groups[1].Value).Where(n => !words.Contains(n)).Distinct();
		Assert.Empty(missing);
	}

	// In a new game every panel the code asks for opens through UIManager as the game opens it, shows
	// (active, done opening) and closes without an error. Skipped: those drawn from what the game passes
	// to their Init or sets up around them (opened by their jobs' tests).
	static readonly string[] openedByTheirCallers = {
		// a battle's
		"UI_BattleOobletButtons", "UI_BattleOobletSelector", "UI_BattlePlanner",
		// the words, creature or machine their Init is given
		"UI_DialogueBubble_NPC", "UI_DialogueBubble_Player", "UI_TutorializedText", "UI_GenericOobletList", "UI_GrumboireNewOoblets",
		"UI_Wildlands", "UI_MovesViewer", "UI_OobletGet", "UI_OobletChallengePopup2", "UI_OobletChallengePopup3", "UI_Processor",
		"UI_NewReconstitooter", "UI_ReconstitooterHUD",
		// their place's scene objects (the creator's ring and outfit, the clubhouse's box, the coop), the alert queue
		"UI_ClubhouseChooser", "UI_OutfitChooser", "UI_ClubhouseQuest", "UI_OobCoopUI", "UI_QueuedAlert" };

	[Fact]
	public void EveryPanelTheCodeAsksForOpensShowsAndCloses()
	{
		MainMenuTests.BootToMenu();
		PlayerHands.StartNewGame("Tess");
		foreach (var name in InSource(@"GetPanel(?:MultiInstance)?<(UI_\w+)>").Select(m => m.Groups[1].Value).Distinct().Except(openedByTheirCallers))
		{
			var type = typeof(UIManager).Assembly.GetType(name);
			var panel = (UI_Panel)typeof(UIManager).GetMethod("GetPanel").MakeGenericMethod(type).Invoke(UIManager.I(), new object[] { null, 0 });
			Assert.True(GameHost.RunUntil(() => !panel.opening, 300) && panel.gameObject.activeInHierarchy, name + " did not open");
			PlayerHands.Run(0.2f);
			panel.BeginClose();
			Assert.True(GameHost.RunUntil(() => panel == null, 120), name + " did not close");
			Assert.True(Engine.ExceptionCount + Engine.ErrorCount == 0, name + ": " + PlayerHands.Why());
		}
		PlayerHands.AssertNoErrors();
	}

	// A list's fallback selection takes the item asked for if it shows, else the closest shown one
	// before it, else the first after it; past the end, the last shown one.
	[Fact]
	public void ListSelectionFallsBackToTheClosestShownItem()
	{
		MainMenuTests.BootToMenu();
		var items = Enumerable.Range(0, 4).Select(i => new GameObject("item" + i, typeof(UnityEngine.UI.Button))).ToArray();
		var lbh = new GameObject("list", typeof(UI_List), typeof(ListBehaviourHandler)).GetComponent<ListBehaviourHandler>();
		lbh.uiList = lbh.GetComponent<UI_List>();
		lbh.uiList.items = items;
		items[0].SetActive(false);
		items[2].SetActive(false);
		GameObject Pick(int index)
		{
			lbh.TryToSelectIndex_FallBacktoClosest(index);
			return InputController.I().GetEventSystem().currentSelectedGameObject;
		}
		Assert.Equal(new[] { items[1], items[1], items[1], items[3] }, new[] { Pick(1), Pick(2), Pick(0), Pick(9) });
	}

	// The lore panel's mesh substitutes are read as pairs, an original then its substitute: an
	// original gives its substitute, and any other mesh, a substitute included, gives itself.
	[Fact]
	public void LoreMeshSubstitutesAreReadInPairs()
	{
		var meshes = Enumerable.Range(0, 4).Select(i => new Mesh()).ToArray();
		var library = ScriptableObject.CreateInstance<DiscoveryLibrary>();
		library.subsForModals = meshes;
		Assert.Equal(new[] { meshes[1], meshes[1], meshes[3], meshes[3] }, meshes.Select(library.GetSub));
	}
}
