using UnityEngine;

/// <summary>
/// This is just an empty class that the others inherit from 
/// </summary>
public class TP_EventHandler
{
	/// <summary>
	/// Base handler: every hook is a no-op or a default. Subclasses override only the events their
	/// project reacts to.
	/// </summary>
	public const bool usingDepositSystem = true;

	public TownProjectState state;

	// ------------------------- { Initializer

	public TP_EventHandler Init(TownProjectState s)
	{
		// Init returns the handler so creation and binding can be chained in one expression.
		state = s;
		return this;
	}

	// ------------------------- { Request

	public TownProjects.TownProjectStatus Status()
	{
		return state.Status;
	}

	/// <summary>
	/// By default a deposit opens the ingredient panel for that deposit; a world unlock's panel
	/// passes no deposit, so there is none to open.
	/// </summary>
	public virtual void OpenedIngredientUI(DepositTest dp)
	{
		if (dp == null) return;
		UIManager.I().GetPanel<UI_DepositTest>().Init(dp);
	}

	public virtual void SceneLoaded(SceneTag scene)
	{

	}
	public static void BeDoneIfSubquestsComplete(TP_EventHandler ev)
	{
		// Shared completion check: skips when there is no quest or the project is already done, so
		// BeDone runs at most once.
		if (ev.state.GetAssociatedQuest() == null || ev.state.IsDone()) return; // Be alerted in other places
		if (ev.state.GetAssociatedQuest().AllSubQuestsDone())
		{
			ev.state.BeDone(); // MUST BE CALLED WITH A SCENE CHANGE. SO NO CUTSCENE CAN BE DONE.
		}
	}

	public virtual bool OverrideTalkAction(NPCName whom)
	{
		return false;
	}

	public virtual bool IsLocked()
	{
		return TownProjects.TownProject.Get(state.id).IsLocked();
	}
	public virtual bool CanInteractWithWorldUnlock()
	{
		return state.IsActive();
	}
	public virtual bool SceneTransitionWillCauseCutscene(SceneTag s)
	{
		return false;
	}
	public virtual void OnTimerDone()
	{

	}

	public virtual GameObject CustomIndicator()
	{
		// Locked takes priority over every status when choosing the indicator.
		if (IsLocked())
			return QuestLibrary.Get().townProjectIndicator2_locked;

		if (state.Status == TownProjects.TownProjectStatus.active || state.Status == TownProjects.TownProjectStatus.activeSeen)
		{
			// LEFT IN FOR BACKWARD COMPATIBILITY
			return QuestLibrary.Get().townProjectIndicator3;
		}
		return QuestLibrary.Get().townProjectIndicator2;
	}

	public virtual void SceneBeganLoad(SceneTag scene)
	{
	}

	/// <summary>
	/// We clear the fade-out load screen so that cutscenes happen immediately.
	/// </summary>
	public void OverrideSceneTransitionForCutscene()
	{
		// A two-unit fade time with a plain walk and an alpha fade shortens the transition for a
		// cutscene scene.
		GameManager.I().sceneTransition.enterNormalMode = false;
		GameManager.I().sceneTransition._fifoTime = 2;
		GameManager.I().sceneTransition._modeOfTravel = SceneTransition.TravelMode.simplestWalk;
		GameManager.I().sceneTransition.fadeMode = FadeInFadeOut.fademode.alpha;

	}
	public virtual bool DoorAction(SceneTag leadsToScene)
	{
		return false;
	}
	public virtual void OnBecomeActive()
	{
		// Activation always starts the project's quest; overrides call the base first so the quest
		// exists before any cutscene.
		state.BeginQuest();
	}
	public virtual void OnSeen()
	{

	}
	public virtual void OnDone()
	{

	}

	public virtual bool IsTimerProject()
	{
		return false;
	}

	public bool DefaultOobletOccupy(int numberOfOpponents)
	{
		// When the project is not active the door always reads as locked.
		if (!state.IsActive()) { DoorOpener_Player.SeemsLocked(); return true; }

		//we must be 'active' at this shop
		if (Status() ==  TownProjects.TownProjectStatus.activeSeen || Status() == TownProjects.TownProjectStatus.active)
		{
			// - force people to begin with a baby to fight ba-bang
			if (OobletManager.I().NumberOfFollowBabies(true) < numberOfOpponents)
			{
				DoorOpener_Player.NotEnoughOoblets(numberOfOpponents);
				return true;
			}
			return false;
		}
		return false;
	}

	public virtual DialogueGroup GetTalky(NPCName npc)
	{
		return null;
	}

	/// <summary>
	/// We use this in the refresh command
	/// </summary>
	public virtual void Refresh()
	{

	}
	public virtual void TriggerOtherProjects()
	{
		// This is a really bad habit, 
		// -- but sometimes when a project is done, we need to trigger some more things
	}
}
