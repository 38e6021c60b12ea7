/*
 * An empty MonoBehaviour; attaching it adds no behaviour.
 */
using UnityEngine;

internal class Importer_Crops : MonoBehaviour
{
}
