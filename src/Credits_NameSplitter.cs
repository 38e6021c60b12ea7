/*
 * Declares an empty MonoBehaviour with no fields or behaviour of its own.
 */
using TMPro;
using UnityEngine;

public class Credits_NameSplitter : MonoBehaviour
{
}
