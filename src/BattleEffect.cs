/*
 * A turn-limited effect on an ooblet or team. A clone keeps no count of its own: reading or
 * changing its turns goes through isCloneOf to the original. Indefinite effects never count down.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BattleEffect
{
	public BattleMove_New.BattleMoveDo type;
	public int turns;
	public float multiplier = 1;
	public bool inDefinite;
	public MoveInBattle src;
	[System.NonSerialized] public BattleEffect isCloneOf;

	public List<BattleOoblet> additionalParticipants;

	public void RegisterVfx(GameObject fx, Transform target){

	}

	public void End(BattleOoblet whoImOn){
		whoImOn.EffectEnded(this);
		whoImOn.RefreshEffects();
	}

	public int Turns(){
		if(isCloneOf!=null){
			return isCloneOf.turns;
		}
		return turns;
	}

	public bool DoesSomethingThisTick(bool early = false){
		if(type == BattleMove_New.BattleMoveDo.busy && Turns()<=1){
			return true;
		}
		return false;
	}

	/// <summary>
	/// Counts down before checking, so a 1-turn effect ends on its first tick. Dead ooblets then
	/// flee.
	/// </summary>
	public void Tick_Ooblet(BattleOoblet whoImOn){
		if(!inDefinite){
			OffsetTurns(-1);
		}
		if(!inDefinite && Turns()<=0){
			End(whoImOn);
		}
		whoImOn.RefreshEffects();
		BattleHandler.I().BD().FleeDeadOoblets();
	}

	public void Tick_Team(BattleTeam teamImOn){
		if(!inDefinite){
			OffsetTurns(-1);
		}
	}

	public void OffsetTurns(int val){
		if(isCloneOf!=null){
			isCloneOf.OffsetTurns(val);
			return;
		}
		// Turns stay within 0 to 10000.
		turns = Mathf.Clamp(turns + val,0,10000);
	}
}
