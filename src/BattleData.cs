/*
 * Holds one battle's participants, built from a BattlePlan, and drives them through setup, XP and
 * cleanup. Create copies the plan's opponents and then its players into involvedOoblets, where
 * team 0 is the player side and team 1 the enemy side. FetchPlayerOoblets and FetchEnemyOoblets
 * place each team on layout hooks named by StandHookPath. FetchEnemyOoblets first rescales enemy
 * levels to the players' summed level when shouldLevelMatch is set. After the fight, CalculateXP
 * shares enemy-level XP among the non-enemy ooblets, and ReturnEveryoneToScenePositions releases
 * everyone.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BattleData
{
	public NPCController enemyNPC;
	public NPCName enemyNPC_whom; // as of writing, only for enemies whose npcController is on a prefab, not in a scene
	public List<BattleableOoblet> involvedOoblets;
	public BattlePlan plan;
	private bool shouldLevelMatch;
	private bool shouldOffsetEgos;
	[System.NonSerialized]
	public int wonStatus = -1; // 0 = player won, 1 = player lost, 2 = draw

	public List<BattleableOoblet> GetEnemyOoblets()
	{
		return BattleableOoblet.TeamOnly(involvedOoblets,1);
	}
	public List<BattleableOoblet> GetPlayerOoblets()
	{
		return BattleableOoblet.TeamOnly(involvedOoblets,0);
	}

	public void FleeDeadOoblets(){
		foreach(var o in involvedOoblets){
			o.FleeIfDead();
		}
	}

	public void ReviveNPCOoblets(){
    }

    public static bool DebugOobletXP;
	/// <summary>
	/// Each enemy adds level * 40 * multiplier, and the sum is split evenly, truncated to int. For
	/// example, after a win, enemies of level 3 and 2 give 200, so two players get 100 each.
	/// </summary>
	public void CalculateXP(){
		
		// are the players, or the anonymous trainer ''allies'', going to end up the winners?
		// this first if segment determines XP force multiplier, based on how many moves the player did
		bool vic = OobletManager.I().playerWonLastBattle;
		float baseXP = 40;
		float levelMultiplier= 0;
		float totalPlayerCandy = 0;
		float winnerForceMultiplier = 1;
		if(!vic){
			// After a loss, the multiplier is movesPerformed/8, clamped to 0..1 and halved, so 4
			// moves give 0.25 and 8 or more moves give 0.5.
			winnerForceMultiplier = BattleTeam.Get(0).movesPerformed == 0 ?
				0 :
				BattleTeam.Get(0).movesPerformed/8f;
			winnerForceMultiplier = Mathf.Clamp(winnerForceMultiplier,0,1);
			winnerForceMultiplier = winnerForceMultiplier*0.5f;
		}

		for (int i = 0; i < involvedOoblets.Count; i++){
			if(involvedOoblets[i].team == 0){
				totalPlayerCandy++;
			}else{
				
				float calc = involvedOoblets[i].oob.level;
				calc *= baseXP;
				calc *= winnerForceMultiplier;
				levelMultiplier += calc;
			}
		}

		// level multiplier is the number of enemyOoblets(Levels) * baseXP ( * multiplier resulting from your effort)

		for (int i = 0; i < involvedOoblets.Count; i++){
			// The divisor counts only team 0, but every ooblet not on team 1 receives a share.
			if(involvedOoblets[i].team != 1){
				float divideCandyEquals = 1f / totalPlayerCandy ;
				if(DebugOobletXP){
					involvedOoblets[i].xpEarned = 500;
				}else{
					involvedOoblets[i].xpEarned = (int)((levelMultiplier)*divideCandyEquals);
				}
			}
		}
	}

	/// <summary>
	/// Each ooblet is told the battle outcome and its own battle type after the plan's return step.
	/// The enemy NPC object is destroyed only when it is flagged as a duplicate.
	/// </summary>
	public void ReturnEveryoneToScenePositions(bool playerWon){

		plan.EveryoneReturn();

		for (int i = 0; i < involvedOoblets.Count; i++){
			involvedOoblets[i].CreatureEndBattle(playerWon,involvedOoblets[i].battleOobletType);
        }
        if (enemyNPC != null && enemyNPC.amDuplicateNPC){
            Object.Destroy(enemyNPC.gameObject);
        }
	}

	/// <summary>
	/// Returns the first ooblet with one of the three primary types, or null if none has one.
	/// </summary>
	public BattleableOoblet GetPrimaryWildOoblet(){
		for (int i = 0; i < involvedOoblets.Count; i++){
			if(involvedOoblets[i].battleOobletType == BattleableOoblet.BattleOobletType.primaryWild_fromHerd ||
				involvedOoblets[i].battleOobletType == BattleableOoblet.BattleOobletType.primaryAgressor ||
				involvedOoblets[i].battleOobletType == BattleableOoblet.BattleOobletType.primaryWild_fromShrine
				){
				return involvedOoblets[i];
			}
		}
		return null;
	}

	public static BattleData Create(BattlePlan plan){
		BattleData newBattle = new BattleData();
		newBattle.plan = plan;
		newBattle.enemyNPC = plan.npc;
		newBattle.enemyNPC_whom = plan.npcName;
		newBattle.involvedOoblets = new List<BattleableOoblet>();

		// Opponents are added before players, so enemies come first in involvedOoblets.
		for (int i = 0; i < plan.plannedOpponents.Length; i++){ newBattle.involvedOoblets.Add(plan.plannedOpponents[i]); }
		for (int i = 0; i < plan.plannedPlayers.Length; i++){ newBattle.involvedOoblets.Add(plan.plannedPlayers[i]); }

		newBattle.shouldLevelMatch = true;
		// shouldOffsetEgos is true only for battles without an enemy NPC.
		newBattle.shouldOffsetEgos = newBattle.enemyNPC==null;
		return newBattle;
	}

	public void FetchPlayerOoblets(){
		List<BattleableOoblet> players = GetPlayerOoblets();
		for (int i = 0; i < players.Count; i++){
			// For example, the second of three players gets "playerGrp_3/p1".
			string standHookPath = StandHookPath(i,players.Count,0);
			players[i].oob.OC().JoinBattleAsBattleOoblet(0,standHookPath);
		}
	}

	public void LevelMatchEnemyOoblets(){
		List<BattleableOoblet> players = GetPlayerOoblets();
		int[] playerLevels = new int[players.Count];
		for (int i = 0; i < playerLevels.Length; i++){
			playerLevels[i] = players[i].oob.level;
		}
		int enemyCount = GetEnemyOoblets().Count;

		// The enemy list is fetched again on each loop step, so its order must match the count
		// taken here.
		int[] enemy_recommendedLevels = LevelMatchEnemyOoblets(playerLevels,enemyCount); 
		for (int i = 0; i < GetEnemyOoblets().Count; i++){
			GetEnemyOoblets()[i].LevelMatchTo(enemy_recommendedLevels[i]);
		}
	}

	/// <summary>
	/// The target is the sum of the player levels. Random splits are redrawn until one passes
	/// LevelListDoesMatch. After more than 10000 failed redraws, every enemy gets level 3. Each
	/// level is then capped by LevelCap. With a target of 0 the ratio is NaN and never matches, so
	/// the fallback is reached.
	/// </summary>
	public static int[] LevelMatchEnemyOoblets(int[] playerLevels, int enemyCount){

		int targetTotal = 0;
		for (int i = 0; i < playerLevels.Length; i++){
			targetTotal += playerLevels[i];
		}
        Debug.Log("targetTotal: "+targetTotal);
		int[] enemyLevels = GetRandomLevels(targetTotal, enemyCount);
		bool isMatched = LevelListDoesMatch(targetTotal,enemyLevels);

		int attemptsCount = 0;
		while(!isMatched){
            attemptsCount++;
			enemyLevels = GetRandomLevels(targetTotal, enemyCount);
			isMatched = LevelListDoesMatch(targetTotal,enemyLevels);
            if(attemptsCount > 10000){
                isMatched = true;
                enemyLevels = new int[enemyCount];
                for (int i = 0; i < enemyLevels.Length; i++){ enemyLevels[i] = 3; }
                
            }
		}
        for (int i = 0; i < enemyLevels.Length; i++){
            enemyLevels[i] = CapLevelMatch(enemyLevels[i]);
            Debug.Log(enemyLevels[i]);
        }

		return enemyLevels;
	}

	/// <summary>
	/// Lowers any level above LevelCap to the cap and leaves other levels unchanged.
	/// </summary>
	private static int CapLevelMatch(int src){
        if(src>LevelCap()){
            return LevelCap();
        }
        return src;
    }
    /// <summary>
    /// The cap is 3 in the mamoonia and newBadgetown_whitebox scenes and 5 everywhere else.
    /// </summary>
    private static int LevelCap(){
        if(GameManager.I().WhatSceneAreWeIn() == SceneTag.mamoonia){
            return 3;
        }
        if(GameManager.I().WhatSceneAreWeIn() == SceneTag.newBadgetown_whitebox){
            return 3; 
        }
        return 5;
    }

    /// <summary>
    /// Rejects any level below 1, then requires the total to fall strictly between 90% and 110% of
    /// the target. With a target of 10, only a total of exactly 10 passes, since 9 and 11 sit on
    /// the excluded bounds.
    /// </summary>
    private static bool LevelListDoesMatch(int toMatch, int[] list){
        int compliledTotal = 0;
		string compareStr = "0";
		for (int i = 0; i < list.Length; i++){
			compareStr += "+"+list[i];
		}
        Debug.Log(compareStr); 
        for (int i = 0; i < list.Length; i++){
			if(list[i]<1){
				return false; // no members under one, so that's a no :O
			}
			compliledTotal += list[i];
		}

        // intended outcomes
        // enemyTotal = 9 100%, 10
        // targetTotal = 10

        float percentage = (compliledTotal*1.0f)/(toMatch*1.0f);
        return percentage< 1.1f && percentage>0.9f;
    }

    /// <summary>
    /// Each level is targetTotal * r / quantity with r drawn from 0..2, so the expected sum equals
    /// the target. For example, a target of 10, two enemies and r = 0.8 give 4.
    /// </summary>
    private static int[] GetRandomLevels(int targetTotal, int quantity){
		int[] levels = new int[quantity];
		
		for (int i = 0; i < quantity; i++){
			float attribution = Random.Range(0f,2f);
			attribution = attribution / quantity;
			attribution = targetTotal * attribution;
			levels[i] = Mathf.RoundToInt(attribution);
		}

		return levels;
	}

	public void FetchEnemyOoblets(){
		// Levels are matched before the enemies join, so they enter the battle at their adjusted
		// levels. The trainer NPC joins after its ooblets.
		if(shouldLevelMatch){
			LevelMatchEnemyOoblets();
		}
		List<BattleableOoblet> opps = GetEnemyOoblets();
		for (int i = 0; i < opps.Count; i++){
			string standHookPath = StandHookPath(i,opps.Count,1);
			opps[i].oob.OC().JoinBattleAsBattleOoblet(1,standHookPath);
		}
		
		// It's Trainer time :)
		if(enemyNPC != null){
			enemyNPC.JoinBattle();
		}
	}

	public string StandHookPath(int index, int teamNumbers, int team){
		string concat = team == 0 ? "playerGrp_" : "opponentGrp_";
		concat += teamNumbers+"/p"+index;
		Debug.Log(concat);
		return concat;
	}
	public Transform StandHook(int index, int teamNumbers, int team){
		// Looks up the hook by its path under the battle layout group.
		return BattleHandler.I().LayoutGroup().Find(StandHookPath(index,teamNumbers,team));
	}

	/// <summary>
	/// Picks a random species for the current scene's biome, clones its first default stats,
	/// randomizes them and sets the level. The result is appended to the enemy team as a wild
	/// friend.
	/// </summary>
	public void FillPadderEnemy(int level){
		OobletSpecies padder = OobletLibrary.RandomOobletForBiome( SceneInfo.Get(GameManager.I().WhatSceneAreWeIn()).biome, false );

		OobletStats oStats = OobletLibrary.Get().GetOobletType(padder).defaultStats[0].Clone();
		oStats.RandomizeVariation(false,true);
		oStats.level = level;
		involvedOoblets.Add(new BattleableOoblet(oStats,1,BattleableOoblet.BattleOobletType.wildFriend));
	}

    public void FillPadderEnemy_Ooblet(BattleTestHelper.OobletTemplateHelper oob){
        involvedOoblets.Add(new BattleableOoblet(oob.GetStats(false),1,BattleableOoblet.BattleOobletType.wildFriend));
    }
}
