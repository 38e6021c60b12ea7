/*
 * Looks up figurine items, figurine groups and figurine mail. GetFig matches an item by a name
 * built from species and rarity. GetGroup finds a group by case-insensitive name. GetMail picks
 * mail using a counter stored on WorldManager. FigurineGroupList tests whether an item fills one
 * slot of a group, reading its species and type arrays in parallel by index.
 */
using UnityEngine;

public class FigurineLibrary : ScriptableObject
{
    public FigurineItem[]                       figurines;
    public FigurineGroupList[]                  groups;

    public SendableMailData missingFigurineMail;
    public SendableMailData[] mail;
    public ItemLibrary.ItemAndAmountGroup[]  rewards;

    public static FigurineLibrary Get()
    {
        return ItemLibrary.Get().figurineLibrary;
    }
    public FigurineItem GetFig(OobletSpecies spec, OobletSpeciesData.SpeciesVariation.Rarity rar)
    {
        // Item names must be the two enum names joined by an underscore. For example, rarity
        // common is looked up as the species name followed by "_common".
        string searchFor = $"{spec}_{rar}";
        for (int i = 0; i < figurines.Length; i++) {if (figurines[i].name == searchFor) {return figurines[i];}}
        return null;
    }
    public FigurineGroupList GetGroup(string figurineGroup)
    {
        int t = GetGroupIndex(figurineGroup);
        if (t != -1) {return groups[t];}
        return null;
    }    
    public int GetGroupIndex(string _searchFor)
    {
        // A null search is treated as an empty name.
        string searchFor = _searchFor ?? "";
        if (searchFor == null) {Debug.LogError($"figurine group null");}


        if (groups == null) {Debug.LogError($"groups null");}
        for (int i = 0; i < groups.Length; i++)
        {
            if (groups[i] == null) {Debug.LogError($"groups[i] null");}
            if (groups[i].name == null) {Debug.LogError($"groups[i].name null");}

            // Comparison is case-insensitive through ToLower, and the first match wins. With no
            // match an error is logged and -1 is returned, which GetGroup turns into null.
            if (groups[i].name.ToLower() == searchFor.ToLower()) {return i;}
        }

        Debug.LogError($"null result");
        return -1;
    }

    public SendableMailData GetMail()
    {
        // Mail is fetched at the running count figurineMailSent. If that gives null, a random
        // entry is used instead; Random.Range(1, Length) never picks index 0. The count rises on
        // every call either way.
        SendableMailData ret = HelperMonkey.SafeFetch(WorldManager.I().figurineMailSent, mail);
        if (ret == null) {ret = mail[Random.Range(1, mail.Length)];}
        WorldManager.I().figurineMailSent++;
        return ret;
    }



    [System.Serializable]
    public class FigurineGroupList
    {
        public string name;
        public OobletSpecies[] species;
        public Type[] type;
        public enum Type
        {
            any,
            common,
            unusual,
            gleamy,
        }
        /// <summary>
        /// Static form that forwards to the instance check on list.
        /// </summary>
        public static bool FigurineMatchesHook(FigurineItem itm, FigurineGroupList list, int index) 
        {
            return list.FigurineMatchesHook(itm, index);
        }

        public bool FigurineMatchesHook(FigurineItem itm, int index)
        {
            // A null item never matches. index selects the slot and must be valid for both the
            // species array and the type array.
            if (itm == null) {return false;}

            bool correctSpecies = itm.species == species[index];
            
            switch (type[index])
            {
                // any accepts every rarity of the species. The other types also require that exact
                // rarity.
                case Type.any: return correctSpecies;
                case Type.common: return correctSpecies && itm.rar == OobletSpeciesData.SpeciesVariation.Rarity.common;
                case Type.unusual: return correctSpecies && itm.rar == OobletSpeciesData.SpeciesVariation.Rarity.unusual;
                case Type.gleamy: return correctSpecies && itm.rar == OobletSpeciesData.SpeciesVariation.Rarity.gleamy;
                default: return false;
            }
        }
    }

}
