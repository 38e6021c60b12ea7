// Stand-in plumbing: a hidden object whose Update advances the engine parts that move on their own (NavMeshAgent, PlayableDirector, an Animator's clip events).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal sealed class ModuleTicker : MonoBehaviour
    {
        static ModuleTicker instance;
        static readonly List<Action> tickers = new List<Action>();

        // Registers a per-frame step once; makes sure the hidden object exists.
        internal static void Ensure(Action tick)
        {
            if (!tickers.Contains(tick)) tickers.Add(tick);
            if (!instance)
            {
                var go = new GameObject("~ModuleTicker") { hideFlags = HideFlags.HideAndDontSave };
                DontDestroyOnLoad(go);
                instance = go.AddComponent<ModuleTicker>();
            }
        }

        void Update() { foreach (var t in tickers.ToArray()) t(); }
    }
}
