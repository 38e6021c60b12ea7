/*
 * Holds a graph of dialogue nodes linked by id and walks it as a conversation plays. Static fields
 * hold the speaking NPCs and the status whose node id is updated at each step. PerformNode
 * dispatches on node type: dialogue nodes show text and stop, while logic nodes call
 * SetNextDialogueItem, which picks the next node, records its id and performs it, so chains run
 * until text shows or the dialogue ends. connectionToNew nodes hand control to connectedDealioA at
 * a node found by helper label.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DialogueGroup : ReferenceableObject
{
	/// <summary>
	/// Marks the primary speaker and every extra speaker as met; whoElseIsCurrentlyTalking must be
	/// non-null.
	/// </summary>
	public static void NPCsMet()
	{
		NPCStatus.Get(DialogueGroup.whoIsCurrentlyTalking).Meet();
		for (int i = 0; i < DialogueGroup.whoElseIsCurrentlyTalking.Length; i++)
		{
			NPCStatus.Get(DialogueGroup.whoElseIsCurrentlyTalking[i]).Meet();
		}
	}

	/// <summary>
	/// Linear search by id; an unknown id returns the node labelled "error", or null if the group
	/// has no such node.
	/// </summary>
	public DialogueGroup.DialogueNode GetNode(int id)
	{
		for (int i = 0; i < this.nodes.Length; i++)
		{
			if (this.nodes[i].id == id)
			{
				return this.nodes[i];
			}
		}
		return this.GetNodeByHelperLabel("error");
	}

	/// <summary>
	/// Returns the array position rather than the id, or -1 when no node has that id.
	/// </summary>
	public int GetNodeIndex(int id)
	{
		for (int i = 0; i < this.nodes.Length; i++)
		{
			if (this.nodes[i].id == id)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Collects distinct secondary NPCs in first-seen node order, skipping nobody.
	/// </summary>
	public List<NPCName> AllSecondaryNPCs()
	{
		List<NPCName> list = new List<NPCName>();
		for (int i = 0; i < this.nodes.Length; i++)
		{
			if (this.nodes[i].secondaryNPC != NPCName.nobody && !list.Contains(this.nodes[i].secondaryNPC))
			{
				list.Add(this.nodes[i].secondaryNPC);
			}
		}
		return list;
	}

	/// <summary>
	/// Returns the first node whose helperLabel equals label exactly, or null when none matches.
	/// </summary>
	public DialogueGroup.DialogueNode GetNodeByHelperLabel(string label)
	{
		for (int i = 0; i < this.nodes.Length; i++)
		{
			if (this.nodes[i].helperLabel == label)
			{
				return this.nodes[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Used for dialogue and playerDialogue nodes, where responseIndex selects the chosen
	/// connection. With no connections it logs and restarts at the first node in the array.
	/// </summary>
	private DialogueGroup.DialogueNode GetConnectedNode(DialogueGroup.DialogueNode n, int responseIndex)
	{
		if (n.connections == null || n.connections.Length == 0)
		{
			Debug.LogError("node doesn't have any connections");
			return this.nodes[0];
		}
		return this.GetNode(n.connections[responseIndex].connectsTo);
	}

	/// <summary>
	/// Advances one step from current: displaying nodes follow the chosen connection, other types
	/// go through GetNextNode. The new id is stored even when useOrDontUse is false, so the
	/// position is recorded without running the node.
	/// </summary>
	public void SetNextDialogueItem(DialogueGroup.DialogueNode current, int responseIndex = 0, bool useOrDontUse = false)
	{
		DialogueGroup.DialogueNode dialogueNode = current;
		if (dialogueNode.type == DialogueGroup.NodeType.dialogue || dialogueNode.type == DialogueGroup.NodeType.playerDialogue)
		{
			dialogueNode = this.GetConnectedNode(dialogueNode, responseIndex);
		}
		else
		{
			dialogueNode = this.GetNextNode(dialogueNode);
			if (current.type == DialogueGroup.NodeType.connectionToNew)
			{
				Debug.Log("CONNECTED: " + dialogueNode.text);
			}
		}
		// currentDialogue must already be assigned, as this writes into it.
		DialogueGroup.currentDialogue.node = dialogueNode.id;
		if (useOrDontUse)
		{
			if (current.type != DialogueGroup.NodeType.connectionToNew)
			{
				this.PerformNode(dialogueNode);
			}
			else
			{
				// After a connectionToNew step the next node belongs to connectedDealioA, so that
				// group performs it and resolves later ids in its own node array.
				this.connectedDealioA.PerformNode(dialogueNode);
			}
		}
	}

	/// <summary>
	/// Returns the id, not the index, of the first node with exactly this text, or -1.
	/// </summary>
	public int FindNodeWithText(string str)
	{
		for (int i = 0; i < this.nodes.Length; i++)
		{
			if (this.nodes[i].text == str)
			{
				return this.nodes[i].id;
			}
		}
		return -1;
	}

	public DialogueGroup.DialogueNode GetNextNode(DialogueGroup.DialogueNode n)
	{
		if (n.type == DialogueGroup.NodeType.condition || n.type == DialogueGroup.NodeType.customCondition)
		{
			// Condition nodes take connection 0 when the condition holds and connection 1
			// otherwise, so they need at least two connections.
			if (n.ConditionIsMet(DialogueGroup.whoIsCurrentlyTalking, this))
			{
				return this.GetNode(n.connections[0].connectsTo);
			}
			return this.GetNode(n.connections[1].connectsTo);
		}
		else
		{
			if (n.type == DialogueGroup.NodeType.randomConnection)
			{
				// The integer overload of Random.Range excludes the upper bound, so with 3
				// connections the index is 0, 1 or 2.
				return this.GetNode(n.connections[UnityEngine.Random.Range(0, n.connections.Length)].connectsTo);
			}
			if (n.type == DialogueGroup.NodeType.connectionToNew)
			{
				// The node text names a helper label in connectedDealioA; the handler switches to
				// that group and the speaker's saved status for it is pointed at the target node.
				DialogueGroup.DialogueNode nodeByHelperLabel = this.connectedDealioA.GetNodeByHelperLabel(n.text);
				DialogueHandler.I().SetDealio(this.connectedDealioA, DialogueGroup.whoIsCurrentlyTalking, false);
				NPCStatus.Get(DialogueGroup.whoIsCurrentlyTalking).GetDialogueStatus(this.connectedDealioA).node = nodeByHelperLabel.id;
				return nodeByHelperLabel;
			}
			// Responses, quest events and other single-path types follow their first connection.
			return this.GetNode(n.connections[0].connectsTo);
		}
	}

	/// <summary>
	/// Logic nodes recurse through SetNextDialogueItem with useOrDontUse true, so conditions,
	/// responses and random picks resolve at once until a displaying node stops. The branches are
	/// separate ifs; only the first five return early.
	/// </summary>
	public void PerformNode(DialogueGroup.DialogueNode node)
	{
		if (node.type == DialogueGroup.NodeType.condition || node.type == DialogueGroup.NodeType.customCondition)
		{
			this.SetNextDialogueItem(node, 0, true);
			return;
		}
		if (node.type == DialogueGroup.NodeType.response)
		{
			this.SetNextDialogueItem(node, 0, true);
			return;
		}
		if (node.type == DialogueGroup.NodeType.randomConnection)
		{
			this.SetNextDialogueItem(node, 0, true);
			return;
		}
		if (node.type == DialogueGroup.NodeType.dialogue)
		{
			DialogueHelper.I().ShowDialogue(DialogueGroup.whoIsCurrentlyTalking);
			return;
		}
		if (node.type == DialogueGroup.NodeType.playerDialogue)
		{
			DialogueHelper.I().ShowDialogue(DialogueGroup.whoIsCurrentlyTalking);
			return;
		}
		if (node.type == DialogueGroup.NodeType.dialogueAction)
		{
			if (node.action == DialogueGroup.DialogueAction.endDialogue || node.action == DialogueGroup.DialogueAction.endDialogueCutscene)
			{
				// talkyIndex counts finished groups in the talkyOrder queue. When the queue runs
				// out and a lateTalky is waiting, it becomes a one-item queue restarted at zero,
				// so it plays before the dialogue closes.
				DialogueHelper.talkyIndex++;
				if (DialogueHelper.talkyIndex >= DialogueHelper.talkyOrder.Length && DialogueHelper.lateTalky != null)
				{
					DialogueHelper.talkyOrder = new DialogueGroup[]
					{
						DialogueHelper.lateTalky
					};
					DialogueHelper.talkyIndex = 0;
					DialogueHelper.lateTalky = null;
				}
				// Still exhausted: close the UI, end the dialogue into normal or cutscene state
				// depending on the action, clear the queue and end the cutscene tree. Otherwise
				// the next queued group is shown.
				if (DialogueHelper.talkyIndex >= DialogueHelper.talkyOrder.Length)
				{
					DialogueHelper.CloseIfInstanced();
					DialogueHandler.I().EndDialogue((node.action == DialogueGroup.DialogueAction.endDialogue) ? GameManager.GameState.normal : GameManager.GameState.cutscene, true);
					DialogueHelper.talkyOrder = null;
					NewCutsceneSystem.TreeEnded(false);
				}
				else
				{
					DialogueHelper.I().ShowDialogue(DialogueGroup.whoIsCurrentlyTalking);
				}
			}
			if (node.action == DialogueGroup.DialogueAction.hideDialogue)
			{
				DialogueHelper.CloseIfInstanced();
			}
			if (node.action == DialogueGroup.DialogueAction.shooPlayer)
			{
				DialogueHandler.I().ShooPlayerAndExitDialogue();
				DialogueHelper.talkyOrder = null;
			}
			if (node.action == DialogueGroup.DialogueAction.launchBattle)
			{
				// Closes the UI, starts a battle with the current speaker, ends the cutscene tree
				// and puts the game into battle state.
				DialogueHelper.CloseIfInstanced();
				NPCController.Get(DialogueGroup.whoIsCurrentlyTalking).MakeBattle();
				NewCutsceneSystem.TreeEnded(true);
				DialogueHandler.I().EndDialogue(GameManager.GameState.battle, true);
			}
			// Every action records the next node; only hideDialogue performs it at once, so the
			// conversation continues after the box is hidden.
			this.SetNextDialogueItem(node, 0, node.action == DialogueGroup.DialogueAction.hideDialogue);
		}
		// Legacy and new broadcast nodes send their message without advancing from here.
		if (node.type == DialogueGroup.NodeType.legacyBroadcast)
		{
			this.LegacyBroadcastMessage(node.text);
		}
		if (node.type == DialogueGroup.NodeType.broadcast)
		{
			this.BroadcastMessage_New(node);
		}
		if (node.type == DialogueGroup.NodeType.questEvent)
		{
			// The event is logged before moving on, then the next node runs immediately.
			QuestManager.I().LogCustomQuestEvent(node.text);
			this.SetNextDialogueItem(node, 0, true);
		}
		if (node.type == DialogueGroup.NodeType.connectionToNew)
		{
			// Same handoff as in GetNextNode, but the connected group performs the target node
			// directly instead of returning it.
			DialogueGroup.DialogueNode nodeByHelperLabel = this.connectedDealioA.GetNodeByHelperLabel(node.text);
			DialogueHandler.I().SetDealio(this.connectedDealioA, DialogueGroup.whoIsCurrentlyTalking, false);
			NPCStatus.Get(DialogueGroup.whoIsCurrentlyTalking).GetDialogueStatus(this.connectedDealioA).node = nodeByHelperLabel.id;
			this.connectedDealioA.PerformNode(nodeByHelperLabel);
		}
	}

	private void BroadcastMessage_New(DialogueGroup.DialogueNode node)
	{
		DialogueMessageReciever.I().Msg(node, this);
	}

	/// <summary>
	/// Splits "message|parameter"; without a pipe the parameter is an empty string, and segments
	/// after the second are ignored.
	/// </summary>
	private void LegacyBroadcastMessage(string message)
	{
		string[] array = message.Split(new char[]
		{
			'|'
		});
		if (array.Length == 1)
		{
			this.LegacyBroadcastMessage(message, "");
			return;
		}
		this.LegacyBroadcastMessage(array[0], array[1]);
	}

	/// <summary>
	/// A message without a dot goes to the first EventChain_Default found in the scene. A dotted
	/// message such as "Abc.Run" calls Run on the first WorldEventChain whose type name is
	/// "EventChain_Abc"; if none matches, nothing is sent.
	/// </summary>
	private void LegacyBroadcastMessage(string message, string parameter)
	{
		string[] array = message.Split(new char[]
		{
			'.'
		});
		if (array.Length == 1)
		{
			UnityEngine.Object.FindObjectOfType<EventChain_Default>().gameObject.SendMessage(message, parameter);
			return;
		}
		WorldEventChain[] array2 = UnityEngine.Object.FindObjectsOfType<WorldEventChain>();
		for (int i = 0; i < array2.Length; i++)
		{
			if (array2[i].GetType().ToString() == "EventChain_" + array[0])
			{
				array2[i].SendMessage(array[1], parameter, SendMessageOptions.DontRequireReceiver);
				return;
			}
		}
	}

	/// <summary>
	/// Null entries are skipped so partly filled arrays can be checked.
	/// </summary>
	private bool AlreadyAssignedID(int id)
	{
		for (int i = 0; i < this.nodes.Length; i++)
		{
			if (this.nodes[i] != null && this.nodes[i].id == id)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the smallest non-negative id not in use; ids {0, 1, 3} give 2, and a null or empty
	/// array gives 0.
	/// </summary>
	public int GetUnusedID()
	{
		if (this.nodes == null || this.nodes.Length == 0)
		{
			return 0;
		}
		int num = 0;
		while (this.AlreadyAssignedID(num))
		{
			num++;
		}
		return num;
	}

	/// <summary>
	/// Group that connectionToNew nodes jump into; it must be set on any group containing such
	/// nodes.
	/// </summary>
	public DialogueGroup connectedDealioA;

	/// <summary>
	/// Connections refer to node ids, not array positions.
	/// </summary>
	public DialogueGroup.DialogueNode[] nodes;

	public bool useAngle;

	public float angle;

	/// <summary>
	/// Static, so only one conversation's speaker is tracked at a time.
	/// </summary>
	public static NPCName whoIsCurrentlyTalking;

	public static NPCName[] whoElseIsCurrentlyTalking;

	/// <summary>
	/// Its node field records the current position in the active group.
	/// </summary>
	public static DialogueHandler.DialogueStatus currentDialogue;

	public bool forceZoom;

	/// <summary>
	/// Quest read by the QuestHasReward, QuestHasItemToStart and QuestRequirementsFulfilled checks.
	/// </summary>
	public QuestStatus associatedQuest;

	public enum NodeType
	{
		dialogue,
		response,
		condition,
		legacyBroadcast,
		dialogueAction,
		randomConnection,
		connectionToNew,
		customCondition,
		questEvent,
		playerDialogue,
		broadcast
	}

	[Serializable]
	public class DialogueNode
	{
		/// <summary>
		/// Places the new editor node 75 units below the node it comes from, or below a default
		/// 300x100 rect at the origin when from is null. Response, action and legacy broadcast
		/// nodes get a smaller box and their own placeholder text; condition nodes get a shorter
		/// box. New nodes start with no connections.
		/// </summary>
		public DialogueNode(DialogueGroup.DialogueNode from, DialogueGroup.NodeType t, int useID)
		{
			Rect rect = (from == null) ? new Rect(0f, 0f, 300f, 100f) : from.editorRect;
			this.type = t;
			this.text = "text";
			this.editorRect = new Rect(rect.x, rect.yMax + 75f, 200f, 50f);
			if (this.type == DialogueGroup.NodeType.response || this.type == DialogueGroup.NodeType.dialogueAction || this.type == DialogueGroup.NodeType.legacyBroadcast)
			{
				if (this.type != DialogueGroup.NodeType.legacyBroadcast)
				{
					this.text = "ok";
				}
				else
				{
					this.text = "broadcastThis";
				}
				this.editorRect = new Rect(rect.x, rect.yMax + 75f, 100f, 40f);
			}
			if (this.type == DialogueGroup.NodeType.condition)
			{
				this.editorRect = new Rect(rect.x, rect.yMax + 75f, 200f, 40f);
			}
			this.id = useID;
			this.connections = new DialogueGroup.Connection[0];
		}

		/// <summary>
		/// Value 0 returns plain text, 1 orange with a (~) prefix, 2 green inside comment marks,
		/// and any other value red with (hidden).
		/// </summary>
		public string GetRichText()
		{
			if (this.wipOrHiddenOrSomething == 0)
			{
				return this.text;
			}
			if (this.wipOrHiddenOrSomething == 1)
			{
				return "<color=orange>(~)[nnn]</color>".Replace("[nnn]", this.text);
			}
			if (this.wipOrHiddenOrSomething == 2)
			{
				return "<color=green>/*[nnn]*/</color>".Replace("[nnn]", this.text);
			}
			return "<color=red>(hidden)[nnn]</color>".Replace("[nnn]", this.text);
		}

		/// <summary>
		/// Only response nodes can be pressed. One connection always allows it; with two, the
		/// second target is evaluated as a condition; any other count disables the button.
		/// </summary>
		public bool ButtonCanBePressed(DialogueGroup g)
		{
			if (this.type != DialogueGroup.NodeType.response)
			{
				return false;
			}
			if (this.connections.Length == 1)
			{
				return true;
			}
			return this.connections.Length == 2 && g.GetNode(this.connections[1].connectsTo).ConditionIsMet(DialogueGroup.whoIsCurrentlyTalking, g);
		}

		/// <summary>
		/// Responses are listed only when the first connection leads to a response node; otherwise
		/// a single "null" entry is returned. The developer-only filter matches
		/// GetResponsesPossible, so both arrays line up by index.
		/// </summary>
		public string[] GetResponses(DialogueGroup g)
		{
			Debug.Log("INDEX:" + g.GetNodeIndex(this.id).ToString());
			DialogueGroup.DialogueNode nextNode = this.GetNextNode(g, this.id);
			if (nextNode == null || nextNode.type != DialogueGroup.NodeType.response)
			{
				return new string[]
				{
					"null"
				};
			}
			List<string> list = new List<string>();
			for (int i = 0; i < this.connections.Length; i++)
			{
				DialogueGroup.DialogueNode node = g.GetNode(this.connections[i].connectsTo);
				if (!node.isDeveloperOnly || DeveloperSettings.Get().UglyDevTools())
				{
					list.Add(node.GetRichText());
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// fromID is used only in the log message.
		/// </summary>
		private DialogueGroup.DialogueNode GetNextNode(DialogueGroup g, int fromID = -11111)
		{
			if (this.connections == null || this.connections.Length == 0)
			{
				Debug.LogError("trying to go to next node but this node has no connections, falling back to default node (from id: [id], from DialogueGroup: [g])".Replace("[id]", fromID.ToString()).Replace("[g]", g.name));
				return g.nodes[0];
			}
			return g.GetNode(this.connections[0].connectsTo);
		}

		/// <summary>
		/// Parallel to GetResponses: one flag per visible response, or a single true when the next
		/// node is not a response.
		/// </summary>
		public bool[] GetResponsesPossible(DialogueGroup g)
		{
			DialogueGroup.DialogueNode nextNode = this.GetNextNode(g, -11111);
			if (nextNode == null || nextNode.type != DialogueGroup.NodeType.response)
			{
				return new bool[]
				{
					true
				};
			}
			List<bool> list = new List<bool>();
			for (int i = 0; i < this.connections.Length; i++)
			{
				DialogueGroup.DialogueNode node = g.GetNode(this.connections[i].connectsTo);
				if (!node.isDeveloperOnly || DeveloperSettings.Get().UglyDevTools())
				{
					list.Add(node.ButtonCanBePressed(g));
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// x is the threshold for level and count checks, so x = 3 passes with a highest level of 3
		/// or more. Condition values outside the switch and nodes of any other type count as met;
		/// customCondition nodes defer to DialogueConditionChecker with their text.
		/// </summary>
		public bool ConditionIsMet(NPCName whom, DialogueGroup src)
		{
			if (this.type == DialogueGroup.NodeType.condition)
			{
				switch (this.condition)
				{
				case DialogueGroup.Condition.PlayerHasLivingOoblet:
					return OobletManager.I().PlayerHasFollowBabies(true);
				case DialogueGroup.Condition.NPCHasOoblet:
					return WorldManager.I().NPCHasFollowBabies(whom);
				case DialogueGroup.Condition.PlayerWonBattle:
					return OobletManager.I().playerWonLastBattle;
				case DialogueGroup.Condition.PlayerHasLevelXOoblet:
					return OobletManager.I().HighestLevelFollowBaby() >= this.x;
				case DialogueGroup.Condition.PlayerHasXLivingOoblets:
					return OobletManager.I().NumberOfFollowBabies(true) >= this.x;
				case DialogueGroup.Condition.DeveloperMode:
					return DeveloperSettings.Get().UglyDevTools();
				case DialogueGroup.Condition.QuestRequirementsFulfilled:
				{
					QuestStatus questStatus = null;
					if (src.associatedQuest == null)
					{
						Debug.LogError("you really should use a parameter here! fix it!");
						// Without an associated quest it logs, then falls back to the speaker's
						// most recent quest.
						questStatus = NPCStatus.Get(DialogueGroup.whoIsCurrentlyTalking).MostRecentQuest();
					}
					else
					{
						questStatus = QuestManager.I().GetQuestByData(src.associatedQuest.questData);
					}
					if (questStatus == null)
					{
						Debug.LogError("couldn't find quest!");
						return false;
					}
					return questStatus.AllSubQuestsDone(true);
				}
				case DialogueGroup.Condition.PlayerCancelledBattle:
					return OobletManager.I().playerCancelledBattle;
				case DialogueGroup.Condition.PlayerHasEqualOrMoreOoblets:
					return OobletManager.I().NumberOfFollowBabies(true) >= StaticNPCData.Get(whom).ooblets.Length;
				case DialogueGroup.Condition.PlayerHasOoblets:
					return OobletManager.I().PlayerHasFollowBabies(false);
				}
			}
			return this.type != DialogueGroup.NodeType.customCondition || DialogueConditionChecker.CheckCustomCondition(this.text, src);
		}

		/// <summary>
		/// The cache is valid only while its id matches the requested connection's target, so
		/// asking for another index reloads it.
		/// </summary>
		public DialogueGroup.DialogueNode CachedConnection(int connectionIndex, DialogueGroup dg)
		{
			if (this.cachedConnection == null || this.cachedConnection.id != this.connections[connectionIndex].connectsTo)
			{
				this.cachedConnection = dg.GetNode(this.connections[connectionIndex].connectsTo);
			}
			return this.cachedConnection;
		}

		public void ClearCachedConnection()
		{
			this.cachedConnection = null;
		}

		public int id;

		public string helperLabel;

		public string text;

		public string msg_parameter;

		public bool msg_yieldDialogue;

		public bool msg_sendToEventChain;

		public bool msg_performWhenDialogueOver = true;

		public bool isDeveloperOnly;

		public DialogueGroup.Connection[] connections;

		/// <summary>
		/// Not serialized, so it is empty after loading and filled on first use.
		/// </summary>
		[NonSerialized]
		private DialogueGroup.DialogueNode cachedConnection;

		public DialogueGroup.NodeType type;

		public DialogueGroup.DialogueGesture gesture;

		public DialogueGroup.DialogueFX fx;

		public DialogueGroup.DialogueEmote emote;

		public DialogueGroup.Condition condition;

		public DialogueGroup.DialogueAction action;

		/// <summary>
		/// Threshold for the level and count conditions.
		/// </summary>
		public int x;

		public bool isBinary;

		/// <summary>
		/// Selects the marker applied by GetRichText.
		/// </summary>
		public int wipOrHiddenOrSomething;

		public bool hideInEditor;

		public bool dialogueHasResponseTypeB;

		public NPCName secondaryNPC;

		public DialogueGroup.DialogueCutsceneCam cutsceneCam;

		public Rect editorRect = new Rect(0f, 0f, 200f, 50f);

		public bool locked = true;
	}

	public enum DialogueGesture
	{
		none,
		insult,
		waving,
		victory,
		whatever,
		exciteClap,
		bow,
		whee,
		sulk,
		hokeyPokeySpin,
		legYay,
		shrug_legacy,
		shrug2,
		wave,
		wave2,
		wave3,
		wave4,
		yay,
		hey,
		pleaseDont,
		pleaseNo,
		wave11,
		wave12,
		shucks,
		handsOnHips,
		handsOnHipsNo,
		handsOnHipYes,
		headScratchNo,
		lookRightLeft,
		palmUpRight,
		palmUpRightHigh,
		palmUpRightNo,
		pointSelfPalm,
		shock,
		shrug,
		shrugNo,
		shrugYes,
		scaryJazzyHands
	}

	public enum DialogueFX
	{
		none,
		alarmed,
		gotADailyo,
		quest
	}

	public enum DialogueEmote
	{
		none,
		laugh,
		ohno,
		horror,
		goofy,
		crying,
		sad,
		woah,
		hmmm,
		eee,
		happy
	}

	public enum Condition
	{
		PlayerHasLivingOoblet,
		NPCHasOoblet,
		PlayerWonBattle,
		PlayerHasLevelXOoblet,
		PlayerHasXLivingOoblets,
		DeveloperMode,
		QuestRequirementsFulfilled,
		PlayerCancelledBattle,
		PlayerHasEqualOrMoreOoblets,
		PlayerHasOoblets
	}

	public enum DialogueAction
	{
		endDialogue,
		hideDialogue,
		endDialogueCutscene,
		shooPlayer,
		launchBattle
	}

	[Serializable]
	public class Connection
	{
		public Connection(int c)
		{
			this.connectsTo = c;
		}

		/// <summary>
		/// Target node id, resolved through GetNode.
		/// </summary>
		public int connectsTo;

		public int renderMode;
	}

	[Serializable]
	public class DialogueCutsceneCam
	{
		public bool isNotNull;

		public CameraSetting cs;

		public float rotOffset;

		public float zoomOffset;

		public bool slowSwitch;
	}

	public enum ScheduleTag
	{
		main,
		specialOneOff,
		atWork,
		shopping,
		walking,
		quest,
		rerouter,
		daily,
		fallback,
		danceBarnBattle
	}
}
