/*
 * Maps each ooblet species to an optional replacement animation clip, returning the shared source
 * clip when a species has no override.
 */
using UnityEngine;

public class OobAnimationOverrideCollection : ScriptableObject
{
	public OobletSpeciesData.RigType rigType;

	public AnimationClip src;
	public AnimationClip[] overrides_species;
	public bool[] overrideWhom;

	public AnimationClip GetOverride(OobletSpecies species)
	{
		var over = HelperMonkey.SafeFetch((int)species, overrides_species);

		if (over == null) return src;
		return over;
	}
}
