using UnityEngine;

public class ShaderWarmup : MonoBehaviour
{
	// Warmup Recommendations from: https://docs.unity3d.com/Manual/SL-ShaderPerformance.html
	// and https://docs.unity3d.com/ScriptReference/ShaderVariantCollection.WarmUp.html

	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
	static void Initialize()
	{
		// Runs before the first scene loads; if the collection is missing from Resources nothing
		// is warmed up.
		ShaderVariantCollection variantCollection = Resources.Load<ShaderVariantCollection>("ShaderCollection-Mobile");
		// Assuming that the collection is available
		if (variantCollection && !variantCollection.isWarmedUp)
		{
			variantCollection.WarmUp();
		}
	}
}
