/*
 * Holds the player's animation clip entries and idle clips in a ScriptableObject reached through
 * DataLibrary. Clips are looked up by name, and DebugGUI draws one button per entry that plays
 * that clip on the player with multiplier 1.
 */
using System;
using UnityEngine;


public class PlayerAnimationLibrary : ScriptableObject
{
	public static PlayerAnimationLibrary Get(){return DataLibrary.Get().playerAnimationLibrary; }


	[Serializable]
	public class AnimationClipHolder
	{
		public string name;
		public AnimationClip clip;
		public bool wholeBody = false;
		public float playbackMultiplier = 1;
		public bool snapback = true;

	}
	[Serializable]
	public class AnimationIdleHolder
	{
		public AnimationClip clip;
		public bool doSyncWithMusic;
		public float speedMultiplier;
	}
	/// <summary>
	/// Linear search by exact name; with repeated names the first wins, and null means no entry
	/// matched.
	/// </summary>
	public AnimationClipHolder GetClip(string clip)
	{
		for (int i = 0; i < playerClips.Length; i++)
		{
			if(playerClips[i].name == clip)
			{
				return playerClips[i];
			}
		}
		return null;
	}
    public static void Static_DebugGUI()
    {
        Get().DebugGUI();
    }
    public void DebugGUI()
    {
        foreach (AnimationClipHolder i in playerClips)
        {
            if (GUILayout.Button(i.name))
            {
                Player.instance.PA().PlayClip(i.name, 1);
            }
        }
    }
    
    public AnimationClipHolder[] playerClips;
	public AnimationIdleHolder[] playerIdles;
	public AnimationClip[] clipsToAdd;
	public AnimatorOverrideController overrideController;

	public string fruityGet;
	public string snapBranch;
	public string pickupTrashAnimation;
	
}
