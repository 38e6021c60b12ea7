using UnityEngine;
using static NumberLibrary;

/// <summary>
/// A list of particles to play, only used for the battle system.
/// </summary>
public class BattleParticles : ScriptableObject
{
    //fields
    public ParticleHelper[] particles;
    public float globalDelay;

    //this class is a helper class used only by this one, not part of any other system
    [System.Serializable]
    public class ParticleHelper
    {
        //fields
        public GameObject prefab;
        public ParticlePosition position;
        public ParticleRotation rotation;
        public Vector3 rotationOffset;
        public float positionMultiplier = 1f;
        public float scaleMultiplier = 1f;
        public float delay;
        public bool doRecolor;
        public Color recolor = Color.white;

        //coroutines
        public System.Collections.IEnumerator PlayWithDelay(Transform source, Transform target, float globalDelay)
        {
            // The per-particle delay and the shared delay add; 0.2 plus 0.5 waits 0.7 seconds
            // before spawning.
            yield return new WaitForSeconds(delay + globalDelay);
            // Play is called without a BattleEffect here, so delayed particles are never
            // registered.
            Play(source, target);
        }

        //methods
        public void Play(Transform source, Transform target, BattleEffect pbe = null) {
            // The effect is registered only when both a BattleEffect is given and something was
            // spawned.
            GameObject instantiated = Play_CalculatePosAndOr(source, target);
            if (pbe != null && instantiated != null)
            {
                pbe.RegisterVfx(instantiated, target);
            }
        }

        /// <summary>
        /// The main bit that will actually play an effect
        /// </summary>
        public GameObject Play_CalculatePosAndOr(Transform source, Transform target)
        {
            //what position the particles should go to
            Vector3 pos = GetPosition(source, target);

            //how the particles should rotate
            Quaternion rot = GetRotation(source, target);

            //spawn it
            GameObject inst = Instantiate(prefab, pos, rot);
            // Scales relative to the prefab's own scale, so 2 on a prefab scaled 0.5 gives 1.
            inst.transform.localScale *= this.scaleMultiplier;

            // Recolouring happens after scaling and on the spawned copy, leaving the prefab asset
            // untouched.
            if(doRecolor)
            {
                GraphicsLibrary.RecolourParticles(inst.transform, this.recolor);
            }

            return inst;
        }
        private Vector3 GetPosition(Transform source, Transform target)
        {
            switch(this.position)
            {
                //position in front of the target, in the direction they're facing
                case ParticlePosition.inFrontOfTarget:
                    // Subtracting the reversed forward adds forward, so a multiplier of 2 puts the
                    // effect 2 units ahead of the target.
                    var dir = target.forward * -1;
                    dir *= positionMultiplier;
                    return target.position - dir;

                //position above the target's feet
                case ParticlePosition.aboveTargetFeet:
                    return target.position + Vector3.up * positionMultiplier;

                //position above the source's feet
                case ParticlePosition.aboveSourceFeet:
                    return source.position + Vector3.up * positionMultiplier;

                //position in front of the source, in the direction it's facing
                case ParticlePosition.inFrontOfSource:
                    // Same double negation as the target case: the result is source position plus
                    // forward times the multiplier.
                    var dir2 = source.forward * -1;
                    dir2 *= positionMultiplier;
                    return source.position - dir2;

                //position is no different from the raw source's position
                case ParticlePosition.fromSourceInFrontOfTarget:
                // fromSourceInFrontOfTarget and any unlisted value both spawn exactly at the
                // source.
                default:
                    return source.position;
            }
            
        }

        private Quaternion GetRotation(Transform source, Transform target)
        {
            switch(this.rotation)
            {
                //same as prefab
                case ParticleRotation.prefabRotation:
                    return prefab.transform.rotation * Quaternion.Euler(rotationOffset);

                //look towards the target
                case ParticleRotation.lookAtTarget:
                    // LookRotation needs a non-zero direction; source and target at the same spot
                    // give a zero vector.
                    return Quaternion.LookRotation(target.position - source.position) * Quaternion.Euler(rotationOffset);

                //look towards the source (the source is facing the target but this orients it to look the source)
                case ParticleRotation.lookAtSource:
                    // Faces back along the source's facing, the offset then applied in that local
                    // frame.
                    return Quaternion.LookRotation(-source.forward) * Quaternion.Euler(rotationOffset);

                // Unlike the other cases, rotationOffset is not applied here.
                case ParticleRotation.identity:
                    return Quaternion.identity;


                //identity rotation, ignore the offset as well
                case ParticleRotation.random:
                // random falls through to identity and also ignores rotationOffset.
                default:
                    return Quaternion.identity;
            }
        }

        /// <summary>
        /// the child at root/myCenter in its hierarchy, which is the target for battle effects
        /// </summary>
        public Transform FindCenter(Transform of)
        {
            // The path is relative to the given transform, so the child must sit at exactly
            // root/myCenter beneath it.
            Transform t = of.Find("root/myCenter");
            if(t == null)
            {
                Debug.LogWarning(of.gameObject.name + " has no center point defined!");
                // Falling back to the object itself keeps effects playable, at its pivot rather
                // than its centre.
                return of;
            }
            return t;
        }

        //enum
        public enum ParticlePosition { inFrontOfTarget, aboveTargetFeet, fromSourceInFrontOfTarget, inFrontOfSource, aboveSourceFeet }
        /// <summary>
        /// New values go at the end; reordering would change which option serialized assets refer
        /// to.
        /// </summary>
        public enum ParticleRotation { prefabRotation, random, lookAtTarget, identity, lookAtSource }
    }
}
