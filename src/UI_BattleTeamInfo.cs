/*
 * Shows one battle team's status: its team-effect icons, its beat count and a points meter against
 * the battle's points target. Init must run first to bind the team index and the list delegate.
 * After that, Update redraws the beats and the meter every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UI_BattleTeamInfo : MonoBehaviour
{
	int team;
	/// <summary>
	/// Sentinel so the first ShowActionPoints call redraws, unless beats is exactly -1000.
	/// </summary>
	int lastBeat = -1000;

	public ListBehaviourHandler teamEffects;
	public TMP_Text actionPointsText;
	public Image actionPointsBG;
	// meter
	public UI_LinearMeter meter;
	public TMP_Text meterText;
	public TMP_Text targetPoints;
	public TMP_Text teamName;

	public const float offset1 = -30;
	public const float offset2 = 10;

	public const float offset3 = 10;

	public void Init(int t) {
		team = t;
		teamEffects.renderDelegate += RenderEffect;
		RefreshEffects();
		targetPoints.text = BattleHandler.I().PointsTarget().ToString();
		teamName.text = BattleTeam.Get(team).TeamName();
	}

	int EffectsCount(int team) {
		return RenderableTeamEffects(team).Count;
	}
	List<BattleEffect> RenderableTeamEffects(int team) {
		List<BattleEffect> e = new List<BattleEffect>();
		List<BattleEffect> allEffects = BattleTeam.Get(team).teamEffects;
		for (int i = 0; i < (allEffects == null ? 0 : allEffects.Count); i++) {
			// Shield effects are left out, so list indices refer to the filtered list.
			if(allEffects[i].type == BattleMove_New.BattleMoveDo.shieldFromFluster || allEffects[i].type == BattleMove_New.BattleMoveDo.shieldFromStun) {continue;}
			e.Add(allEffects[i]);
		}
		return e;
	}
	public void RenderEffect(int index, Transform root) {
		// The filtered list is rebuilt for every row, so index must stay below EffectsCount for
		// the same team.
		var type = RenderableTeamEffects(team)[index].type;
		root.Find("icon").GetComponent<Image>().sprite = BattleLibrary.Get().effectIcons[(int)type];
	}

	public void RefreshEffects() {
		if (teamEffects == null) {
			return;
		} 
		// The backing image shows only when at least one effect is renderable.
		teamEffects.transform.parent.GetComponent<Image>().enabled = EffectsCount(team) >= 1;
		teamEffects.FillList(EffectsCount(team));
	}

	public void ShowActionPoints() {
		int beat = BattleTeam.Get(team).beats;
		if (lastBeat == beat) {
			return;
		}
		lastBeat = beat;
		actionPointsText.text = beat.ToString();
		// The flag named zero is true when at least one beat remains; sprite 0 is used then and
		// sprite 1 at zero beats.
		bool zero = beat >= 1;
		actionPointsBG.sprite = zero ? BattleLibrary.Get().beatsBG[0] : BattleLibrary.Get().beatsBG[1];
	}

	public void ActionPointsDepleted() {
	}

	public void ActionPointsAdded() {
	}
	
	void MeterMoo() {
		MeterMoo(meter, meterText, BattleTeam.Get(team).teamPoints, BattleTeam.Get(team).RecentlyChangedPoints());
	}
	void Update() {
		ShowActionPoints();
		MeterMoo();
	}

	void MeterMoo(UI_LinearMeter mtr, TMP_Text txt, int points, bool shake) {
		int target = BattleHandler.I().PointsTarget();
		mtr.SetValues(points, target);
		// The number comes from the meter's own decimal value rather than from points, so with a
		// value of 0.5 and a target of 20 it shows "10".
		txt.text = Mathf.Round(mtr.valueAsDecimal * target).ToString();
		SinScaleAnimate sinScaleAni = mtr.transform.parent.GetComponent<SinScaleAnimate>();
		// The shake amplitude eases toward 1 while points recently changed and toward 0 otherwise,
		// at a rate of deltaTime times 15.
		sinScaleAni.amplitude = Mathf.Lerp(sinScaleAni.amplitude, (shake ? 1 : 0) , Time.deltaTime * 15);
	}
}
