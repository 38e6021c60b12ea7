/*
 * Pairs an OobletStats with a team number and its role in a battle. It holds the per-creature
 * battle steps: fleeing on death, matching level, cleanup at battle end by role, and getting
 * earned XP when first asked. A wild creature from a herd keeps its herd, so the end of battle can
 * send the herd home or respawn it.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class BattleableOoblet
{
    public int team;
    public OobletStats oob;
    public enum BattleOobletType { primaryWild_fromHerd, wildFriend, npcOoblet, playerOoblet, primaryAgressor, primaryWild_fromShrine }
    public BattleOobletType battleOobletType;
    public bool fled;
    /// <summary>
    /// -1 means not yet worked out; XPEarned then calls BattleHandler.CalculateXP and returns this
    /// field.
    /// </summary>
    [NonSerialized] public int xpEarned = -1;

    public HerdLog herdICameFromIfApplicable;

    public BattleableOoblet(OobletStats o, int t, BattleOobletType type)
    {
        oob = o;
        team = t;
        battleOobletType = type;
        if (type == BattleOobletType.primaryWild_fromHerd)
        {
            // Only herd primaries read a herd, taken from their SimpleHerder.
            herdICameFromIfApplicable = oob.GetOobOfType<SimpleHerder>().herd;
        }
    }

    public void FleeIfDead()
    {
        // The fled flag makes Die and OobletDied run at most once per creature.
        if (fled) return;
        if (!oob.dead) return;
        BattleOoblet().Die();
        fled = true;
        BattleHandler.I().OobletDied(BattleOoblet());
    }

    public void LevelMatchTo(int level)
    {
        oob.level = level;
        oob.OC().ScaleToLevel();
        // After setting the level and rescaling, the move set is replaced by a new copy of the
        // species move set for that level.
        oob.moveSet = OobletLibrary.Get().GetOobletType(oob.oobletType.species).ClonedMovesetForLevel(level, true);
    }

    public BattleOoblet BattleOoblet()
    {
        if (!oob) return null;
        return oob.GetOobOfType<BattleOoblet>();
    }

    public static List<BattleableOoblet> TeamOnly(List<BattleableOoblet> src, int team)
    {
        // A null list gives null; otherwise the result is a new list in the same order, empty when
        // no one is on the team.
        if (src == null) return null;
        var ret = new List<BattleableOoblet>();
        for (int i = 0; i < src.Count; i++)
        {
            if (src[i].team == team) ret.Add(src[i]);
        }
        return ret;    
    }

    public void SpawnPadder(Vector3 p, Quaternion r)
    {
        oob.oobletType.SpawnOoblet(oob, p, r);
    }

    public void CreatureEndBattle(bool playerWon, BattleOobletType type)
    {
        // Uses the type passed in, not the stored one; wild friends, aggressors and NPC creatures
        // have their world object destroyed.
        switch (type)
        {
            case BattleOobletType.wildFriend:
            case BattleOobletType.primaryAgressor:
            case BattleOobletType.npcOoblet:
                GameObject.Destroy(oob.oobletInWorld.gameObject);
                break;
        }
        if(type == BattleOobletType.primaryWild_fromHerd)
        {
            if (playerWon)
            {
                // A defeated herd runs home; if the player lost, the herd is respawned.
                herdICameFromIfApplicable.AllRunHomeBecauseDefeatedOrDayIsOver();
            }
            else
            {
                herdICameFromIfApplicable.ForceRespawn();
            }
        }
        // The shrine's ooblets run home after its battle, as when its challenge is declined.
        if(type == BattleOobletType.primaryWild_fromShrine)
        {
            GameObject.FindObjectOfType<TreabieShrine>().CancelBattle();
        }
    }

    public int XPEarned()
    {
        if (xpEarned == -1)
        {
            BattleHandler.I().CalculateXP();            
        }
        return xpEarned;
    }
}
