// Stand-in for ZestKit's settings, StopOn and the ZK* extension methods that make tweens for engine objects.
using UnityEngine;
using UnityEngine.UI;

namespace Prime31.ZestKit
{
	/// <summary>
	/// In ZestKit this class is itself the MonoBehaviour that ticks tweens, but here it only holds
	/// settings and extension methods, and the ticking is done by a ZestKitRunner that the first
	/// started tween creates.
	/// </summary>
	public static class ZestKit
	{
		public static EaseType defaultEaseType = EaseType.QuartIn;
		public static bool removeAllTweensOnLevelLoad = false;
		// Tweens whose target was destroyed always end here; the flag is kept for callers.
		public static bool enableBabysitter = false;

		static ZestKitRunner current;

		internal static ZestKitRunner runner()
		{
			if (current == null)
			{
				GameObject go = new GameObject("ZestKit");
				Object.DontDestroyOnLoad(go);
				current = go.AddComponent<ZestKitRunner>();
			}
			return current;
		}

		internal static ZestKitRunner existingRunner() => current == null ? null : current;

		// Stops every running tween whose target is this object.
		public static void StopOn(this Component target, bool bringToCompletion = false)
		{
			ZestKitRunner r = existingRunner();
			if (r != null)
				r.stopTweensOn(target, bringToCompletion);
		}

		static ITween<float> floatTween(object owner, System.Func<float> get, System.Action<float> set, float to, float duration) =>
			new FloatTween(new PropertyTarget<float>(owner, get, set), to, duration);

		static ITween<Vector3> vector3Tween(object owner, System.Func<Vector3> get, System.Action<Vector3> set, Vector3 to, float duration) =>
			new Vector3Tween(new PropertyTarget<Vector3>(owner, get, set), to, duration);

		static ITween<Quaternion> quaternionTween(object owner, System.Func<Quaternion> get, System.Action<Quaternion> set, Quaternion to, float duration) =>
			new QuaternionTween(new PropertyTarget<Quaternion>(owner, get, set), to, duration);

		static ITween<Color> colorTween(object owner, System.Func<Color> get, System.Action<Color> set, Color to, float duration) =>
			new ColorTween(new PropertyTarget<Color>(owner, get, set), to, duration);

		public static ITween<Vector3> ZKpositionTo(this Transform self, Vector3 to, float duration = 0.3f) =>
			vector3Tween(self, () => self.position, v => self.position = v, to, duration);

		public static ITween<Vector3> ZKlocalPositionTo(this Transform self, Vector3 to, float duration = 0.3f) =>
			vector3Tween(self, () => self.localPosition, v => self.localPosition = v, to, duration);

		public static ITween<Vector3> ZKlocalScaleTo(this Transform self, Vector3 to, float duration = 0.3f) =>
			vector3Tween(self, () => self.localScale, v => self.localScale = v, to, duration);

		public static ITween<Vector3> ZKlocalEulersTo(this Transform self, Vector3 to, float duration = 0.3f) =>
			vector3Tween(self, () => self.localEulerAngles, v => self.localEulerAngles = v, to, duration);

		public static ITween<Quaternion> ZKlocalRotationTo(this Transform self, Quaternion to, float duration = 0.3f) =>
			quaternionTween(self, () => self.localRotation, v => self.localRotation = v, to, duration);

		public static ITween<Quaternion> ZKrotationTo(this Transform self, Quaternion to, float duration = 0.3f) =>
			quaternionTween(self, () => self.rotation, v => self.rotation = v, to, duration);

		public static ITween<Vector2> ZKanchoredPositionTo(this RectTransform self, Vector2 to, float duration = 0.3f) =>
			new Vector2Tween(new PropertyTarget<Vector2>(self, () => self.anchoredPosition, v => self.anchoredPosition = v), to, duration);

		public static ITween<float> ZKalphaTo(this CanvasGroup self, float to, float duration = 0.3f) =>
			floatTween(self, () => self.alpha, v => self.alpha = v, to, duration);

		public static ITween<float> ZKalphaTo(this Graphic self, float to, float duration = 0.3f) =>
			floatTween(self, () => self.color.a, v => { Color c = self.color; c.a = v; self.color = c; }, to, duration);

		public static ITween<Color> ZKcolorTo(this Graphic self, Color to, float duration = 0.3f) =>
			colorTween(self, () => self.color, v => self.color = v, to, duration);

		public static ITween<Color> ZKcolorTo(this Material self, Color to, float duration = 0.3f, string propertyName = "_Color") =>
			colorTween(self, () => self.GetColor(propertyName), v => self.SetColor(propertyName, v), to, duration);

		public static ITween<float> ZKvolumeTo(this AudioSource self, float to, float duration = 0.3f) =>
			floatTween(self, () => self.volume, v => self.volume = v, to, duration);
	}
}
