/*
 * Turns the battle data's enemy and player ooblet lists into the two BattleTeam objects stored on
 * BattleHandler. Each team keeps its ooblets in list order, records each one's array position as
 * teamIndex, builds a deck marked challenging when the plan says so, and gets a display name.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleHandler_NewStuff : MonoBehaviour
{
    public static void FormTeams()
    {
        BattleTeam enemyTeam = BattleTeamFromOldOobles(BattleHandler.I().BD().GetEnemyOoblets(), 1);
        BattleTeam playerTeam = BattleTeamFromOldOobles(BattleHandler.I().BD().GetPlayerOoblets(), 0);
        BattleHandler.I().enemyTeam = enemyTeam;
        BattleHandler.I().playerTeam = playerTeam;
    }
    /// <summary>
    /// A team number of 0 marks the player side. Any other value, such as the 1 that FormTeams
    /// passes for enemies, builds a non-player team.
    /// </summary>
    public static BattleTeam BattleTeamFromOldOobles(List<BattleableOoblet> oldOobles, int team)
    {
        BattleTeam battleTeam = new BattleTeam();
        battleTeam.amPlayerTeam = team == 0;
        battleTeam.ooblets = new BattleOoblet[oldOobles.Count];
        for (int i = 0; i < battleTeam.ooblets.Length; i++)
        {
            battleTeam.ooblets[i] = oldOobles[i].BattleOoblet();
            battleTeam.ooblets[i].teamIndex = i;
        }
        battleTeam.CreateDeck(team, BattleHandler.I().BD().plan.ChallengingBattle());
        SetTeamName(battleTeam, team);
        return battleTeam;
    }

    public static void SetTeamName(BattleTeam team, int teamNum)
    {
        // Names are tried in order: the player's name for team 0, then the NPC's visual name for a
        // named npc battle, then the NPC's name or "err" for a tournament, then the primary wild
        // ooblet's type name. "unknown" remains when none of these applies.
        BattlePlan plan = BattleHandler.I().BD().plan;
        team.teamName = "unknown";
        if (teamNum == 0)
        {
            team.teamName = InventoryManager.I().playerName;
            return;
        }
        if (plan.battleType == BattlePlan.BattleType.npc && plan.npcName != NPCName.nobody)
        {
            team.teamName = StaticNPCData.Get(plan.npcName).visualName;
            return;
        }
        if(plan.battleType == BattlePlan.BattleType.tournament)
        {
            if (plan.npcName != NPCName.nobody)
            {
                team.teamName = StaticNPCData.Get(plan.npcName).visualName;
                return;
            }
            else
            {
                team.teamName = "err";
                return;
            }
        }
        BattleableOoblet wildOoblet = BattleHandler.I().BD().GetPrimaryWildOoblet();
        if (wildOoblet != null)
        {
            team.teamName = wildOoblet.oob.oobletType.visualName;
            return;
        }
    }
}
