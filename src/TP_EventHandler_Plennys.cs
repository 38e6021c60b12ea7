/*
 * Replaces the base OnDone with an empty body, so completion plays nothing here.
 */
using UnityEngine;

public class TP_EventHandler_Plennys : TP_EventHandler
{
    public override void OnDone()
    {
    }
}
