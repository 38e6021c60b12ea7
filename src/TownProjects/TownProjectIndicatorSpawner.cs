/*
 * Keeps one floating indicator above an NPC or an object while a chosen town project is in a
 * matching status. Start spawns it at the parent NPC's head or at this transform. Each frame,
 * Update spawns, destroys or replaces it so it follows both the project's status and the state's
 * current custom indicator prefab. Go records which prefab it used so that Update can detect a
 * change.
 */
namespace TownProjects {
    using System.Collections.Generic;
    using UnityEngine;

    public class TownProjectIndicatorSpawner : MonoBehaviour {
        public string type = "npc";
        public TownProjectTag townProject;
        public float dist = 1.3f;

        public bool useConditions = false;
        public bool inverseConditions = false;
        public List<TownProjectStatus> conditions;
        public float angle = 0f;

        GameObject spawnedIndicator;
        GameObject lastSpawnedPrefab;

        void Start() {
            if (ShouldIndicate(townProject)) {
                switch (type) {
                    case "npc":
                        Go_NPC(GetComponentInParent<NPCController>(), townProject);
                        break;
                    default:
                        Go(transform, townProject);
                        break;
                }
            }
        }

        private void Update() {
            bool shouldIndicate = ShouldIndicate(townProject);
            // Relies on Unity's overloaded null check, which treats a destroyed indicator as null.
            bool didIndicate = spawnedIndicator != null;

            if (shouldIndicate != didIndicate) {
                if (shouldIndicate) {
                    // Respawns here always anchor to this object's transform, even when type is
                    // npc.
                    Go(transform, townProject);
                } else {
                    Destroy(spawnedIndicator);
                }
            } else if (shouldIndicate) { // check for indicator change
                GameObject newIndictor = Indicator(townProject);
                // Prefabs are compared by reference, so a different prefab from the state replaces
                // the existing indicator.
                if (lastSpawnedPrefab != newIndictor) {
                    Destroy(spawnedIndicator);
                    Go(transform, townProject);
                }
            }
        }

        public bool ShouldIndicate(TownProjectTag tag) {
            // The indicator is hidden only when the game is out of its normal state and no
            // task-initiate UI is open; either one being true lets the status check run.
            if (!GameManager.I().InNormalState() &&
                UI_TinstleTaskInitiate.instance == null
            ) return false;

            TownProjectStatus tbd = WorldManager.I().townProjects[(int)tag].Status;
            // With conditions on, any listed status shows the indicator; otherwise only active and
            // activeSeen do.
            if (useConditions) return conditions.Contains(tbd);
            return tbd == TownProjectStatus.active || tbd == TownProjectStatus.activeSeen;
        }

        public void Go_NPC(NPCController npc, TownProjectTag townProjectTag) {
            Go(npc.head, townProjectTag);
        }

        public void Go(Transform target, TownProjectTag townProjectTag) {
            GameObject prefab = Indicator(townProjectTag);
            spawnedIndicator = Instantiate(prefab);
            // The prefab must carry a TownProjectIndicator component, otherwise GetComponent
            // returns null and the Init call throws.
            spawnedIndicator.GetComponent<TownProjectIndicator>().Init(target, townProjectTag, dist);
            this.lastSpawnedPrefab = prefab;
        }

        public GameObject Indicator(TownProjectTag tp) {
            return TownProjectState.Get(tp, true).EV().CustomIndicator();
        }
    }
}
