/*
 * Runs a step-by-step work loop for each ooblet assigned to a coop or processor, and TickWork
 * advances it one state per call. The state lives in the ooblet's OobletJob. In the choose state,
 * a job type is picked from the coop's PossibleJobs and a matching tile is claimed. The chosen
 * state sets a travel deadline, and the moving state waits for it. The at state sets a work
 * deadline, doing works until that deadline or an early-end condition, and done or cancel releases
 * the tile. A tile is claimed by storing the job in its oobletJobOnThisTile, and the AndNullJob
 * predicates skip claimed tiles when searching. Finish handlers then apply each job's effect to
 * the tile's farm or furniture data.
 */
using static PlayerOoblet;
using System.Collections.Generic;
using System.Linq;
using TileStuff;
using UnityEngine;

/// <summary>
/// Every member is static, so all per-ooblet progress is kept in OobletStats.job rather than on
/// this component.
/// </summary>
public class OobletJobHandler : MonoBehaviour
{
    public static int dance = 0;

    /// <summary>
    /// Moves the job forward by at most one state per call, so a complete job spans several ticks
    /// in the order choose, chosen, moving, at, doing, done. Ooblets that are not assigned to a
    /// coop or processor are left untouched, along with any job they hold.
    /// </summary>
    public static void TickWork(OobletStats ooblet)
    {
        if (!ooblet.AssignedToCoopOrProcessor())
        {
            return;
        }
        // HasJob goes through OobletJob.IsNull, and when it reports no job, a fresh OobletJob is
        // created before the switch so the switch always has an object to read.
        if (!HasJob(ooblet))
        {
            ooblet.job = new OobletJob();
        }
        switch (ooblet.job.jobState)
        {
            case OobletJobState.choose:
                State_Choose(ooblet);
                break;
            case OobletJobState.chosen:
                State_Chosen(ooblet);
                break;
            case OobletJobState.moving:
                State_Moving(ooblet);
                break;
            case OobletJobState.at:
                State_At(ooblet);
                break;
            case OobletJobState.doing:
                State_Doing(ooblet);
                break;
            case OobletJobState.done:
                State_Done(ooblet);
                break;
            // A cancelled job goes through the same release path as a finished one, so its claimed
            // tile is freed as well.
            case OobletJobState.cancel:
                Debug.Log("<color=red><b>CANCEL</b></color>");
                State_Done(ooblet);
                break;
            default:
                Debug.LogWarning("errrrrrrrr?");
                break;
        }

        // The in-world WorkOoblet, when there is one, is refreshed after every tick's state step.
        if (ooblet.oobletInWorld != null)
        {
            if (ooblet.oobletInWorld.GetComponent<WorkOoblet>() != null)
            {
                ooblet.oobletInWorld.GetComponent<WorkOoblet>().Refresh();
            }
        }
    }

    static bool HasJob(OobletStats ooblet)
    {
        return OobletJob.IsNull(ooblet.job) == false;
    }
    static void State_Done(OobletStats ooblet)
    {
        ClearJob(ooblet);
    }
    /// <summary>
    /// The tile's back-link is cleared first, while the job is still reachable; nulling ooblet.job
    /// first would lose the path to the tile. The tile must be non-null, which BeginJob ensures for
    /// the jobs it creates.
    /// </summary>
    static void ClearJob(OobletStats ooblet)
    {
        ooblet.job.jobLocation_tile.oobletJobOnThisTile = null;
        ooblet.job = null;
    }


