/*
 * Shows a town map panel with three marker lists: the befriendable NPCs plus polt, the ooblet
 * herds of the newBadgetown_whitebox region, and town projects that are available, active or
 * locked. Init finds the two corner objects in the scene, gathers the data, then binds render,
 * select and deselect callbacks and fills each list. The data must be gathered before FillList,
 * since each row count comes from it. Update moves every marker each frame by mapping world X and
 * Z between the corners onto the map rectangle, and closes the panel on cancel.
 */
using System;
using System.Collections.Generic;
using TownProjects;
using UnityEngine;
using UnityEngine.UI;

public class UI_TownMap : UI_Panel, IRecordInstance
{
    public static UI_TownMap instance;
    public List<NPCName> befriendable;
    public List<NPCStatus> befriendable_statuses;
    public RectTransform map;
    public Transform badgetown_topLeft;
    public Transform badgetown_bottomRight;
    /// <summary>
    /// Scratch values for DrawPos, recomputed on every call.
    /// </summary>
    private float totalX;
    private float refX;
    private float totalZ;
    private float refZ;
    private Vector2 refVal;
    public ListBehaviourHandler npcsList;
    public ListBehaviourHandler oobletsList;
    public ListBehaviourHandler tinstleTasksList;
    /// <summary>
    /// Herd logs of the region; each marker uses the first ooblet of its herd.
    /// </summary>
    private HerdLog[] herds;
    public List<TownProjectTag> availableTownProjects;
    public Transform tinstleTaskRenderer;

    public void RecordInstance()
    {
        instance = this;
    }

    public void Init()
    {
        // Found by name in the loaded scene; Update does nothing while either one is missing.
        badgetown_topLeft = GameObject.Find("badgetown_topLeft").transform;
        badgetown_bottomRight = GameObject.Find("badgetown_bottomRight").transform;
        FetchNPCs();
        FetchOoblets();
        FetchTinstleTasks();
        npcsList.renderDelegate += RenderNPC;
        npcsList.selectDelegate += SelectNPC;
        npcsList.deselectDelegate += DeselectNPC;
        npcsList.FillList(befriendable.Count);
        oobletsList.renderDelegate += RenderOoblet;
        oobletsList.selectDelegate += SelectOoblet;
        oobletsList.deselectDelegate += DeselectOoblet;
        oobletsList.FillList(herds.Length);
        tinstleTasksList.renderDelegate += RenderTinstleTask;
        tinstleTasksList.selectDelegate += SelectTinstleTask;
        tinstleTasksList.deselectDelegate += DeselectTinstleTask;
        tinstleTasksList.FillList(availableTownProjects.Count);
    }

    private void DeselectTinstleTask(int index, Transform root)
    {
        tinstleTaskRenderer.gameObject.SetActive(false);
        root.Find("hover").gameObject.SetActive(false);
    }

    private void SelectTinstleTask(int index, Transform root)
    {
        root.Find("hover").gameObject.SetActive(true);
        ShowTinstleTask(availableTownProjects[index]);
        // Selecting re-renders the row so its hover state shows the same label and position.
        RenderTinstleTask(index, root);
    }

    private void ShowTinstleTask(TownProjectTag townProjectTag)
    {
        tinstleTaskRenderer.gameObject.SetActive(true);
        UI_TinstleTasks_New.RenderTP_S(townProjectTag, tinstleTaskRenderer);
        
    }

    private void RenderTinstleTask(int index, Transform root)
    {
        TownProjectTag tag = availableTownProjects[index];
        // Every task row shows the same label; only its position differs.
        root.GetComponentInChildren<ContainedText>(true).SetText("Tinstle Task!");
        DrawPos(TownProject.Get(tag).positionInBadgetown_map, (RectTransform)root);
    }

    private void FetchTinstleTasks()
    {
        availableTownProjects = new List<TownProjectTag>();
        List<TownProjectTag> tpts = UI_TinstleTasks_New.GetShowThese();
        foreach (TownProjectTag tag in tpts)
        {
            TownProject tp = TownProject.Get(tag);
            TownProjectStatus status = tp.Status();
            // Tasks in any other status are left off the map.
            bool showThisTask = status == TownProjectStatus.available
                                || status == TownProjectStatus.active
                                || status == TownProjectStatus.locked;
            if (showThisTask)
            {
                availableTownProjects.Add(tag);
            }
        }
        
    }

    private void DeselectOoblet(int index, Transform root)
    {
        root.Find("hover").gameObject.SetActive(false);
    }

    private void SelectOoblet(int index, Transform root)
    {
        root.Find("hover").gameObject.SetActive(true);
        RenderOoblet(index, root);
    }

    private void RenderOoblet(int index, Transform root)
    {
        HerdLog herdLog = herds[index];
        root.GetComponentInChildren<ContainedText>(true).SetText(herdLog.ooblets[0].oobletType.visualName);
    }

    private void FetchOoblets()
    {
        herds = RegionLog.Get(SceneTag.newBadgetown_whitebox).herdLogs;
    }

