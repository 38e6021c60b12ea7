/*
 * Sizes and fills the HUD energy and stamina bars. Both bars are as wide as the energy cap scaled
 * by WidthMultiplier, so raising the cap lengthens them. Every fill goes through MeterSet, which
 * either jumps straight to the value or uses the meter's normal update.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EnergyMeter : MonoBehaviour
{
    public float widthMultiplier = 3f;

    public RectTransform energyMeter_bg;
    public UI_LinearMeter energyMeter;
    public UI_LinearMeter energyMeter2;
    public UI_LinearMeter energyMeter_max;
    public TMP_Text energyText;
    public int meterPadding;

    public RectTransform staminaMeter_bg;
    public UI_LinearMeter staminaMeter;



    /// <summary>
    /// For example, the default of 3 gives 1.7999997, so an energy cap of 100 becomes a
    /// 180-unit-wide bar after rounding.
    /// </summary>
    float WidthMultiplier()
    {
        return widthMultiplier * 0.5999999f;
    }

    public void Refresh(bool hardSet = false)
    {
        energyText.text = InventoryManager.I().currentPlayerEnergy.ToString() + "\uF0E7";
        // The numeric label is visible only at 15 energy or less.
        energyText.transform.parent.gameObject.SetActive(InventoryManager.I().currentPlayerEnergy <= 15);

        int sizeW = Mathf.RoundToInt(NumberLibrary.PlayerCharacterProperties.EnergyCap() * WidthMultiplier());
        energyMeter_bg.sizeDelta = new Vector2(sizeW, 43);
        // The fill area is the background width minus meterPadding; the other two energy meters
        // copy this size.
        energyMeter.fullSize = new Vector2(sizeW - meterPadding, 29);
        energyMeter2.fullSize = energyMeter.fullSize;
        energyMeter_max.fullSize = energyMeter.fullSize;

        MeterSet(energyMeter, InventoryManager.I().currentPlayerEnergy, NumberLibrary.PlayerEnergySize(false), hardSet);
        MeterSet(energyMeter2, InventoryManager.I().currentPlayerEnergy, NumberLibrary.PlayerEnergySize(false), hardSet);
        // Shows PlayerEnergySize(true) against PlayerEnergySize(false), on the same scale as the
        // current-energy meters.
        MeterSet(energyMeter_max, NumberLibrary.PlayerEnergySize(true), NumberLibrary.PlayerEnergySize(false), hardSet);
    }

    public void MeterSet(UI_LinearMeter meter, float v, float mv, bool hardSet)
    {
        if (hardSet) meter.HardSet(v, mv);
        else meter.SetValues(v, mv);
    }

    public void StaminaMeter(bool hardSet = false)
    {
        // When exhausted, one colour is repeated for both entries; otherwise two different colours
        // are used.
        if (InventoryManager.I().exhausted) {
            staminaMeter.colors = new Color[] {HelperMonkey.HexToColor(0xFF5545),
           HelperMonkey.HexToColor(0xFF5545)
            };
        } else
        {
            staminaMeter.colors = new Color[] { HelperMonkey.HexToColor(0x6A45FF),
            HelperMonkey.HexToColor(0x47B3FF)
            };
        }

        
        int sizeW = Mathf.RoundToInt(NumberLibrary.PlayerCharacterProperties.EnergyCap() * WidthMultiplier());
        staminaMeter_bg.sizeDelta = new Vector2(sizeW, 26);
        staminaMeter.fullSize = new Vector2(sizeW - meterPadding, 12);

        // Stamina is measured against the same maximum as energy.
        MeterSet(staminaMeter, InventoryManager.I().stamina, NumberLibrary.PlayerEnergySize(false), hardSet);
    }
}