    /// <summary>
    /// Sets the work deadline as now plus DurationMin: 20 by default, 4 for wander and 10000 for
    /// process and process_wait, so in practice those two end through JobEarlyEnd. For example,
    /// wander started at 8:00 has its deadline at 8:04.
    /// </summary>
    static void State_At(OobletStats ooblet)
    {
        ooblet.job.workEndMin = OobletsTime.Now();
        int DurationMin = 20;
        switch (ooblet.job.jobType)
        {
            case OobletJobType.wander:
                DurationMin = 4;
                break;
            case OobletJobType.process:
            case OobletJobType.process_wait:
                DurationMin = 10000;
                break;
        }
        ooblet.job.workEndMin.OffsetBy(DurationMin);

        ooblet.job.jobState = OobletJobState.doing;
    }
    /// <summary>
    /// While processing, the coop's processor is ticked at a speed taken from the ooblet's level,
    /// with the table index capped at 6. Level 3 gives 2, level 6 and above give 4, and level 0
    /// gives -1. The early-end check and the deadline check both lead to FinishJob, which marks the
    /// job done; the tile is released on the next tick.
    /// </summary>
    static void State_Doing(OobletStats ooblet)
    {
        switch (ooblet.job.jobType)
        {
            case OobletJobType.process:
                float baseSpeed = new float[] { -1, 1, 1.5f, 2, 2.5f, 3, 4 }[ooblet.level >= 6 ? 6 : ooblet.level];
                ooblet.MyCoop().ProcessorTick(baseSpeed);
                break;
        }

        if (JobEarlyEnd(ooblet.job, ooblet) == true)
        {
            FinishJob(ooblet);
            return;
        }
        if (ooblet.job.workEndMin.HasPassed())
        {
            FinishJob(ooblet);
        }
    }




    /// <summary>
    /// A process job stops once the coop's input runs out. A process_wait job stops once input
    /// appears, so the ooblet idles at the processor until there is something to work on. Every
    /// other type runs until its deadline.
    /// </summary>
    static bool JobEarlyEnd(OobletJob job, OobletStats ooblet)
    {
        switch (job.jobType)
        {
            case OobletJobType.process:
                if (ooblet.MyCoop().InputEmpty())
                {
                    return true;
                }
                return false;
            case OobletJobType.process_wait:
                if (ooblet.MyCoop().InputEmpty())
                {
                    return false;
                }
                return true;
            default:
                return false;
        }

    }


    /// <summary>
    /// With no coop, the ooblet's status becomes atHome and nothing is chosen. Otherwise a random
    /// possible type is tried. A Begin call that finds no tile or no seeds leaves no job, so that
    /// type is removed and another is tried, up to four more times. Wander is the fallback when the
    /// list empties or every try fails. For example, with the list weed and water: weed finds no
    /// tile and is removed, water fails too, the list is empty, and wander is begun.
    /// </summary>
    static void State_Choose(OobletStats ooblet)
    {
        TileObject_Furniture coop = ooblet.MyCoop();
        if (coop == null)
        {
            ooblet.status = OobletStats.Status.atHome;
            return;
        }

        List<OobletJobType> poss = coop.PossibleJobs();
        OobletJobType type = poss[Random.Range(0, poss.Count)];
        BeginNewJob(ooblet, type);

        for (int i = 0; i < 4; i++)
        {
            if (HasJob(ooblet))
            {
                return;
            }
            poss.Remove(type);
            if (poss.Count == 0)
            {
                BeginNewJob(ooblet, OobletJobType.wander);
                return;
            }
            type = poss[Random.Range(0, poss.Count)];
            BeginNewJob(ooblet, type);
        }

        if (HasJob(ooblet) == false)
        {
            BeginNewJob(ooblet, OobletJobType.wander);
        }

    }

    /// <summary>
    /// Sets a travel deadline 5 units from now and moves the job into the moving state.
    /// </summary>
    static void State_Chosen(OobletStats ooblet)
    {
        ooblet.job.journeyEndMin = OobletsTime.Now();
        int journeyDurationMin = 5;
        OobletJobType jobtype = ooblet.job.jobType;
        ooblet.job.jobState = OobletJobState.moving;
        ooblet.job.journeyEndMin.OffsetBy(journeyDurationMin);
    }

    /// <summary>
    /// The state only advances on the timer while the ooblet has no in-world object; while an
    /// in-world object exists, this method leaves the state at moving.
    /// </summary>
    static void State_Moving(OobletStats ooblet)
    {
        if (ooblet.oobletInWorld == null)
        {
            if (ooblet.job.journeyEndMin.HasPassed())
            {
                ooblet.job.jobState = OobletJobState.at;
            }
        }
    }


