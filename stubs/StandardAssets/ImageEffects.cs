// Stand-in for the legacy Standard Assets image effects (UnityStandardAssets.ImageEffects): camera components that hold their settings; nothing is drawn.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class GlobalFog : MonoBehaviour
	{
		public float height = 1.0f;
	}

	public class BlurOptimized : MonoBehaviour
	{
		public Shader blurShader;
	}

	public class ColorCorrectionRamp : MonoBehaviour
	{
		public Texture textureRamp;
	}
}
