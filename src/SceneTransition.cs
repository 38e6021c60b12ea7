/*
 * Describes one requested scene change: the target scene name and tag, entrance, fade timings,
 * travel mode and flags for what to load on arrival. Each constructor fills a different subset of
 * these fields.
 */
using UnityEngine;

public class SceneTransition
{
    //inside data
    public string _scene;
    public SceneTag _sceneTag;
    public int _entrance;

    //fade in/out data
    public float _fifoTime;
    public float _timeBetweenFifo;

    public TravelMode _modeOfTravel;
    public enum TravelMode { notApplicable, walk, simpleWalk, balloonOverworld, balloon, wake, fromSave, fromOobCoop, simplestWalk, trueInstant}

    public string customEntrance;

    //multiplayer "travel" data
    public SceneTag _sceneFrom;
    

    
    
    public bool complete;
    public bool enterNormalMode = true;
    public bool doPlayMusic = true;
    public bool doLoadNPCs = true;
    public bool doLoadFollowBabies = true;
    public FadeInFadeOut.fademode fadeMode;

    

    public SceneTransition(SceneTag sceneTo, float fifoTime, float timeBetweenFifo, TravelMode modeOfTravel)
    {
        // The actual scene name is picked from the tag's name list using the override index
        // WorldItemManager reports, so one tag can map to different scenes. Only this constructor
        // records the scene being left in _sceneFrom.
        _scene = SceneDataLibrary.Get().GetSceneInfo(sceneTo).sceneActualNames[WorldItemManager.I().GetSceneOverrideIndex(sceneTo)];
        _sceneFrom = GameManager.I().WhatSceneAreWeIn();
        _sceneTag = sceneTo;
        _fifoTime = fifoTime;
        _timeBetweenFifo = timeBetweenFifo;

        _modeOfTravel = modeOfTravel;
    }

    /// <summary>
    /// Returns the same instance so the call can be chained onto a constructor.
    /// </summary>
    public SceneTransition SetCustomEntrance(string name)
    {
        customEntrance = name;
        return this;
    }

    public SceneTransition(SceneTag scene, int entrance, float fifoTime, float timeBetweenFifo, TravelMode modeOfTravel)
    {
        _scene = SceneDataLibrary.Get().GetSceneInfo(scene).sceneActualNames[WorldItemManager.I().GetSceneOverrideIndex(scene)];
        _entrance = entrance;
        _fifoTime = fifoTime;
        _timeBetweenFifo = timeBetweenFifo;
        _modeOfTravel = modeOfTravel;
        _sceneTag = scene;
    }

    /// <summary>
    /// For raw scene names outside the tag system: the entrance is -1, and both the travel mode and
    /// the tag are notApplicable.
    /// </summary>
    public SceneTransition(string scene, float fifoTime, float timeBetweenFifo)
    {
        _scene = scene;
        _entrance = -1;
        _fifoTime = fifoTime;
        _timeBetweenFifo = timeBetweenFifo;
        _modeOfTravel = TravelMode.notApplicable;
        _sceneTag = SceneTag.notApplicable;
    }
}
