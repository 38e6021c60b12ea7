/*
 * Base for ooblet components, giving access to the sibling OobletController and its stats.
 */
using UnityEngine;

public class OobletBehaviour : MonoBehaviour
{
	public OobletStats Stats()
	{
		return OC().stats;
	}

	public OobletSpeciesData MobType()
	{
		return this.Stats().oobletType;
	}

	/// <summary>
	/// Point 1.5 units from the player toward this ooblet.
	/// </summary>
	public Vector3 PositionNearPlayer()
	{
		Vector3 a = base.transform.position - Player.instance.transform.position;
		a = Vector3.Normalize(a);
		return Player.instance.transform.position + a * 1.5f;
	}

	private OobletController oc;

	public OobletController OC()
	{
		// Looked up once, then cached.
		if (oc == null)
		{
			oc = GetComponent<OobletController>();
		}
		return oc;
	}
}
