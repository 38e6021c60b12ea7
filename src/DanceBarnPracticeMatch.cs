/*
 * Every in-game hour, when the dance barn toggle is on, the world's practice-match slot array is
 * created if missing and each slot is refreshed. A slot pins one NPC to the schedule hook at its
 * barn index until a stored day and tick. After that it clears the NPC's schedule and draws a
 * random replacement. The replacement must be allowed in the barn, absent from the tournament's
 * battle list and absent from every slot.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DanceBarnPracticeMatch : SaveableClass
{
    public static void HourlyTick()
    {
        if (!SystemToggle.Get().danceBarn) return;

        if (Matches() == null || Matches().Length == 0)
        {
            // Slots are built only when the array is null or empty. Each slot records its index so
            // it can pick its own schedule hook.
            WorldManager.I().danceBarnPracticeMatches = new DanceBarnPracticeMatch[numberOfSpotsInDanceBarn];
            for (int i = 0; i < numberOfSpotsInDanceBarn; i++)
            {
                WorldManager.I().danceBarnPracticeMatches[i] = new DanceBarnPracticeMatch();
                WorldManager.I().danceBarnPracticeMatches[i].barnIndex = i;
            }
        }
        for (int i = 0; i < numberOfSpotsInDanceBarn; i++)
        {
            Matches()[i].Refresh();
        }
    }
    public void Refresh()
    {
        // Expiry needs both the day and the tick count to have reached their stored values.
        if (GameManager.I().day >= untilDay && GameManager.I().timeOfDayInTicks >= untilTime)
        {
            // ReleaseNPC reads npc to find whose schedule to drop, so it must run before npc is
            // cleared.
            ReleaseNPC();
            npc = NPCName.nobody;
        }
        // An empty slot retries every hour, because a failed draw leaves npc as nobody.
        if (npc == NPCName.nobody)
        {
            NewNPCPlease();
        }
        else
        {
            return;
        }
    }
    void ReleaseNPC()
    {
        if (npc == NPCName.nobody) return;
        NPCStatus.Get(npc).currentSchedule = null;
    }
    void NewNPCPlease()
    {
        npc = FindNPCWhoCouldBeUsed();
        if (npc == NPCName.nobody) return;
        NPCStatus.Get(npc).SetOverrideScheduleTo(SceneDataLibrary.Get().danceBarnMatch_hooks[barnIndex]);
        // Random.Range with ints excludes the upper bound, so a stint lasts 360 to 540 ticks. From
        // tick 1200, adding 360 gives 1560, which wraps to tick 120 of the next day.
        int dayLength = (int)(Random.Range(6, 10) * 60);
        untilDay = GameManager.I().day;
        untilTime = GameManager.I().timeOfDayInTicks + dayLength;
        if (untilTime > 1440)
        {
            untilTime -= 1440;
            untilDay++;
        }
    }
    public static NPCName FindNPCWhoCouldBeUsed()
    {
        List<NPCName> candidates = new List<NPCName>();
        // Casting each index covers the enum only when its values run from 0 without gaps. The
        // shuffle makes the first candidate that passes every filter a random pick.
        for (int i = 0; i < System.Enum.GetNames(typeof(NPCName)).Length; i++)
        {
            candidates.Add((NPCName)i);
        }
        HelperMonkey.RandomizeList(candidates);
        for (int i=0;i< candidates.Count; i++)
        {
            NPCName c = candidates[i];
            if (c == NPCName.nobody) continue;
            if (NPCStatus.Get(c) == null) continue;
            if (NPCStatus.Get(c).canDanceBarn == false) continue;
            if (HelperMonkey.ArrayToList(Tournament.Get().battleWhom).Contains(c)) continue;
            // A slot being refilled has already set npc to nobody, so its previous NPC can be
            // drawn again.
            if (NPCIsUsedInDanceBarn(c)) continue;
            return c;
        }
        return NPCName.nobody;
    }
    public static bool NPCIsUsedInDanceBarn(NPCName whom)
    {
        for (int i=0;i< (Matches() == null? 0 : Matches().Length); i++)
        {
            if (Matches()[i].npc == whom) return true;
        }
        return false;
    }
    static DanceBarnPracticeMatch[] Matches()
    {
        return WorldManager.I().danceBarnPracticeMatches;
    }
    public const int numberOfSpotsInDanceBarn = 2;
    public int savedIndex { get; set; }
    public bool isSaved { set; get; }
    public NPCName npc;
    public int untilDay;
    public int untilTime;
    public int barnIndex;
    public void Save()
    {
        OobSave.DanceBarnPracticeMatch_Save save = new OobSave.DanceBarnPracticeMatch_Save();
        save.Save(this);
    }
}
