/*
 * Holds game text and a few text assets as a ScriptableObject, reached through the DataLibrary
 * instance by Get(). The ClubhouseName helpers take a club's display name from the first entry of
 * its details array. One overload wraps that name in a rich-text color tag.
 */
using UnityEngine;

public class TextLibrary : ScriptableObject
{
    public string level;
    public string battleConfirmText;

    public string[] frunbunsDetails, mossproutsDetails, peaksnubsDetails, mimpinsDetails;

    public string wantsToBattle;
    public string[] regionUnlockHeaders, regionUnlockDescriptions;

    public Sprite energyGraphic;
    [TextArea] public string energyText;

    [TextArea(3, 200)]
    public string welcomeText;

    public string[] randomPlayerNames;
    public string wildOobletPopup;

    [TextArea]
    public string splainFarming;

    public string[] treabieShrineDesc;

    public string progressDayHelper;
    public string progressDayHelper2;
    public const string battleMsg = "Dance challenge from [oobletname]!";
    public string[] oobcoopDescriptions;
    public const string playerThoughts_balloonInProgress = "I think Gimble is still fixing her balloon...";

    [TextArea(3, 200)]
    public string disclaimerText;

    public static TextLibrary Get()
    {
        return DataLibrary.Get().textLibrary;
    }

    public static string ClubhouseName(Clubhouse ch, bool richText)
    {
        string s = "<color=[color]>[n]</color>";
        // This array is indexed by the Clubhouse enum value, so its order must match the enum.
        // Entry 0 is empty.
        string[] splits = { "", "#37A46A", "#D12A75", "#62C849", "#2B71D2" };
        s = s.Replace("[color]", splits[(int)ch]);
        // [color] is replaced first, then [n] with the plain name. For example, value 1 gives
        // <color=#37A46A>name</color>.
        return s.Replace("[n]", ClubhouseName(ch));
    }

    public static string ClubhouseName(Clubhouse ch)
    {
        switch (ch)
        {
            case Clubhouse.frunbuns: return Get().frunbunsDetails[0];
            case Clubhouse.mossprouts: return Get().mossproutsDetails[0];
            case Clubhouse.mimpins: return Get().mimpinsDetails[0];
            case Clubhouse.peaksnubs: return Get().peaksnubsDetails[0];
        }

        // Any other Clubhouse value yields the literal "none".
        return "none";
    }
}
