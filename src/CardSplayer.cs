/*
 * Fans this object's active children, except those named "ignore", like a hand of cards. Refresh
 * takes a snapshot of the qualifying children, so it has to be called again whenever cards are
 * added, removed, shown, hidden or renamed. Update lays out the snapshot every frame and does
 * nothing while it is null or empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardSplayer : MonoBehaviour
{
    List<RectTransform> children;
    public float rotationAmount, verticalOffset, horizontalOffset, depthOffset;
    public int fudge;

    public void Refresh(){
        children = new List<RectTransform>();
        for (int i = 0; i < transform.childCount; i++) {
            var r = transform.GetChild(i) as RectTransform;
            if (r.gameObject.activeInHierarchy){
                if (r.gameObject.name != "ignore"){
                    children.Add(r);
                }
            }
        }
    }

    void Update(){
        if (children == null || children.Count == 0){
            return;
        }

        SplayDemCards(children);
    }

    

    /// <summary>
    /// Lays the cards out in a row spaced horizontalOffset apart, with depthOffset per step in z.
    /// It then tilts and lifts both halves outward from the middle and shifts the row so it is
    /// centred. With 5 cards half is 2: card 2 stays flat, cards 3 and 4 get rotations r and 2r,
    /// and cards 1 and 0 get -r and -2r, with lifts v and 2v on each side. With 4 cards half is 2
    /// as well, and no card stays flat.
    /// </summary>
    private void SplayDemCards(List<RectTransform> cards){
        
        bool isEven = cards.Count % 2 == 0;
        int half = isEven? cards.Count/2 : (cards.Count - 1)/2;
        float tempOffset = 0, tempRot = 0;

        for (int i = 0; i < cards.Count; i++) {
            cards[i].localEulerAngles = new Vector3(0,0,0);
            cards[i].anchoredPosition3D = new Vector3(horizontalOffset*i,0,depthOffset*i);
        }

        for (int i = half + (isEven?0:1); i < cards.Count; i++) {
            tempOffset += verticalOffset;
            tempRot += rotationAmount;
            cards[i].localEulerAngles = new Vector3(0,0,tempRot);
            cards[i].anchoredPosition += new Vector2(0,tempOffset);
        }

        tempRot = 0;
        tempOffset = 0;
        for (int i = half - 1; i >= 0; i--) {
            tempRot -= rotationAmount;
            tempOffset += verticalOffset;
            cards[i].localEulerAngles = new Vector3(0,0,tempRot);
            cards[i].anchoredPosition += new Vector2(0,tempOffset);
        }

        // The x positions are horizontalOffset*i, so mean is horizontalOffset*(n-1)/2; subtracting
        // it centres the row on x = 0.
        float right = cards[cards.Count-1].anchoredPosition.x;
        float left = cards[0].anchoredPosition.x;

        float mean = (right + left)/2;

        for (int i = 0; i < cards.Count; i++) {
            cards[i].anchoredPosition += new Vector2(-mean,0);
        }
    }
}
