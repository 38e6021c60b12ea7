/*
 * Merges every discovery library listed in the data library into one compiled instance on the
 * first Get. Their discoveries and modal mesh substitutions are concatenated in list order. The
 * compiled instance is kept in a static field, so entries added to the source arrays later are not
 * picked up.
 */
using System.Collections.Generic;
using UnityEngine;

public class DiscoveryLibrary : ScriptableObject
{

    static DiscoveryLibrary compiled;
    public RegionData.DiscoveryObject[] discoveries;
    public Mesh[] subsForModals;
    public static DiscoveryLibrary Get()
    {
        if (compiled == null) {Compile();}
        return compiled;
    }

    static void Compile()
    {
        compiled = ScriptableObject.CreateInstance<DiscoveryLibrary>();
        List<RegionData.DiscoveryObject> disc = new List<RegionData.DiscoveryObject>();
        List<Mesh> meshes = new List<Mesh>();
        foreach (DiscoveryLibrary d in DataLibrary.Get().discoveryLibraries)
        {
            foreach (RegionData.DiscoveryObject obj in d.discoveries) {disc.Add(obj);}
            // GetSub reads the merged array two entries at a time. Pairs therefore stay aligned
            // only if each source library contributes an even count.
            foreach (Mesh obj in d.subsForModals) {meshes.Add(obj);}
        }
        compiled.discoveries = disc.ToArray();
        compiled.subsForModals = meshes.ToArray();
    }

    /// <summary>
    /// subsForModals is read as pairs: an original followed by its substitute. A mesh that is no
    /// pair's original is returned unchanged.
    /// </summary>
    public Mesh GetSub(Mesh msh)
    {
        // The i + 1 < Length bound drops an odd trailing entry. For example, 5 entries give the
        // pairs (0,1) and (2,3) only.
        for (int i = 0; i + 1 < subsForModals.Length; i += 2) {if (subsForModals[i] == msh) {return subsForModals[i+1];}}

        return msh;
    }



}