    private void FetchNPCs()
    {
        befriendable = NPCLibrary.Get().GetBefriendableNPCs(true);
        // polt is appended after the befriendable NPCs, so it is always the last row.
        befriendable.Add(NPCName.polt);
        befriendable_statuses = new List<NPCStatus>();
        // Statuses are fetched once, in the same order as befriendable, so row index i refers to
        // the same NPC in both lists.
        for (int i = 0; i < befriendable.Count; i++)
        {
            befriendable_statuses.Add(NPCStatus.Get(befriendable[i]));
        }
    }

    private void SelectNPC(int index, Transform root)
    {
        root.Find("hover").gameObject.SetActive(true);
        RenderNPC(index, root);
    }

    private void DeselectNPC(int index, Transform root)
    {
        root.Find("hover").gameObject.SetActive(false);
    }

    private void RenderNPC(int index, Transform root)
    {
        root.GetComponentInChildren<ContainedText>(true).SetText(StaticNPCData.Get(befriendable[index]).visualName);
        root.Find("hover/portrait").GetComponent<Image>().sprite = StaticNPCData.Get(befriendable[index]).portrait;
        root.Find("btn/portrait").GetComponent<Image>().sprite = StaticNPCData.Get(befriendable[index]).portrait;
    }

    private void Update()
    {

        if (badgetown_bottomRight == null || badgetown_topLeft == null) {
            return;
        }

        // Input and marker updates are skipped while the panel is opening or closing.
        if (opening || closing) { return; }
        
        if (InputController.I().CancelBtn())
        {
            BeginClose();
        }
        
        // Positions are redrawn every frame so markers follow NPCs and ooblets as they move in the
        // scene.
        for (var index = 0; index < npcsList.uiList.items.Length; index++)
        {
            var item = npcsList.uiList.items[index];
            
            DrawNPCPosition(befriendable_statuses[index], item.transform as RectTransform);
        }

        for (var index = 0; index < oobletsList.uiList.items.Length; index++)
        {
            var item = oobletsList.uiList.items[index];
            DrawOobletPosition(herds[index].ooblets[0], item.transform as RectTransform);
            
        }

        for (var index = 0; index < tinstleTasksList.uiList.items.Length; index++)
        {
            var item = tinstleTasksList.uiList.items[index];
            DrawTaskPosition(availableTownProjects[index], item.transform as RectTransform);
            
        }
    }

    private void DrawTaskPosition(TownProjectTag townProjectTag, RectTransform rectTransform)
    {
        DrawPos(TownProject.Get(townProjectTag).positionInBadgetown_map, rectTransform);
    }

    private void DrawOobletPosition(OobletStats oobletStats, RectTransform rectTransform)
    {
        // Ooblets not spawned in the world keep their last drawn position.
        if (oobletStats.oobletInWorld == null)
        {
            return;
        }
        DrawPos(oobletStats.oobletInWorld.transform.position, rectTransform);
    }

    private void DrawNPCPosition(NPCStatus nPCStatus, RectTransform rectTransform)
    {
        // An NPC in the loaded scene is placed at its live position; otherwise it goes to the map
        // position of its current scene, or to world origin when it has no scene or no scene info.
        if (nPCStatus.npcInScene != null)
        {
            DrawPos(nPCStatus.npcInScene.transform.position, rectTransform);
            return;
        }

        SceneTag nPCStatus_currentScene = nPCStatus.currentScene;
        if (nPCStatus_currentScene == SceneTag.notApplicable)
        {
            DrawPos(Vector3.zero, rectTransform);
            return;
        }

        SceneInfo nPCStatus_sceneInfo = SceneInfo.Get(nPCStatus_currentScene);
        if (nPCStatus_sceneInfo == null)
        {
            DrawPos(Vector3.zero, rectTransform);
            return;
        }

        Vector3 inWorldPos = nPCStatus_sceneInfo.positionOnMap;

        DrawPos(inWorldPos, rectTransform);
    }

    /// <summary>
    /// Maps a world point to the map by its fraction between the two corners, ignoring world Y. X
    /// runs right, and Z runs down because the Y anchor is negated. Example: corners at X 0 and 100
    /// and Z 0 and 50, with a point at (25, y, 10), give fractions (0.25, 0.2); on a 400 by 200 map
    /// the anchor becomes (100, -40).
    /// </summary>
    private void DrawPos(Vector3 inWorldPos, RectTransform uiPos)
    {
        totalX = badgetown_bottomRight.position.x - badgetown_topLeft.position.x;
        refX = inWorldPos.x - badgetown_topLeft.position.x;
        totalZ = badgetown_bottomRight.position.z - badgetown_topLeft.position.z;
        refZ = inWorldPos.z - badgetown_topLeft.position.z;
        refVal = new Vector2(refX / totalX, refZ / totalZ);
        uiPos.anchoredPosition =
            new Vector2(map.sizeDelta.x * refVal.x, -(map.sizeDelta.y * refVal.y));
    }
}
