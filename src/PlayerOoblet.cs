/*
 * Wraps the saved OobletStats for one of the player's ooblets, with a cached FollowBaby for its
 * in-world follower, and saves through PlayerOoblet_Save. The nested OobletJob describes a work
 * assignment (type, target tile, scene and position, state and end times) and produces status
 * lines for display. Tick advances work through OobletJobHandler, ticks accessories while
 * following, and on the daily tick grants coop XP, handles a level-up and clears petToday.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using OobSave;

[System.Serializable]
public class PlayerOoblet : SaveableClass
{

    [System.Serializable]
    public class OobletJob
    {
        public OobletJobType jobType;
        public OobletStats belongsTo;

        public TileStuff.TileData jobLocation_tile;
        public SceneTag jobLocation_scene;
        public Vector3 jobLocation_position;
        public OobletJobState jobState;
        public int offsetHelper = -1;
        public OobletsTime journeyEndMin;
        internal OobletsTime workEndMin;        
        /// <summary>
        /// A job counts as absent when it is null or its type is none, so a default job behaves
        /// like no job.
        /// </summary>
        public static bool IsNull(PlayerOoblet.OobletJob job)
        {
            return job == null || job.jobType == OobletJobType.none;
        }
        /// <summary>
        /// Reads the seed state and possible jobs only when the ooblet has a coop. With a null
        /// ooblet or no coop, the list is empty and seeds count as absent, so only the generic
        /// wander lines remain.
        /// </summary>
        static public string[] GetWorkComment(OobletStats ooblet, OobletJob job)
        {
            bool coopHasSeeds = false;
            OobletJobType jobType = OobletJobType.none;
            List<OobletJobType> possibleJobs = new List<OobletJobType>();
            if (ooblet != null)
            {
                if (ooblet.MyCoop() != null)
                {
                    coopHasSeeds = ooblet.MyCoop().HasSeeds();
                    possibleJobs = ooblet.MyCoop().PossibleJobs();
                }
            }
            if (!IsNull(job))
            {
                jobType = job.jobType;
            }
            return GetWorkComment(jobType, possibleJobs, coopHasSeeds);
        }
        /// <summary>
        /// none and wander return six generic lines plus lines that depend on the coop; smash,
        /// plant, weed and harvest return one line each; any other type returns a single empty
        /// string. For example, wander with possible jobs {plant, water} and no seeds gives 8
        /// lines.
        /// </summary>
        static public string[] GetWorkComment(OobletJobType job, List<OobletJobType> possibleJobs, bool coopHasSeeds)
        {
            switch (job)
            {
                case OobletJobType.none:
                case OobletJobType.wander:
                    {
                        var list = new List<string>();
                        list.Add("nothing to do...");
                        list.Add("just looking around");
                        list.Add("looking for a rock to smash");
                        list.Add("looking for a weed to clear");
                        list.Add("just dancin'");
                        list.Add("thinking about clouds");


                        if (possibleJobs.Contains(OobletJobType.plant))
                        {
                            if (!coopHasSeeds)
                            {
                                list.Add("there are no seeds to plant...");
                            }
                        }
                        if (possibleJobs.Contains(OobletJobType.till))
                        {
                            list.Add("looking for some ground to dig");
                        }
                        if (possibleJobs.Contains(OobletJobType.water))
                        {
                            list.Add("looking for a plant to water");
                        }


                        return list.ToArray();
                    }
                case OobletJobType.smash:
                    {
                        return new string[] { "smashing a rock" };
                    }
                case OobletJobType.plant:
                    {
                        return new string[] { "planting something" };
                    }
                case OobletJobType.weed:
                    {
                        return new string[] { "removing a weed" };
                    }
                case OobletJobType.harvest:
                    {
                        return new string[] { "harvesting a plant" };
                    }
            }
            return new string[] { "" };



        }

    }

    public enum OobletJobState
    {
        choose,
        chosen,
        moving,
        at,
        doing,
        done,
        cancel,
    }

    public OobletStats stats;
    public FollowBaby followBaby;
    /// <summary>
    /// Fetched from stats.oobletInWorld on first use and cached, so the in-world object must exist
    /// while the field is still null.
    /// </summary>
    public FollowBaby FollowBaby()
    {
        if (followBaby == null)
        {
            followBaby = stats.oobletInWorld.GetComponent<FollowBaby>();
        }
        return followBaby;
    }
    public bool petToday;

    public static bool doWorkTick;

    /// <summary>
    /// -1 is the default, and every constructor keeps or sets it.
    /// </summary>
    public int slot = -1;

    public PlayerOoblet()
    {

    }

    public PlayerOoblet(OobletStats s)
    {
        this.slot = -1; stats = s;
    }

    public PlayerOoblet(FollowBaby fb, OobletStats s)
    {
        this.slot = -1; stats = s; followBaby = fb;
    }

    /// <summary>
    /// Animation and particles play only when animate is true, and uiOoblet must then be non-null.
    /// petToday is not set here.
    /// </summary>
    public void BePet(bool animate = false, UIOoblet uiOoblet = null)
    {
        if (animate)
        {
            uiOoblet.PlayAnimation(OobletLibrary.Get().eatAnimations_perRig);
            uiOoblet.ParticleEffect(GraphicsLibrary.Get().eatEffect);
        }
    }

    /// <summary>
    /// The status is set before the instance is spawned; InstanceAsHomeBuddy does the same with
    /// atHome.
    /// </summary>
    public FollowBaby InstanceAsFollowBaby(Transform hook)
    {
        this.stats.status = OobletStats.Status.following;
        return OobletManager.I().InstanceFollowBaby(this.stats, hook);
    }

    public HomeBuddy InstanceAsHomeBuddy(Transform hook)
    {
        this.stats.status = OobletStats.Status.atHome;
        return OobletManager.I().InstanceHomeBuddy(this.stats, hook);
    }

    /// <summary>
    /// Looks up the component on each call rather than caching it.
    /// </summary>
    public OobletController OC()
    {
        return stats.oobletInWorld.GetComponent<OobletController>();
    }

    public void Tick(bool oncePerDayTick, int tickNum)
    {
        OobletJobHandler.TickWork(this.stats);
        // Outside the player farm, each tick resets the shared home-buddy count to 0.
        if (GameManager.I().WhatSceneAreWeIn() != SceneTag.playerFarm)
        {
            HomeBuddy.homeBuddiesInScene = 0;
        }

        if (this.stats.status == OobletStats.Status.following)
        {
            stats.TickAccessories();
        }

        if (oncePerDayTick)
        {
            if (this.stats.status == OobletStats.Status.oobcoop)
            {
                // An ooblet in the coop gains 20 XP per day, and the surplus carries over. For
                // example, at XP 95 with a target of 100 it reaches 115, levels up and keeps 15.
                // At most one level is gained per day.
                stats.XP += 20;
                int currentLevel = stats.level;
                int targetXPForNextLevel = stats.oobletType.XPTargetForNextMobletLevel(currentLevel);
                if (stats.XP >= targetXPForNextLevel)
                {
                    int xpexcess = stats.XP - targetXPForNextLevel;
                    stats.LevelUp();
                    stats.XP = xpexcess;
                    stats.UnlockNextMove();

                    UI_QueuedAlert.NewAlert_B("ooblet has leveled up!");

                }
            }
            // Clears the pet flag once a day whatever the status is.
            this.petToday = false;
        }
    }

    /// <summary>
    /// Counts as home when at home or when assigned to a coop or processor.
    /// </summary>
    public bool AtHome()
    {
        return (this.stats.AtHome() || this.stats.AssignedToCoopOrProcessor());
    }

    public void Save()
    {
        new PlayerOoblet_Save().Save(this);
    }

    public int savedIndex { get; set; }
    public bool isSaved { get; set; }
    
}