    /// <summary>
    /// Each Begin method either claims a tile through BeginJob or returns without setting a job.
    /// goToCoop and any type not listed here set nothing, which State_Choose treats as a failed
    /// try.
    /// </summary>
    static void BeginNewJob(OobletStats ooblet, OobletJobType jobType)
    {
        switch (jobType)
        {
            case OobletJobType.weed: BeginWeed(ooblet); return;
            case OobletJobType.smash: BeginSmash(ooblet); return;
            case OobletJobType.dance: BeginDance(ooblet); return;
            case OobletJobType.wander: BeginWander(ooblet); return;
            case OobletJobType.sleep: BeginSleep(ooblet); return;
            case OobletJobType.goToCoop: BeginGoToCoop(ooblet); return;
            case OobletJobType.water: BeginWater(ooblet); return;
            case OobletJobType.harvest: BeginHarvest(ooblet); return;
            case OobletJobType.till: BeginTill(ooblet); return;
            case OobletJobType.plant: BeginPlant(ooblet); return;
            case OobletJobType.process: BeginProcess(ooblet); return;
            case OobletJobType.process_wait: BeginProcessWait(ooblet); return;
        }
    }

    /// <summary>
    /// The array is indexed by the enum's integer value, so workDone needs one entry per job type.
    /// </summary>
    static int WorkDone(OobletStats ooblet, OobletJobType workType)
    {
        return ooblet.workDone[(int)workType];
    }
    /// <summary>
    /// Returns the fixed value 1000 for every ooblet and work type.
    /// </summary>
    static int WorkCap(OobletStats ooblet, OobletJobType workType)
    {
        int capTotal = 1000;
        return capTotal;
    }

    /// <summary>
    /// Only the coop's nearby tiles are searched, and the tile FindTile_FromThese returns for the
    /// predicate is claimed. A null result means BeginJob returns with no job.
    /// </summary>
    static void BeginHarvest(OobletStats ooblet)
    {
        TileData[] nearby = ooblet.MyCoop().NearbyTiles();
        TileData tile = TileManager.I().FindTile_FromThese(TileIsGrownCropAndNullJob, nearby);
        BeginJob(ooblet, tile, OobletJobType.harvest);
    }
    /// <summary>
    /// Tilling needs seeds in the coop, the same condition planting checks.
    /// </summary>
    static void BeginTill(OobletStats ooblet)
    {
        if (ooblet.MyCoop().HasSeeds() == false)
        {
            return;
        }
        TileData[] nearby = ooblet.MyCoop().NearbyTiles();
        TileData tile = TileManager.I().FindTile_FromThese(TileIsTillableAndNullJob, nearby);
        BeginJob(ooblet, tile, OobletJobType.till);
    }
    static void BeginPlant(OobletStats ooblet)
    {
        if (ooblet.MyCoop().HasSeeds() == false)
        {
            return;
        }
        TileData[] nearby = ooblet.MyCoop().NearbyTiles();
        TileData tile = TileManager.I().FindTile_FromThese(TileIsPlantableAndNullJob, nearby);
        BeginJob(ooblet, tile, OobletJobType.plant);
    }
    static void BeginSmash(OobletStats ooblet)
    {
        TileData[] nearby = ooblet.MyCoop().NearbyTiles();
        TileData tile = TileManager.I().FindTile_FromThese(TileContainsWildObstacleAndNullJob, nearby);
        BeginJob(ooblet, tile, OobletJobType.smash);
    }
    static void BeginWater(OobletStats ooblet)
    {
        TileData[] nearby = ooblet.MyCoop().NearbyTiles();
        TileData tile = TileManager.I().FindTile_FromThese(TileIsCropDryAndNullJob, nearby);
        BeginJob(ooblet, tile, OobletJobType.water);
    }
    static void BeginWeed(OobletStats ooblet)
    {
        TileData[] nearby = ooblet.MyCoop().NearbyTiles();
        TileData tile = TileManager.I().FindTile_FromThese(TileIsWeedyAndNullJob, nearby);
        BeginJob(ooblet, tile, OobletJobType.weed);
    }



