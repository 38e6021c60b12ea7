/*
 * Displays a set of figurine slots in the world and lets the player open a panel to place
 * figurines. Awake puts a sparkle effect under each child of slots and loads the group's
 * definition and saved status. Refresh then shows each placed figurine's mesh, or an empty mesh
 * with a sparkle when the player carries a figurine that fits. Placing a figurine through
 * FigurineAdded records it in the status and refreshes every group in the scene.
 */
using System.Collections.Generic;
using UnityEngine;

public class FigurineGroup : MonoBehaviour, IInteractable, IStandHelper
{
    public Transform slots;
    public Mesh emptySlotMesh;
    public CameraSetting cameraSetting;

    [System.NonSerialized]
    FigurineLibrary.FigurineGroupList groupList;
    [System.NonSerialized]
    public WorldManager.FigurineGroupStatus groupStatus;

    public string figurineGroup;

    public bool CanBeInteractedWith()
    {
        return true;
    }

    public void DetermineAction(PlayerInteraction i)
    {
        if (i.btnPress == 0)
        {
            i.completeAction += Open;
        }
    }

    /// <summary>
    /// Enters cutscene state and snaps the camera to this group's setting before the panel is
    /// initialised with this group and its definition.
    /// </summary>
    void Open(PlayerInteraction i)
    {
        GameManager.I().TransitionState(GameManager.GameState.cutscene);
        CameraLerp.InstantSwitch(transform, cameraSetting);
        UIManager.I().GetPanel<UI_FigurineGroup>().Init(this, groupList);
    }

    public string[] FetchHeaders()
    {
        return new string[0];
    }


    private void Awake()
    {
        // Sparkles start stopped; Refresh decides which ones play.
        for (int i = 0; i < slots.childCount; i++)
        {
            Instantiate(DataLibrary.Get().sparklePrefabB, slots.GetChild(i));
            Sparkle(i, false);
        }

        groupList = FigurineLibrary.Get().GetGroup(figurineGroup);

        groupStatus = WorldManager.FigurineGroupStatus.Get(figurineGroup);

        // A status with no name clears WorldManager's figurineGroups, and the status is then
        // fetched again.
        if (groupStatus.name == null || groupStatus.name == "")
        {
            WorldManager.I().figurineGroups = null;
            groupStatus = WorldManager.FigurineGroupStatus.Get(figurineGroup);
        }

        Refresh(false);
    }

    void Sparkle(int index, bool toggle)
    {
        ParticleSystem ps = slots.GetChild(index).GetComponentInChildren<ParticleSystem>();
        // Skips the call when the particle system is already in the wanted state, so repeated
        // refreshes don't restart a playing effect.
        if (ps.isPlaying == toggle) return;

        if (!toggle)
        {
            ps.Stop();
        }
        else
        {
            ps.Play();
        }
    }


    public void Refresh(bool refreshAllOthers = false)
    {
        for (int i = 0; i < slots.childCount; i++)
        {
            // Every slot is reset to the empty mesh first; filled slots overwrite it in the next
            // loop.
            slots.GetChild(i).GetComponent<MeshFilter>().sharedMesh = emptySlotMesh;

            
        }
        for (int i = 0; i < slots.childCount; i++)
        {
            // A null result is treated as an empty slot.
            CollectableItem ci = HelperMonkey.SafeFetch<CollectableItem>(i, groupStatus.inSlots);

            if (ci == null)
            {
                if (PlayerHasFig(groupList, i))
                {
                    Sparkle(i, true);
                } else
                {
                    Sparkle(i, false);
                }
            }
            else {
                Sparkle(i, false);
                slots.GetChild(i).GetComponent<MeshFilter>().sharedMesh = ci.mesh;
            }
        }


        if (refreshAllOthers)
        {
            FigurineGroup[] gs = FindObjectsOfType<FigurineGroup>();
            foreach (FigurineGroup g in gs)
            {
                if (g == this) continue;
                // Called with the default false, so the other groups do not go on to refresh
                // further groups.
                g.Refresh();
            }
        }
    }

    bool PlayerHasFig(FigurineLibrary.FigurineGroupList groupList, int i)
    {
        // Returns true as soon as any figurine in the player's inventory matches hook i of the
        // group. The parameter shadows the field of the same name.
        List<InventoryCell> cells = InventoryManager.PlayerInv().GetFilteredCells(UI_FigurineGroup.Figurines);
        foreach (InventoryCell cell in cells)
        {
            FigurineItem itm = cell.template as FigurineItem;

            if (groupList.FigurineMatchesHook(itm, i)) return true;
        }

        return false;
    }

    public void FigurineAdded(FigurineItem itm, int slot)
    {
        groupStatus.FigurineAdded(itm, slot);

        Refresh(true);//To refresh the state of all other figurine groups
    }

    public NumberLibrary.MinMax GetStandDistance()
    {
        // The player stands exactly 1 unit away, with no further stand requirement.
        return new NumberLibrary.MinMax(1f, 1f);
    }

    public PlayerInteraction.StandRequirement GetStandRequirement()
    {
        return PlayerInteraction.StandRequirement.none;
    }
}
