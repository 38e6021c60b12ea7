/*
 * Tracks one NPC's trip across a chain of scenes as a list of segments, each with a progress value
 * from 0 to 1. Tick advances the current segment in one of two ways: by measuring the NPC's
 * flattened distance to the segment's end hook when the NPC is present in the loaded scene, or by
 * a fixed step per tick when it is not. When progress reaches 1, the segment ends at once; if the
 * end point is a door, the door is asked to end it and Tick pauses until EndSegment runs.
 * startDoor and endDoor are set as side effects of the start and end point lookups and are cleared
 * when a segment ends.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

public class NPCJourney : ScriptableObject {
	public SceneTag from;
	public SceneTag to;
	public JourneySegment[]journey;
	public bool journeyCompleted;
	public int currentSegment;
	public String sceneHookFrom;
	public String sceneHookTo;

	[NonSerialized] public bool instanced;
	[NonSerialized] public NPCName whoIsJourneying;
	DoorHelper startDoor;
	DoorHelper endDoor;

	Transform helperTransform;
	bool doorIsEndingSegment;

	/// <summary>
	/// Instantiate copies the asset, and the instanced flag marks the copy so Reverse will accept
	/// it.
	/// </summary>
	public NPCJourney Clone() {
		NPCJourney a = Instantiate(this);

		a.instanced = true;
		return a;
	}

	/// <summary>
	/// Swaps the endpoints and reverses the segment order in place so the route can be walked back;
	/// currentSegment and each segment's progress are left untouched.
	/// </summary>
	public void Reverse() {
		if (!instanced) {
			Debug.Log("you forgot to clone template");
			return;
		}
		SceneTag a = this.from;
		this.from = to;
		this.to = a;
		Array.Reverse(this.journey);
	}

	/// <summary>
	/// When a scene loads mid-segment, the NPC is placed that fraction of the way along the navmesh
	/// path; for example, progress 0.5 gives the point at half the path's length.
	/// </summary>
	public Transform GetSegmentStartPoint_SceneLoaded(SceneTag scene) {
		if (journey[currentSegment].progress == 0) {
			return GetSegmentStartPoint(scene);
		}

		return PointBetweenPoints(GetSegmentStartPoint(scene), GetSegmentEndPoint(whoIsJourneying),
			journey[currentSegment].progress);
	}
	/// <summary>
	/// One hidden helper GameObject is reused for every result, so each call moves the same
	/// transform, and an earlier returned value changes with it.
	/// </summary>
	public Transform PointBetweenPoints(Transform startPoint, Transform endPoint, float value)  {
		if (helperTransform == null) {
			helperTransform = new GameObject().transform;
		}
		
		if (startPoint == null || endPoint == null) {
			if (startPoint == null) {
				Debug.LogError("passed a null startpoint " +whoIsJourneying);
			}
			if (endPoint == null) {
				Debug.LogError("passed a null endpoint " + whoIsJourneying);
			}
			return helperTransform;
		}
		NavMeshPath path = new NavMeshPath();

		//- 1 returns all flags! yay
		NavMesh.CalculatePath(startPoint.position, endPoint.position, -1, path);
		// An incomplete path falls back to the start point itself rather than an interpolated
		// position.
		if (path.status != NavMeshPathStatus.PathComplete) {
			return startPoint;
		}

		helperTransform.position = PointBetweenPoints(path.corners, value);

		return helperTransform;
	}
	/// <summary>
	/// Measures the total corner-to-corner length, then walks the legs until the clamped fraction
	/// of it is reached. Example: corners (0,0,0), (3,0,0) and (3,4,0) give a total of 7, and value
	/// 0.5 gives a target of 3.5. The first leg reaches 3 and the second reaches 7, so the lerp is
	/// (3.5-3)/4 = 0.125, which gives (3,0.5,0).
	/// </summary>
	public static Vector3 PointBetweenPoints(Vector3[] corners, float value) {
		float totalDistance = 0.0f;

		for (int i = 0; i < corners.Length - 1; i++) {
			totalDistance += Vector3.Distance(corners[i], corners[i + 1]);
		}

		float targetDistance = totalDistance * Mathf.Clamp(value, 0f, 1f);

		float accumulatedDistance = 0.0f;
		for (int i = 0; i < corners.Length - 1; i++) {
			float segmentDistance = Vector3.Distance(corners[i], corners[i + 1]);
			accumulatedDistance += segmentDistance;

			if (accumulatedDistance >= targetDistance) {
				float surpassedDistance = accumulatedDistance - segmentDistance;
				float lerpValue = (targetDistance - surpassedDistance) / segmentDistance;
				return Vector3.Lerp(corners[i], corners[i + 1], lerpValue);
			}
		}
		// Handle the case if the total distance is zero or the value is outside the valid range.
		return Vector3.zero;
	}
	/// <summary>
	/// Segment 0 starts at the named stand hook of the origin scene. Later segments start at this
	/// scene's connection back toward the previous segment's scene: a door's EnterFromHere point
	/// once progress is above 0, its GoIntoHere point at 0, or else the connection's child named
	/// "npc". startDoor records which case applied.
	/// </summary>
	public Transform GetSegmentStartPoint(SceneTag scene) {
		if (currentSegment == 0) {
			startDoor = null;
			return SceneDataLibrary.Get().GetSceneInfo(scene).GetStandHook(sceneHookFrom) ;
		}

		SceneEntrance con = SceneData.instance.GetSceneConnection(journey[currentSegment - 1].scene);
		
		if (con.door != null) {
			startDoor = con.door;
			//we're exiting, continuation of journey
			if (journey[currentSegment].progress > 0) {
				return con.door.EnterFromHere();
			} else {
				//we're just starting, exiting into the room.
				return con.door.GoIntoHere();
			}
		}

		startDoor = null;
		return con.transform.Find("npc");
	}

	public void WalkMe(NPCController npc) {
		// Arguments evaluate left to right, so GetSegmentEndPoint has already set endDoor before
		// the door flag is read.
		npc.WalkToHere(GetSegmentEndPoint(npc.whom), false, endDoor == null ? false : true);
	
	}
	/// <summary>
	/// The last segment ends at the NPC's current stand point through its InteractionHook, and
	/// returns null if either is missing. Other segments end at the connection toward the next
	/// segment's scene: behind a door, or at the child named "npc".
	/// </summary>
	public Transform GetSegmentEndPoint(NPCName forWhom) {
			if (currentSegment == journey.Length - 1) {
				endDoor = null;
				SceneInfo.StandPoint stand = NPCStatus.Get(forWhom).standPoint;

				if (stand == null) {
					Debug.Log("hello?");
					return null;
				} else {
					InteractionHook b = InteractionHook.Find(stand);
					if (b == null) {
						return null;
					}
					return b.transform;
				}
			
			}

			SceneEntrance con = SceneData.instance.GetSceneConnection(journey[currentSegment + 1].scene);
			if (con.door != null) {
				endDoor = con.door;
				return con.door.BehindEnterFromHere();
			}

			endDoor = null;

			return con.transform.Find("npc");

	}

	/// <summary>
	/// Tells dialogue which scene the NPC is now in. If the player is in that scene and no NPC
	/// object exists, the NPC is spawned at the segment start; that lookup also sets startDoor.
	/// </summary>
	public void SegmentBegan(NPCController npcInScene) {
		JourneySegment seg = journey[currentSegment];

		DialogueHandler.I().SetNPCScene(whoIsJourneying, seg.scene);

		if (npcInScene == null && GameManager.I().WhatSceneAreWeIn() == seg.scene) {
			WorldManager.I().InstanceNPC(whoIsJourneying, 
				GetSegmentStartPoint(seg.scene), 
				true
			);

			//we're coming *back* into this scene
			if (startDoor != null) {
				startDoor.NPCIsExiting();
			}
		}


	}

	/// <summary>
	/// Start and end hooks are resolved once and cached on the segment. If either cannot be found,
	/// the segment is marked complete so the journey cannot stall. Progress is (start-to-end minus
	/// NPC-to-end) divided by start-to-end; for example, 10 and 4 give 0.6. It only ever rises, and
	/// being within 0.4 units of the end counts as arrival.
	/// </summary>
	public void ProgressByNPCInScene(NPCController npc) {
		JourneySegment seg = journey[currentSegment];

		if (seg.startHook == null) {
			seg.startHook = GetSegmentStartPoint(GameManager.I().WhatSceneAreWeIn());
		}

		if (seg.endHook == null) {
			seg.endHook = GetSegmentEndPoint(npc.whom);
		}
		if (seg.endHook == null) {
			seg.progress = 1;
			return;
		}

		if (seg.startHook == null) {
			seg.progress = 1;
			return;
		}

		// While the agent is following a path, progress is left as it was.
		if (npc.agentDriver.followPathStatus != AgentDriver.followingPathStatus.none) {
			return;
		}
		float dist2 = HelperMonkey.FlattenedDistance(seg.startHook.position, seg.endHook.position);
		float dist3 = HelperMonkey.FlattenedDistance (npc.transform.position, seg.startHook.position);
		float distance = HelperMonkey.FlattenedDistance(seg.endHook.position, npc.transform.position);

		float percent = (dist2 - distance) / dist2;

		if (percent > seg.progress) {
			seg.progress = percent;

		}
		if (distance < .4f) {
			seg.progress = 1;
		}
	}

	public void Tick(NPCController npcInScene) {
		if (journeyCompleted) {
			return;
		}

		if (doorIsEndingSegment) {
			return;
		}

		JourneySegment seg = journey[currentSegment];
		//progress
		if (npcInScene != null && seg.scene == GameManager.I().WhatSceneAreWeIn()) {
			ProgressByNPCInScene(npcInScene);
		} else {
			// Off-screen, each tick adds 1/EstimatedDuration, so a segment estimated at 20 ticks
			// completes after 20 ticks.
			seg.progress += 1f /seg.EstimatedDuration();
		}


		//did we arrive
		if (seg.progress >= 1) {
			if (endDoor == null) {
				//no door for you. im into it, im over it.  
				EndSegment(npcInScene);
				return;
			}

			// Tick returns early while this is set; EndSegment clears it.
			doorIsEndingSegment = true;
			endDoor.EndJourneySegmentForNPC(this, npcInScene);
		}


	}

	/// <summary>
	/// Moving past the last index marks the journey complete; otherwise the next segment begins
	/// before SegmentEnded runs.
	/// </summary>
	public void EndSegment(NPCController npc) {
		currentSegment++;
		if (currentSegment > journey.Length - 1) {
			journeyCompleted = true;
		} else {
			SegmentBegan(npc);
		}

		SegmentEnded(npc, journeyCompleted);
		doorIsEndingSegment = false;
	}

	/// <summary>
	/// On final arrival, the NPC in the scene switches to whatever its status says it should be
	/// doing; after any earlier segment, that scene object is destroyed through
	/// DestroySelfAndOoblets.
	/// </summary>
	public void SegmentEnded(NPCController npcInScene, bool lastSegmentCompleted) {
		if (npcInScene != null) {
			if (lastSegmentCompleted) {
				//start doing dialogue
				npcInScene.SwitchState(NPCStatus.Get(whoIsJourneying).WhatShouldNPCBeDoing());

			} else {
				npcInScene.DestroySelfAndOoblets();
			}
		}
		endDoor = null;
		startDoor = null;
	}
	[Serializable]
	public class JourneySegment {
		public SceneTag scene;
		public float approxDistance;
		public float progress;
		[HideInInspector]
		public Transform startHook;
		[HideInInspector]
		public Transform endHook;
		[NonSerialized]
		private int _estimatedTickDuration = -1;

		/// <summary>
		/// A value of -1 means not yet computed; because the field is NonSerialized, it is
		/// recomputed after loading.
		/// </summary>
		public int EstimatedDuration() {
			if (_estimatedTickDuration != -1) {
				return _estimatedTickDuration;
			}
			_estimatedTickDuration = NumberLibrary.Get().JourneyLengthToNumberOfTicks(approxDistance);
			return _estimatedTickDuration;
		}
	}
}
