/*
 * Plays footstep dust and sound, one foot per call to FootA or FootB. Each step reads the surface
 * tag under the object from SceneData and plays a random clip from the matching set. Start caches
 * those sets from AudioLibrary.
 */
using UnityEngine;

public class FootSteps : MonoBehaviour
{
    public enum FootTag
    {
        grass = 0,
        stone = 1,
        gravel = 2,
        wood = 3,
        sand = 4,
    }

    private AudioProperties[] grassSounds;
    private AudioProperties[] stoneSounds;
    private AudioProperties[] gravelSounds;
    private AudioProperties[] woodSounds;
    private AudioProperties[] sandSounds;
    public bool justUseAnimationEvents = true;
    public float volume = 1;

    public ParticleSystem rightFootDust;
    public ParticleSystem leftFootDust;
    public bool disableDust;
    /// <summary>
    /// Keeps its last value when SceneData is absent. It starts as grass, the enum's zero value.
    /// </summary>
    FootTag footTag;
    
    // Start is called before the first frame update
    void Start()
    {
        grassSounds = AudioLibrary.Get().softGroundFeetSounds;
        stoneSounds = AudioLibrary.Get().stoneFeet;
        gravelSounds = AudioLibrary.Get().gravelFeet;
        woodSounds = AudioLibrary.Get().woodFeet;
        sandSounds = AudioLibrary.Get().sandFeet;
    }

    void CheckGroundTag()
    {
        if (SceneData.instance == null)
            return;

        // Sampled on every step, so walking onto a new surface changes the sound at the next
        // footstep.
        footTag = SceneData.instance.GetFootAudioTag(transform.position);

    }

    public void FootA()
    {

        if (leftFootDust != null && !disableDust)
            leftFootDust.Play();

        // Steps that arrive before Start has cached the sound sets find grassSounds null and stay
        // silent, though the dust still plays.
        if (grassSounds == null || grassSounds.Length == 0)
            return;

        PlayFoot();
    }
    public void FootB()
    {
        if (rightFootDust != null && !disableDust)
            rightFootDust.Play();

        if (grassSounds == null || grassSounds.Length == 0)
            return;

        PlayFoot();

    }

    void PlayFoot()
    {
        CheckGroundTag();
        // A tag outside these five cases plays nothing.
        if (footTag == FootTag.grass)
        {
            // Random.Range with ints excludes the upper bound, so every clip in the set can be
            // picked. The last argument is 1.3 instead of 1 while the player sprints.
            AudioManager.Play3DClip(grassSounds[Random.Range(0, grassSounds.Length)], transform.position, volume, Player.playerIsSprinting ? 1.3f : 1);
        }
        else if (footTag == FootTag.stone)
        {
            AudioManager.Play3DClip(stoneSounds[Random.Range(0, stoneSounds.Length)], transform.position, volume, Player.playerIsSprinting ? 1.3f : 1);
        }
        else if (footTag == FootTag.gravel)
        {
            AudioManager.Play3DClip(gravelSounds[Random.Range(0, gravelSounds.Length)], transform.position, volume, Player.playerIsSprinting ? 1.3f : 1);
        }
        else if (footTag == FootTag.wood)
        {
            AudioManager.Play3DClip(woodSounds[Random.Range(0, woodSounds.Length)], transform.position, volume, Player.playerIsSprinting ? 1.3f : 1);
        }
        else if (footTag == FootTag.sand)
        {
            AudioManager.Play3DClip(sandSounds[Random.Range(0, sandSounds.Length)], transform.position, volume, Player.playerIsSprinting ? 1.3f : 1);
        }


    }
}
