/*
 * Fills an ooblet's name, level and XP progress into optional UI fields, looking up the XP target
 * for the next level once and using it for both the meter and the text.
 */
using UnityEngine;
using TMPro;

public class OobletInfoRenderer : MonoBehaviour
{
	public TMP_Text egoVal;
    public UI_LinearMeter egoMeter;
    
    public TMP_Text xpVal;
    public UI_LinearMeter xpMeter;

    public TMP_Text oobletName;
    public TMP_Text oobletLevel;

    

    public void Render(OobletStats ooblet)
    {
        int targetForNextLevel = ooblet.oobletType.XPTargetForNextMobletLevel(ooblet.level);
        // Each field is null-checked, so a prefab can leave any of them unassigned.
        if (xpMeter)
        {
            xpMeter.HardSet(ooblet.XP, targetForNextLevel);
        }
        if (xpVal)
        {
            // For example, XP 40 with a target of 100 shows "40/100", and level 3 shows "lvl3" on
            // the line below.
            xpVal.text = (ooblet.XP).ToString() + "/"+ targetForNextLevel;
        }

        if(oobletName)
        {
            oobletName.text = ooblet.oobletType.visualName;
        }

        if (oobletLevel)
        {
            oobletLevel.text = "lvl" + ooblet.level;
        }


    }

    
}