    /// <summary>
    /// Needs input in the coop. The first nearby tile becomes the job location without the NullJob
    /// check that the tile-searching jobs use.
    /// </summary>
    static void BeginProcess(OobletStats ooblet)
    {
        if (ooblet.MyCoop().InputEmpty())
        {
            return;
        }
        TileData[] nearby = ooblet.MyCoop().NearbyTiles();
        if (nearby == null || nearby.Length == 0)
        {
            return;
        }
        BeginJob(ooblet, nearby[0], OobletJobType.process);
    }
    /// <summary>
    /// The mirror of BeginProcess: it only starts when the coop's input is empty.
    /// </summary>
    static void BeginProcessWait(OobletStats ooblet)
    {
        if (!ooblet.MyCoop().InputEmpty())
        {
            return;
        }
        TileData[] nearby = ooblet.MyCoop().NearbyTiles();
        if (nearby == null || nearby.Length == 0)
        {
            return;
        }
        BeginJob(ooblet, nearby[0], OobletJobType.process_wait);
    }


    /// <summary>
    /// Unlike the other jobs, this searches through TileManager.FindTile instead of the coop's
    /// nearby tiles, looking for a free disco tile.
    /// </summary>
    static void BeginDance(OobletStats ooblet)
    {
        TileData tile = TileManager.I().FindTile(TileIsDiscoAndNullJob);
        BeginJob(ooblet, tile, OobletJobType.dance);
    }

    static void BeginWander(OobletStats ooblet)
    {
        TileData[] nearby = ooblet.MyCoop().NearbyTiles();
        TileData tile = TileManager.I().FindTile_FromThese(TileIsNotObstacleAndNullJob, nearby);
        BeginJob(ooblet, tile, OobletJobType.wander);
    }

    /// <summary>
    /// Passes a null tile, so BeginJob returns at once and no sleep job is created.
    /// </summary>
    static void BeginSleep(OobletStats ooblet)
    {
        TileData tile = null;
        BeginJob(ooblet, tile, OobletJobType.sleep);
    }

    static void BeginGoToCoop(OobletStats ooblet)
    {
    }


    /// <summary>
    /// Accepting null lets callers pass search results straight in. The new job starts in the
    /// chosen state and is linked both ways. The tile-to-job link is what the NullJob predicates
    /// read and what ClearJob undoes.
    /// </summary>
    static void BeginJob(OobletStats ooblet, TileData tile, OobletJobType jobType)
    {
        if (tile == null)
        {
            return;
        }
        bool alreadyInWorld = ooblet.oobletInWorld != null;
        ooblet.job = new OobletJob();
        ooblet.job.belongsTo = ooblet;
        ooblet.job.jobType = jobType;
        ooblet.job.jobState = OobletJobState.chosen;
        ooblet.job.jobLocation_tile = tile;
        tile.oobletJobOnThisTile = ooblet.job;
    }

    /// <summary>
    /// Only an in-world ooblet is animated. It plays a work sound when a WorkOoblet is present,
    /// plays the happy animation, and turns to face the job tile.
    /// </summary>
    static void AnimateFinishJob(OobletStats ooblet, Vector3 look)
    {
        if (ooblet.oobletInWorld == null)
        {
            return;
        }
            WorkOoblet wo = ooblet.oobletInWorld.GetComponent<WorkOoblet>();
        if (wo != null)
        {
            wo.RandAudio();
        }
        ooblet.OC().PlayHappy();
        ooblet.OC().transform.LookAt(look);
    }

    /// <summary>
    /// This reads the tile position first, so it relies on the non-null tile set by BeginJob.
    /// Wander, sleep, process and process_wait have no effect here. Setting done defers the tile
    /// release to the next TickWork.
    /// </summary>
    static void FinishJob(OobletStats ooblet)
    {
        OobletJobType jobType = ooblet.job.jobType;
        AnimateFinishJob(ooblet, ooblet.job.jobLocation_tile.position);
        switch (jobType)
        {
            case OobletJobType.harvest: FinishHarvest(ooblet.job.jobLocation_tile); break;
            case OobletJobType.weed: FinishWeedy(ooblet.job.jobLocation_tile); break;
            case OobletJobType.smash: Debug.Log("<color=yellow><b>finish smash</b></color>"); FinishSmash(ooblet.job.jobLocation_tile); break;
            case OobletJobType.dance: FinishDance(ooblet); break;
            case OobletJobType.water: FinishWater(ooblet.job.jobLocation_tile); break;
            case OobletJobType.plant: FinishPlant(ooblet.job.jobLocation_tile, ooblet); break;
            case OobletJobType.till: FinishTill(ooblet.job.jobLocation_tile); break;
        }
        ooblet.job.jobState = OobletJobState.done;
    }



