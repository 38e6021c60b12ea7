// Stand-in for ZestKit's hidden tween driver: a kept-alive MonoBehaviour that advances the running tweens each frame.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Prime31.ZestKit
{
	public class ZestKitRunner : MonoBehaviour
	{
		readonly List<ITweenable> tweens = new List<ITweenable>();

		internal void add(ITweenable tween)
		{
			if (!tweens.Contains(tween))
				tweens.Add(tween);
		}

		internal void remove(ITweenable tween)
		{
			tweens.Remove(tween);
		}

		internal void stopTweensOn(object target, bool bringToCompletion)
		{
			foreach (ITweenable t in tweens.ToArray())
				if (t is ITweenControl c && ReferenceEquals(c.getTargetObject(), target))
					t.stop(bringToCompletion);
		}

		void Awake()
		{
			SceneManager.sceneLoaded += OnSceneLoaded;
		}

		void OnDestroy()
		{
			SceneManager.sceneLoaded -= OnSceneLoaded;
		}

		void OnSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			if (ZestKit.removeAllTweensOnLevelLoad && mode == LoadSceneMode.Single)
				foreach (ITweenable t in tweens.ToArray())
					t.stop();
		}

		void Update()
		{
			foreach (ITweenable t in tweens.ToArray())
				if (t.tick())
					tweens.Remove(t);
		}
	}
}
