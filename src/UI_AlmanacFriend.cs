/*
 * Draws one friend cell. The portrait shows only once the NPC is met, with a not-met marker
 * otherwise. A hanker indicator shows the wanted item's sprite when a hanker is pending and not
 * yet received, the hanker system is running and the NPC is met.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_AlmanacFriend : MonoBehaviour
{
    public Image portrait;
    public GameObject notMet;
    int[] stickers;
    public Image dailyoIndicator;
    public GameObject hankerIndicator;

    private NPCStatus status;
    public void Draw(NPCName n)
    {
        StaticNPCData d = StaticNPCData.Get(n);

        status = NPCStatus.Get(n);
        bool dailyo = false;
        bool hanker = status.hanker != null && status.hankerRecieved == false && SystemToggle.HankerbotIsRunning() && status.met;
        stickers = status.stickers;

        DrawPortrait(d.portrait, status.met);
        notMet.SetActive(status.met == false);
        dailyoIndicator.gameObject.SetActive(dailyo);
        hankerIndicator.gameObject.SetActive(hanker);
        if (hanker)
        {
            hankerIndicator.transform.Find("sprite").GetComponent<Image>().sprite = status.hanker.Sprite;
        }
    }

    public void DrawPortrait(Sprite sprite, bool toggle)
    {
        portrait.gameObject.SetActive(toggle);
        if (toggle == false) { return; }
        portrait.sprite = sprite;
        // Matches the image size to the sprite's rect size.
        portrait.rectTransform.sizeDelta = sprite.rect.size;
    }
}