    static void FinishWater(TileData tile)
    {
        if (tile == null)
        {
            return;
        }
        tile.FarmData().Water(false, true, false);
    }

    static void FinishTill(TileData tile)
    {
        if (tile == null)
        {
            return;
        }
        tile.FarmData().Till(null);
    }


    /// <summary>
    /// Seeds are re-checked because the coop's stock may have changed since the job began. The
    /// first assigned slot with an item and an amount of at least 1 is used, and it is decremented
    /// only if planting succeeds. For example, with the slots {null,5}, {A,0} and {B,3}, B is used
    /// and drops to 2.
    /// </summary>
    static void FinishPlant(TileData tile, OobletStats ooblet)
    {
        if (tile == null || ooblet == null || ooblet.MyCoop() == null || ooblet.MyCoop().HasSeeds() == false)
        {
            return;
        }
        TileObject_Furniture coop = ooblet.MyCoop();
        ItemLibrary.ItemAndAmount seedType = null;
        for (int i = 0; i < coop.oobcoop_assignedSeeds.Length; i++)
        {
            if (coop.oobcoop_assignedSeeds[i].itm == null)
            {
                continue;
            }
            if (coop.oobcoop_assignedSeeds[i].amount < 1)
            {
                continue;
            }
            seedType = coop.oobcoop_assignedSeeds[i];
            break;
        }
        bool planted = tile.FarmData().PlantSeed_Simple(seedType.itm as SeedItem);
        if (planted)
        {
            seedType.amount--;
        }
    }

    static void FinishDance(OobletStats ooblet)
    {
    }
    static void FinishHarvest(TileData tile)
    {
        if (tile == null)
        {
            return;
        }

        tile.FarmData().Harvest_Drop();
    }
    static void FinishWeedy(TileData tile)
    {
        if (tile == null)
        {
            return;
        }
        tile.BecomeNotWeedy();
    }

    static void FinishSmash(TileData tile)
    {
        if (tile == null)
        {
            return;
        }
        tile.FurnitureData().SnapBranchOrRock_JobSystem();
    }





    /// <summary>
    /// A tile qualifies only with farm status, farm data and a grown crop. Crops tagged oobletBulb
    /// are excluded, so harvest jobs pass them by.
    /// </summary>
    public static bool TileIsGrownCrop(TileData tile)
    {
        if (tile == null)
        {
            return false;
        }
        if (tile.status != TileStatus.farm)
        {
            return false;
        }
        if (tile.FarmData() == null)
        {
            return false;
        }
        if (tile.FarmData().CropIsGrown() == false)
        {
            return false;
        }
        if (tile.FarmData().crop.cropTag == WorldItemManager.CropTag.oobletBulb)
        {
            return false;
        }
        return true;
    }
    public static bool TileIsGrownCropAndNullJob(TileData tile)
    {
        return TileIsGrownCrop(tile) && TileIsNullJob(tile);
    }

    /// <summary>
    /// This reads the tile without a null check. In the AndNullJob combinations it comes after a
    /// check that rejects null, and &amp;&amp; short-circuits before reaching it.
    /// </summary>
    public static bool TileIsNullJob(TileData tile)
    {
        return OobletJob.IsNull(tile.oobletJobOnThisTile);
    }
    public static bool TileHasJob(TileData tile)
    {

        return TileIsNullJob(tile) == false;

    }

