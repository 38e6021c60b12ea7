//all info needed to respawn a random tree herd
using UnityEngine;


[System.Serializable]
public class HerdLog : SaveableClass
{

    public string herdName;
    public OobletStats[] ooblets;
    public const bool poofInsteadOfRun = true; //if this is false, then the ooblets run back to their scene but don't disappear immediately
    public bool defeated;
    public int herdIndex = -1;
    public SceneTag sceneIExistIn;
    public int radiusGrp;
    public OobletStats[] battleParticipants;
    
    
    public int battleSize = -1;

    public void RadiiChanged()
    {
        // Herders exist only in the herd's own scene; elsewhere there is nothing to retarget.
        if (GameManager.I().WhatSceneAreWeIn() != sceneIExistIn) return;
        for (int i = 0; i < ooblets.Length; i++)
        {
            var os = ooblets[i];
            if (os != null && os.oobletInWorld != null)
            {
                var sh = os.oobletInWorld.GetComponent<SimpleHerder>();
                if (sh != null)
                {
                    sh.EnterState(SimpleHerder.State.needTarget);
                }
            }
        }
    }

    public void AllRunHomeBecauseDefeatedOrDayIsOver()
    {
        // Set before the null check so that even an empty herd is marked and will not respawn.
        defeated = true;

        if (ooblets == null) return;
        
        for (int i = 0; i < ooblets.Length; i++)
        {
            var os = ooblets[i];
            if(os == null || os.OC() == null) continue;
            if(poofInsteadOfRun) os.OC().PoofDestroy();
        }
    }
    
    public void ForceRespawn()
    {
        //destroy any current gameobjects, then spawn the herd again
        for (int i = 0; i < ooblets.Length; i++)
        {
            var os = ooblets[i];

            // Clearing dead here matters because ForceSpawn aborts the whole spawn on any dead
            // member.
            if(os.dead == true) os.dead = false;

            os.level = 3;

            if (os.oobletInWorld != null)
            {
                GameObject.Destroy(os.oobletInWorld);
                os.oobletInWorld = null;
            }
        }

        defeated = false;
        // Event chain herds skip the checks in Spawn, which would refuse them, so they go straight
        // to ForceSpawn.
        OobletHerdData srcHerd = SceneInfo.Get(sceneIExistIn).OobletHerd(herdIndex);
        if (srcHerd.isEventChainHerd)
        {
            ForceSpawn(srcHerd);
        }
        else
        {
            Spawn(srcHerd);
        }
    }

    public void ForceSpawn(OobletHerdData srcHerd)
    {
        if (herdIndex == -1)
        {
            return;
        }

        SimpleHerder returnOne = null;
        for (int i = 0; i < ooblets.Length; i++)
        {
            OobletStats os = ooblets[i];

            // Returning here leaves earlier members already spawned and skips SetupInteractor on
            // the first one.
            if (os.dead == true)
            {
                Debug.Log("something is wrong");
                return; //abort spawn process if herd is dead, they should despawn.
            }

            var randomSpawnPosition = HelperMonkey.GetRandomPositionInsideRadii(new[] { SceneInfo.Get(sceneIExistIn).wanderRadii[radiusGrp] });
            GameObject g = os.oobletType.SpawnOoblet(os, randomSpawnPosition, Quaternion.identity);

            //if that oobletObject is a herd mate, destroy the herd mate on it and hand it a new one instead.
            SimpleHerder simpleHerder = BecomeSimpleHerder(g, os.oobletType.species, srcHerd);

            //hand the herd mate the information it needs to live its life.
            simpleHerder.Init(i, this, srcHerd);

            if (i == 0) returnOne = simpleHerder;
        }
        // Only the first herder gets the interactor; this assumes the herd has at least one
        // member.
        returnOne.SetupInteractor();
        
    }

    public bool IsSpawned()
    {
        // Whether member 0 has a live object stands for the whole herd being spawned.
        return (ooblets != null && ooblets.Length > 0 && ooblets[0] != null && ooblets[0].oobletInWorld != null);
    }

