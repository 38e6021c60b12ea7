/*
 * In Start, plays each tower's particle system if that tower's town project is done; the state is
 * checked only then.
 */
using UnityEngine;

public class OobnetSignal : MonoBehaviour
{
    public ParticleSystem badgetown;
    public ParticleSystem mamoonia;
    public ParticleSystem nullwhere;

    void Start()
    {
        var bg = TownProjectState.Get(TownProjects.TownProjectTag.badgetownOobnetTower).IsDone();
        var ma = TownProjectState.Get(TownProjects.TownProjectTag.mamooniaTower).IsDone();
        var nl = TownProjectState.Get(TownProjects.TownProjectTag.nullwhereTower).IsDone();

        if (bg) badgetown.Play();
        if (ma) mamoonia.Play();
        if (nl) nullwhere.Play();

        return;
    }
}
