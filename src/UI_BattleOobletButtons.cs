/*
 * Battle overlay. At Start it builds one info row per living ooblet. Each frame it records which
 * ooblet the player is looking at, but only while the battle state is in appropriateStates. The
 * static hide, show and close helpers do nothing when no instance exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_BattleOobletButtons : UI_Panel, IRecordInstance
{
    public static UI_BattleOobletButtons instance;

    /// <summary>
    /// Null whenever the battle state is outside appropriateStates.
    /// </summary>
    [System.NonSerialized]
    public BattleOoblet lookingAt;
    List<BattleOoblet> allOoblets;
    public UI_List oobletData;
    List<UI_BattleOobletInfo> infoComponents;

    public bool hideAll_cuzCutscene;

    public BattleHandler.BattleState[] appropriateStates;
    public void RecordInstance()
    {
        instance = this;
    }
    void Start()
    {
        // The ooblet list is taken once at Start, so rows match the ooblets alive at that moment.
        allOoblets = BattleHandler.I().AllLivingOoblets();
        oobletData.ResizeTo(allOoblets.Count);
        infoComponents = new List<UI_BattleOobletInfo>();
        for(int i = 0; i < allOoblets.Count; i++)
        {
            // ResizeTo above makes the number of items match the ooblet count, so row i belongs to
            // ooblet i.
            var smol = oobletData.items[i].GetComponent<UI_BattleOobletInfo>();
            smol.Init(allOoblets[i]);

            infoComponents.Add(smol);
        }
    }
    public static void PleaseHide()
    {
        if (instance == null) return;  

        instance.GetComponent<Canvas>().enabled = false;
    }
    public static void PleaseShow()
    {
        if (instance == null) return;
        instance.GetComponent<Canvas>().enabled = true;
    } 

    public static void CloseIfOpen()
    {
        if (instance == null) return;
        instance.BeginClose();
    }

    public void Update()
    {

        if (StateIsAppropriate())
        {
            lookingAt = BattleHandler.I().PlayerIsCurrentlyLookingAt();
        }
        else
        {
            lookingAt = null;
        }
    }

    /// <summary>
    /// Linear scan over the allowed states. An empty array means no state qualifies.
    /// </summary>
    public bool StateIsAppropriate()
    {

        var state = BattleHandler.I().battleState_new;
        foreach(var s in appropriateStates)
        {
            if(s == state)
            {
                return true;
            }
        }
        return false;
    }



}
