/*
 * Forwards a click on a list entry to the ListBehaviourHandler given in Init, passing the entry's
 * own GameObject.
 */
using UnityEngine;

public class ListBehaviourHandler_Element : MonoBehaviour
{

    ListBehaviourHandler listIBelongTo;
    public void Init(ListBehaviourHandler lbh)
    {
        listIBelongTo = lbh;
    }
    public void Click()
    {
        listIBelongTo.Submit(gameObject);
    }
}