    //Stats from the HerdLog generate the ooblets and place them in the correct radii
    public void Spawn(OobletHerdData srcHerd)
    {
        if(IsSpawned()) return;
        
        if (herdIndex == -1)
        {
            return;
        }

        if (srcHerd.isEventChainHerd)
        {
            //no spawn - wait for tutorial scripts to launch it
            return;
        }

        // Defeated is set by AllRunHomeBecauseDefeatedOrDayIsOver and blocks every later Spawn;
        // only ForceRespawn brings the herd back.
        if (defeated)
        {
            //increasing time skip means that we need to not respawn ooblets of defeated herds.
            return;
        }
        
        
        ForceSpawn(srcHerd);
    }


    private SimpleHerder BecomeSimpleHerder(GameObject ooblet, OobletSpecies species, OobletHerdData srcHerd)
    {
        return ooblet.GetComponent<OobletController>().BecomeOobletOfType<SimpleHerder>();
    }

    /// <summary>
    /// The first call fixes the lineup in battleParticipants and later calls return the same array,
    /// so srcOoblet is ignored once it is filled.
    /// </summary>
    public OobletStats[] GetBattleOpponents(OobletStats srcOoblet)
    {
        //determine the herd battle participants once and then lock them in
        if (battleParticipants == null || battleParticipants.Length == 0)
        {
            int numberOfParticipants = BattlePlan.NumberOfParticipants(NPCName.nobody, this);
            bool diffSpecies = HelperMonkey.PercentBasedChance(50);
            battleParticipants = new OobletStats[numberOfParticipants];
            
            //its my ooblet, and other ooblets are level one, and its a coin toss whether they're the same species or not
            battleParticipants = new OobletStats[numberOfParticipants];
            battleParticipants[0] = srcOoblet;
            // Slot 0 is always the source ooblet; every other slot is a new level 1 ooblet.
            for (int i = 1; i < numberOfParticipants; i++)
            {
                var friend = OobletSpecies.none;

                //coin flip done above indicates which type of ooblet we're working with.
                if (diffSpecies == false)
                {
                    //pick random friend
                    friend = BattlePlan.GetRandomFriendOf(srcOoblet.oobletType.species);
                }
                
                // With a 50% chance all helpers share the source species; otherwise each picks a
                // random friend and falls back to the source species when none is found.
                if(diffSpecies == true || friend == OobletSpecies.none)
                {
                    friend = srcOoblet.oobletType.species;
                }
                
                //create the ooblet
                OobletStats newO = OobletLibrary.Get().GetRandomStarterMobletStats(friend, true, false);
                battleParticipants[i] = newO;
                battleParticipants[i].level = 1;
            }
        }
        
        return battleParticipants;
    }

    public SimpleHerder GetChallenger()
    {
        OobletStats first = HelperMonkey.SafeFetch(0, ooblets);
        if (first != null && first.oobletInWorld != null && first.oobletInWorld.GetComponent<SimpleHerder>() != null)
        {
            return first.oobletInWorld.GetComponent<SimpleHerder>();
        }

        return null;
    }

    public SimpleHerder[] GetAllHerders()
    {
        // The result matches ooblets by index; members with no spawned object leave a null entry.
        SimpleHerder[] herders = new SimpleHerder[ooblets.Length];
        for (int i = 0; i < herders.Length; i++)
        {
            if(ooblets[i] == null) continue;
            if (ooblets[i].oobletInWorld == null) continue;
            herders[i] = ooblets[i].oobletInWorld.GetComponent<SimpleHerder>();
        }
        return herders;
    }
    

    
    public void ForceGleamy()
    {
        for (int i = 0; i < ooblets.Length; i++)
        {
            ooblets[i].RandomizeVariation(true, false);
        }
    }
    
    

    //save functions
    public int savedIndex { get; set; }
    public bool isSaved { get; set; }
    public void Save()
    {
        new OobSave.HerdLog_Save().Save(this);
    }
    
}
