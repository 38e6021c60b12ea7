/*
 * Base for doors that NPCs walk through, with virtual hooks for journey and exit events plus entry
 * and exit points read through the DoorToScene form of this object. BehindEnterFromHere creates
 * one copy of the entry point, moved two units back along its forward axis, and reuses it.
 */
using UnityEngine;

public class DoorHelper : MonoBehaviour
{
	[HideInInspector] public SceneTag leadsToScene;
	private Transform behindEnterFromHere;

	public virtual void EndJourneySegmentForNPC(NPCJourney journey, NPCController npc ) {}

	public virtual void NPCIsExiting() {}

	public Transform GoIntoHere()
	{
		return ((DoorToScene)this).goIntoHere;
	}
	public Transform EnterFromHere()
	{
		return ((DoorToScene)this).enterFromHere;
	}

	public Transform BehindEnterFromHere() {
		if( this.behindEnterFromHere == null ) {
			this.behindEnterFromHere = HelperMonkey.CopyTransform(EnterFromHere(), true, true, false);
			this.behindEnterFromHere.position -= this.behindEnterFromHere.forward * 2f;
		}
		return this.behindEnterFromHere;
	}
	
}
