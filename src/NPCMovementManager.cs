/*
 * Moves NPCs to named interaction hooks through coroutines run on a singleton component that is
 * created on first use. Each NPC then gets attached to its hook and set to standing. NpcsRunAway
 * starts runs 0.25 seconds apart without waiting for anyone to arrive. MultiCharactersRun starts
 * all runs at once and waits until every one has finished. Each run clears the NPC's stand point,
 * walks toward the hook and polls every frame until it arrives.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class NPCMovementManager : MonoBehaviour {
    private static NPCMovementManager instance;

    public static NPCMovementManager I() {
        // Unity's overloaded null check also treats a destroyed instance as null, so a new host
        // GameObject replaces it.
        if (instance == null) instance = new GameObject().AddComponent<NPCMovementManager>();
        return instance;
    }

    public IEnumerator NpcsRunAway(NPCName[] npcs, string hook, GameObject hookRoot) {
        for (int i = 0; i < npcs.Length; i++) {
            StartCoroutine(NPCRunIn(npcs[i], hook, true, hookRoot));
            yield return new WaitForSeconds(0.25f);
        }
        // For three NPCs this coroutine lasts 3 × 0.25 + 0.5 = 1.25 seconds, even if the runs are
        // still going.
        yield return new WaitForSeconds(0.50f);
    }

    public IEnumerator MultiCharactersRun(NPCName[] npcs, string[] hooks, GameObject hookRoot) {
        IEnumerator[] coroutines = new IEnumerator[npcs.Length];
        for (int i = 0; i < coroutines.Length; i++) {
            // Hooks are paired with NPCs by index, so hooks must have at least as many entries as
            // npcs.
            coroutines[i] = NPCRunIn(npcs[i], hooks[i], true, hookRoot);
        }

        CoroutineHelper[] helpers = CoroutineHelper.InitArr(coroutines);
        while (!CoroutineHelper.HelpersDone(helpers)) {
            yield return null;
        }
    }

    public IEnumerator NPCRunIn(NPCName npc, string hook, bool run, GameObject hookRoot = null) {
        InteractionHook hk = NewCutsceneSystem.HookFromPrefab(hook, hookRoot);
        NPCController npcc = NPCController.Get(npc);
        NPCStatus.Get(npc).standPoint = null;
        npcc.WalkToHere(hk.transform, run);
        while (!npcc.ReachedTarget()) {
            yield return null;
        }
        // Snapping is off because the NPC has already walked to the hook.
        HookUsingJustInteractionHook(hk, npc, false);
    }

    public static void HookUsingJustInteractionHook(InteractionHook hk, NPCName npc, bool snap = true) {
        WorldEventChain.ManuallyHookNPC(new SceneInfo.StandPoint { name = hk.gameObject.name, loggedHook_special = hk }, npc, snap);
        if (NPCController.Get(npc) != null) {
            NPCController.Get(npc).SwitchState(NPCController.BehaviourType.standing);
        }
    }
}
