/*
 * Mirrors the first gift basket. Opening the town deposit while available shows the initiate panel
 * that begins the project, and other statuses show the ingredient panel. Activation and completion
 * each play their own cutscene, and the box spawns on each town load while active.
 */
using UnityEngine;

public class TP_EventHandler_GiftBasketB : TP_EventHandler
{
	public override void OpenedIngredientUI(DepositTest dp)
	{
		switch (Status())
		{
			case TownProjects.TownProjectStatus.available:
				UIManager.I().GetPanel<UI_TinstleTaskInitiate>().Init(state.id, dp.transform);
				UI_TinstleTaskInitiate.instance.action += state.Begin;
				break;

			default:
				base.OpenedIngredientUI(dp);
				break;
		}
	}
	public override void OnBecomeActive()
	{
		base.OnBecomeActive();
		NewCutsceneSystem.StaticGO(UnlockLibrary.Get().giftBasketB_cutscene1);
		state.MarkAsSeen(false);
	}
	void SpawnBox()
	{
		GameObject.Instantiate(UnlockLibrary.Get().giftBasketB).GetComponent<DepositTest>().Init(state);
	}
	public override void OnDone()
	{
		NewCutsceneSystem.StaticGO(UnlockLibrary.Get().giftBasketB_cutscene2);
	}
	public override void SceneLoaded(SceneTag scene)
	{
		if (scene == SceneTag.newBadgetown_whitebox)
		{
			if (state.IsActive())
				SpawnBox();
		}
	}
}