    static bool TileIsWeedy(TileData tile)
    {
        return tile.IsWeedy();
    }
    /// <summary>
    /// A tile counts as dry when it is a planted farm tile with wetness below 60. A wetness of 59
    /// is dry, and 60 or more is skipped.
    /// </summary>
    static bool TileIsCropDry(TileData tile)
    {
        if (tile == null)
        {
            return false;
        }
        if (tile.status != TileStatus.farm)
        {
            return false;
        }
        if (tile.FarmData() == null)
        {
            return false;
        }
        if (tile.FarmData().cropPlanted == false)
        {
            return false;
        }
        if (tile.FarmData().wetness >= 60)
        {
            return false;
        }
        return true;
    }
    static bool TileIsWeedyAndNullJob(TileData tile)
    {
        return TileIsWeedy(tile) && TileIsNullJob(tile);
    }
    static bool TileIsCropDryAndNullJob(TileData tile)
    {
        return TileIsCropDry(tile) && TileIsNullJob(tile);
    }
    static bool TileContainsWildObstacleAndNullJob(TileData tile)
    {
        return TileContainsWildObstacle(tile) && TileIsNullJob(tile);
    }
    /// <summary>
    /// Only furniture whose item is tagged farmBranch or farmRock counts as a wild obstacle.
    /// </summary>
    static bool TileContainsWildObstacle(TileData tile)
    {
        if (tile.status == TileStatus.furniture && tile.FurnitureData().item != null)
        {
            if (tile.FurnitureData().item.IsTaggedAs(ItemTag.farmBranch) || tile.FurnitureData().item.IsTaggedAs(ItemTag.farmRock))
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// A tile matches when its furniture item's referenceUUID equals one fixed value.
    /// </summary>
    static bool TileIsDiscoTile(TileData tile)
    {
        if (tile.status == TileStatus.furniture && tile.FurnitureData().item != null)
        {
            if (tile.FurnitureData().item.referenceUUID == "12efe3c4c4b1275409813c74a88386c7")
            {
                return true;
            }
        }
        return false;
    }
    static bool TileIsDiscoAndNullJob(TileData tile)
    {
        return TileIsDiscoTile(tile) && TileIsNullJob(tile);
    }
    /// <summary>
    /// Also limits results to the playerFarm scene. Both wander and till build on this predicate.
    /// </summary>
    static bool TileIsNotObstacleAndNullJob(TileData tile)
    {
        return TileIsObstacle(tile) == false && TileIsNullJob(tile) && tile.scene == SceneTag.playerFarm;
    }
    /// <summary>
    /// Weedy tiles are excluded so that they are left to weed jobs.
    /// </summary>
    static bool TileIsTillableAndNullJob(TileData tile)
    {
        return TileIsNotObstacleAndNullJob(tile) && TileIsTillable(tile) && TileIsWeedy(tile) == false;
    }
    static bool TileIsPlantableAndNullJob(TileData tile)
    {
        return TileIsNotFurniture(tile) && TileIsTilledAndUnplanted(tile) && TileIsNullJob(tile);
    }

    /// <summary>
    /// Furniture tiles are rejected. Farm or empty tiles qualify unless their farm data shows them
    /// planted or already tilled, and a tile with no farm data counts as tillable. Any other status
    /// is rejected.
    /// </summary>
    static bool TileIsTillable(TileData tile)
    {
        if (tile == null)
        {
            return false;
        }
        if (tile.status == TileStatus.furniture)
        {
            return false;
        }
        if (tile.status == TileStatus.farm || tile.status == TileStatus.empty)
        {
            if (tile.FarmData() != null)
            {
                if (tile.FarmData().cropPlanted == true || tile.FarmData().tilled == true)
                {
                    return false;
                }
            }
            return true;
        }
        return false;
    }
    static bool TileIsTilledAndUnplanted(TileData tile)
    {
        if (tile == null)
        {
            return false;
        }
        if (tile.status != TileStatus.farm)
        {
            return false;
        }
        if (tile.FarmData() == null)
        {
            return false;
        }
        if (tile.FarmData().cropPlanted == true)
        {
            return false;
        }
        if (tile.FarmData().tilled == false)
        {
            return false;
        }
        return true;
    }
    static bool TileIsNotFurniture(TileData tile)
    {
        return tile.status != TileStatus.furniture;
    }

    /// <summary>
    /// Only furniture whose item has isObstacle set counts; farm and empty tiles never do.
    /// </summary>
    static bool TileIsObstacle(TileData tile)
    {
        if (tile.status == TileStatus.furniture && tile.FurnitureData().item != null)
        {
            if (tile.FurnitureData().item.isObstacle)
            {
                return true;
            }
        }
        return false;
    }
}
