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

	// The panels of the platform layer, the credits and the information boxes open through UIManager,
	// show their views and close without an error.
	[Fact]
	public void PlatformAndInformationPanelsOpenAndClose()
	{
		MainMenuTests.BootToMenu();
		foreach (var type in new[] { typeof(UI_PlatformUserInfo), typeof(UI_PlatformUserSignOut), typeof(UI_PlatformEngagementScreen),
			typeof(UI_PlatformNoControllers), typeof(UI_PlatformSaveError), typeof(UI_Credits), typeof(UI_ExperimentalInfo), typeof(UI_Tooltip_New), typeof(UI_InformationText) })
		{
			var panel = (UI_Panel)typeof(UIManager).GetMethod("GetPanel").MakeGenericMethod(type).Invoke(UIManager.I(), new object[] { null, 0 });
			PlayerHands.Run(0.5f);
			Assert.True(panel.gameObject.activeInHierarchy && !panel.opening && panel.GetCanvasGroup() != null, type.Name + " did not open");
			panel.BeginClose();
			Assert.True(GameHost.RunUntil(() => panel == null, 120), type.Name + " did not close");
		}
		PlayerHands.AssertNoErrors();
	}
}
