/*
 * Each weekday picks one of four lists of schedule blocks, and each block is a time window tied to
 * a scene and a stand hook. TickSchedule finds the block covering the current time on today's
 * weekday and ticks it. When that block differs from the NPC's current one, the NPC's stand point
 * is updated and it either starts a journey or is teleported. AddBlockAfter and RemoveBlock
 * rebuild the chosen list and store it back through SetBlockList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NPCSchedule : ReferenceableObject {
	public ScheduleGroup mon, tue, wed, thur, fri, sat, sun;
	public SceneTag[] helperTagsForGenerator;
	public SceneTag helperTagForGenerator_workScene, helperTagForGenerator_homeScene;
	public ScheduleBlocking[] blocks, blocksB, blocksC, blocksD;

	public enum ScheduleGroup { scheduleA, scheduleB, scheduleC, scheduleD }

	public ScheduleBlocking[] GetScheduleForDay(int day) {
		ScheduleGroup grp = GetGrp(day);
		if (grp == ScheduleGroup.scheduleA ) {
			return blocks;
		}
		if (grp == ScheduleGroup.scheduleB) {
			return blocksB;
		}
		if (grp == ScheduleGroup.scheduleC) {
			return blocksC;
		}
		if (grp == ScheduleGroup.scheduleD) {
			return blocksD;
		}
		return null;
	}
	/// <summary>
	/// Day 0 is mon through day 6 as sun; any other value falls back to scheduleA.
	/// </summary>
	public ScheduleGroup GetGrp(int day) {
		ScheduleGroup g = ScheduleGroup.scheduleA;
		if (day == 0) {
			g = mon;
		}
		if (day == 1) {
			g= tue;
		}
		if (day == 2) {
			g = wed;
		}
		if (day == 3) {
			g = thur;
		}
		if (day == 4) {
			g = fri;
		}
		if (day == 5) {
			g = sat;
		}
		if (day == 6) {
			g = sun;
		}

		return g;
	}
	/// <summary>
	/// The new block starts where block index ends, lasts 60 time units and keeps the same scene;
	/// for example, a block ending at 540 gives 540 to 600. Later blocks are not shifted.
	/// </summary>
	public void AddBlockAfter(int index, int day) {
		List<ScheduleBlocking> mon = HelperMonkey.ArrayToList(GetScheduleForDay(day));

		ScheduleBlocking newBlock = new ScheduleBlocking();
		newBlock.startTime = mon[index].endTime;
		newBlock.endTime = newBlock.startTime + 60;
		newBlock.scene = mon[index].scene;
		mon.Insert(index + 1, newBlock);

		ScheduleGroup grp = GetGrp(day);
		SetBlockList(mon.ToArray(), grp);
	}

	public void RemoveBlock(int index, int day) {
		List<ScheduleBlocking> mon = HelperMonkey.ArrayToList(GetScheduleForDay(day));

		mon.Remove(mon[index]);
		ScheduleGroup grp = GetGrp(day);
		SetBlockList(mon.ToArray(), grp);
	}

	public void SetBlockList(ScheduleBlocking[] b, ScheduleGroup grp) {
		if (grp == ScheduleGroup.scheduleA) {
			blocks = b;
		}
		if (grp == ScheduleGroup.scheduleB) {
			blocksB = b;
		}
		if (grp== ScheduleGroup.scheduleC) {
			blocksC = b;
		}
		if (grp == ScheduleGroup.scheduleD) {
			blocksD = b;
		}
	}
	/// <summary>
	/// The value -111 means "today", taken as the game day mod 7; for example, day 9 gives 2, which
	/// is wed.
	/// </summary>
	public ScheduleBlocking GetCurrentBlock(int time, int specifyDay = -111) {
		int day = specifyDay;
		if (day == -111) {
			day =GameManager.I().day %7;
		}

		return GetCurrentBlockFrom(GetScheduleForDay(day), time);
	}
	/// <summary>
	/// Both bounds are inclusive and the first match wins, so a time of 600 shared by 540–600 and
	/// 600–660 resolves to the earlier block. Returns null when no block covers the time.
	/// </summary>
	public ScheduleBlocking GetCurrentBlockFrom(ScheduleBlocking[] b, int time) {
		for (int i = 0; i < b.Length; i++) {
			if (time >= b[i].startTime && time <= b[i].endTime) {
				return b[i];
			}

		}
		return null;
	}
	public void TickSchedule(int time, NPCName whom, NPCStatus status) {
		ScheduleBlocking b = GetCurrentBlock(time);
		if (b == null) {
			Debug.Log("<color=red>" + whom + "could not find schedule block huh</color>");
			return;
		}
		b.Tick(whom, status);
	}

	[Serializable]
	public class ScheduleBlocking {
		public int startTime, endTime;
		public String standHook;
		public SceneTag scene;

		public SceneInfo.StandPoint GetStandPoint() {
			SceneInfo info = SceneInfo.Get(scene);
			if (info == null) {
				return null;
			} else {
				return info.GetStandPoint(standHook);
			}

		}

		public void Tick(NPCName who, NPCStatus npcData) {

			// This is a reference comparison, so ticks within the same block do nothing after the
			// first.
			if (npcData.currentScheduleBlock == this) {
				//do nothing. we're doin the thing!
				return;
			}

			BlockChanged(who, npcData.currentScheduleBlock, npcData);


		}
		/// <summary>
		/// An overworld destination just sets the NPC's scene. For any other destination, a journey
		/// starts unless the NPC is already travelling there on an unfinished journey; it also
		/// starts when the NPC is already recorded in that scene.
		/// </summary>
		void BlockChanged(NPCName who, ScheduleBlocking oldBlock, NPCStatus npcStatus) {
			npcStatus.standPoint = GetStandPoint();
			SceneTag npcCurrent = npcStatus.currentScene;
			SceneTag destination = scene;
			bool alreadyInCurrentScene = npcCurrent == destination;
			bool npcSceneChanging;
			if (npcStatus.currentJourney == null) {
				npcSceneChanging = false;
			} else {
				 npcSceneChanging = npcStatus.currentJourney.to == destination && !npcStatus.currentJourney.journeyCompleted;
			}

			if (destination != SceneTag.overworld) { 
				if (!alreadyInCurrentScene) {
					//this NPC has switched scenes in their schedule. journey time!
					if (!npcSceneChanging) {
						//we're not already journeying from this scene to the current one
						BeginJourney(oldBlock, npcStatus);
					}
				} else {
					//the npc has been forced to be currently in this scene via them already heading here.
					//we're probably going to be initializing and need to instance NPC
					BeginJourney(oldBlock, npcStatus);
				}
			} else {
				//scene is in overworld
				npcStatus.currentScene = destination;
			}
			// Recording the block afterwards is what makes later ticks of it return early.
			npcStatus.currentScheduleBlock = this;
		}

		/// <summary>
		/// Moves the NPC straight to the block's scene and destroys its object in the current
		/// scene.
		/// </summary>
		void FallbackTeleport(NPCStatus npcStatus) {
			npcStatus.currentScene = scene;
			npcStatus.DestroyNPCInScene();
		}
		void BeginJourney(ScheduleBlocking oldBlock, NPCStatus npcStatus) {
			//a journey!
			if (oldBlock == null) {
				FallbackTeleport(npcStatus);
				return;
			}
			String toHook = standHook;
			String fromHook = oldBlock.standHook;
			if (!npcStatus.BeginJourney(scene, npcStatus.currentScene, fromHook, toHook)) {
				FallbackTeleport(npcStatus);
			}
		}

		
	}
}
