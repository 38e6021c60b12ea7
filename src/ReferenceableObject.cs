/*
 * Asset base type whose referenceUUID lets saved references find it again.
 */
using UnityEngine;

public class ReferenceableObject : ScriptableObject
{
    public string referenceUUID;
    public long newnessDate;
}
