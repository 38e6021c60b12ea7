/*
 * Captures the GameManager's clock, day tags, event flags, dialogue substitution lists and
 * special-feature switches, then restores them onto a given or newly created GameManager. Each
 * stage sits in its own try/catch that logs through Debug.LogError instead of throwing, so a
 * failure partway leaves a partly filled record or object and the caller carries on. Load sets
 * loaded and isLoaded before calling gm.OnLoad.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OobSave
{
	[System.Serializable]
	public class GameManager_Save  : SaveyDavey 
	{
		public bool alwaysFast;
		public int timeOfDayInTicks;
		public float ticksAsFloat;
		public int day;
		public int yesterdayTag;
		public int todayTag;
		public int tomorrowTag;
		public int[] historicalDays;
		public bool gameRunning;
		public bool[] eventChains;
		public int systemToggle;
		public string[] dialogue_replaceThis;
		public string[] dialogue_withThis;
		public int specialFeature_tenMinuteLoopFrom;
		public bool specialFeature_tenMinuteLoop;
		public bool specialFeature_balloonCallerDisabled;
		public bool specialFeature_lockMeedsSeeds;
		public bool specialFeature_cannotFleeBattle;
		public bool specialFeature_disableMerchants;
		public bool specialFeature_disableFarming;
		public bool specialFeature_doNotAlertQuests;
		public bool eventOccured_wishiesSplained;
		public UnityEngine.Vector3[] lastCoopEnteredPositionRotation;
		
		public override void Save(SaveableClass source)
		{
			// The isSaved check has its own try, so an exception there, such as from a null
			// source, is logged and execution falls through to the main block.
			try{
					if(source.isSaved)
						return; 
				}catch(System.Exception exc)
				{
					Debug.LogError("Save error (source): " + exc.ToString()); 
				}
			try{
				GameManager src = source as GameManager;
				alwaysFast = src.alwaysFast;
				timeOfDayInTicks = src.timeOfDayInTicks;
				ticksAsFloat = src.ticksAsFloat;
				day = src.day;
				yesterdayTag = (int)src.yesterdayTag;
				todayTag = (int)src.todayTag;
				tomorrowTag = (int)src.tomorrowTag;
				// The GameManager holds historicalDays as a list of DayTag, which is flattened to
				// ints here. A null list becomes an empty array, and a list of 3 tags gives an
				// int[3] that the loop fills.
				historicalDays = src.historicalDays == null ? new int[0] : new int[src.historicalDays.Count];
				for(int i = 0; i < historicalDays.Length; i ++)
					{
						historicalDays[i] = (int)src.historicalDays[i];
					}
				gameRunning = src.gameRunning;
				// eventChains and lastCoopEnteredPositionRotation are array references, so this
				// record and the GameManager share the same arrays.
				eventChains = src.eventChains;
				// Stored as the int that GetSaved returns and resolved on Load against
				// SD().listOfSystemToggle.
				systemToggle = SM().GetSaved(src.systemToggle);
				dialogue_replaceThis = src.dialogue_replaceThis == null ? null : src.dialogue_replaceThis.ToArray();
				dialogue_withThis = src.dialogue_withThis == null ? null : src.dialogue_withThis.ToArray();
				specialFeature_tenMinuteLoopFrom = src.specialFeature_tenMinuteLoopFrom;
				specialFeature_tenMinuteLoop = src.specialFeature_tenMinuteLoop;
				specialFeature_balloonCallerDisabled = src.specialFeature_balloonCallerDisabled;
				specialFeature_lockMeedsSeeds = src.specialFeature_lockMeedsSeeds;
				specialFeature_cannotFleeBattle = src.specialFeature_cannotFleeBattle;
				specialFeature_disableMerchants = src.specialFeature_disableMerchants;
				specialFeature_disableFarming = src.specialFeature_disableFarming;
				specialFeature_doNotAlertQuests = src.specialFeature_doNotAlertQuests;
				eventOccured_wishiesSplained = src.eventOccured_wishiesSplained;
				lastCoopEnteredPositionRotation = src.lastCoopEnteredPositionRotation;
				// If SaveThis throws, this is logged as the end stage and savedIndex keeps its
				// previous value.
				try{
					src.savedIndex = SM().SaveThis(SD().listOfGameManager, this); 
					SM().LogSavedFile(source);
				}catch(System.Exception exc)
				{
					Debug.LogError("Save error (end): " + exc.ToString()); 
				}
			}catch(System.Exception exc)
			{
				Debug.LogError("Save error: " + exc.ToString()); 
			}
		}
		
		public override void Load(SaveableClass d = null)
		{
			if (isLoaded)
				return;
			try{
			GameManager gm = d as GameManager;
			if(gm == null)
				gm = new GameObject().AddComponent<GameManager>();
				// If any copy in this block throws, the remaining copies are skipped, but the next
				// block still marks the record loaded and calls OnLoad.
				try{
				gm.alwaysFast = alwaysFast;
				gm.timeOfDayInTicks = timeOfDayInTicks;
				gm.ticksAsFloat = ticksAsFloat;
				gm.day = day;
				gm.yesterdayTag = (GameManager.DayTag)yesterdayTag;
				gm.todayTag = (GameManager.DayTag)todayTag;
				gm.tomorrowTag = (GameManager.DayTag)tomorrowTag;
				// Always replaced with a new list, which is empty when the saved array is null.
				gm.historicalDays = new List<GameManager.DayTag>();
					for(int i = 0; i < (historicalDays == null ? 0 : historicalDays.Length); i ++)
						gm.historicalDays.Add((GameManager.DayTag)historicalDays[i]);
					
				gm.gameRunning = gameRunning;
				gm.eventChains = eventChains;
				gm.systemToggle = SM().GetLoadedObject<SystemToggle, SystemToggle_Save>(systemToggle, SD().listOfSystemToggle);
					// Unlike historicalDays, the dialogue lists are replaced only when saved data
					// exists, so a null array leaves the GameManager's current lists in place.
					if(dialogue_replaceThis != null)
					{
						gm.dialogue_replaceThis = new List<string>();
						for(int i = 0; i < dialogue_replaceThis.Length; i ++)
							gm.dialogue_replaceThis.Add(dialogue_replaceThis[i]);
					}
					if(dialogue_withThis != null)
					{
						gm.dialogue_withThis = new List<string>();
						for(int i = 0; i < dialogue_withThis.Length; i ++)
							gm.dialogue_withThis.Add(dialogue_withThis[i]);
					}
				gm.specialFeature_tenMinuteLoopFrom = specialFeature_tenMinuteLoopFrom;
				gm.specialFeature_tenMinuteLoop = specialFeature_tenMinuteLoop;
				gm.specialFeature_balloonCallerDisabled = specialFeature_balloonCallerDisabled;
				gm.specialFeature_lockMeedsSeeds = specialFeature_lockMeedsSeeds;
				gm.specialFeature_cannotFleeBattle = specialFeature_cannotFleeBattle;
				gm.specialFeature_disableMerchants = specialFeature_disableMerchants;
				gm.specialFeature_disableFarming = specialFeature_disableFarming;
				gm.specialFeature_doNotAlertQuests = specialFeature_doNotAlertQuests;
				gm.eventOccured_wishiesSplained = eventOccured_wishiesSplained;
				gm.lastCoopEnteredPositionRotation = lastCoopEnteredPositionRotation;
				}catch(System.Exception exc)
				{
					UnityEngine.Debug.LogError("Load error (2): " + exc.ToString()); 
				}
				// Because the flags are set before OnLoad, a throwing OnLoad still leaves this
				// record marked loaded, and a second Load returns at once.
				try{
					loaded = gm;
					isLoaded = true;
					gm.OnLoad();
				}catch(System.Exception exc)
				{
					UnityEngine.Debug.LogError("Load error (3): " + exc.ToString()); 
				}
			}catch(System.Exception exc)
			{
				UnityEngine.Debug.LogError("Load error (1): " + exc.ToString()); 
			}
		} 
	}
}
