/*
 * Drives three particle effects for a runner. One is a position effect that plays or stops based
 * on a time value. Boost and obstacle bursts are restarted from their original parent and local
 * offset, then carried along after a target. Start records each burst's parent and local position.
 * The Throw methods use those records to put a burst back before replaying it, so Start must have
 * run before any throw.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RunnerSunnyTrails : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem positionParticles;
    [SerializeField]
    private List<ParticleSystem> boostParticles;
    /// <summary>
    /// Holds one entry per element of boostParticles, in the same order, because
    /// ThrowBoostParticles uses a single index for both lists.
    /// </summary>
    private List<Transform> boostParticlesParents;
    private List<Vector3> boostParticlesLocalPositions;
    [SerializeField]
    private ParticleSystem obstacleParticles;
    private Transform obstacleParticlesParent;
    private Vector3 obstacleParticlesLocalPosition;
    private void Start()
    {
        obstacleParticlesLocalPosition = obstacleParticles.transform.localPosition;
        obstacleParticlesParent = obstacleParticles.transform.parent;
        boostParticlesParents = new List<Transform>();
        boostParticlesLocalPositions = new List<Vector3>();
        foreach (var boostParticle in boostParticles)
        {
            boostParticlesParents.Add(boostParticle.transform.parent);
            boostParticlesLocalPositions.Add(boostParticle.transform.localPosition);
        }
    }

    /// <summary>
    /// Any time below 3 stops the position effect, and 3 or more starts it. Play and Stop are
    /// called only when the state actually changes, so calling this every frame does not restart
    /// the effect.
    /// </summary>
    public void PositionParticlesSet(float time)
    {
        var main = positionParticles.main;
        if (time < 3)
        {
            if (positionParticles.isPlaying)
            {
                positionParticles.Stop();
            }
        }
        else
        {
            if (!positionParticles.isPlaying)
            {
                positionParticles.Play();
            }
        }
    }

    public void EnablePositionParticles(bool enable)
    {
        var emission = positionParticles.emission;
        emission.enabled = enable;
    }

    public void EnableBoostParticles(bool enable)
    {
        foreach (var boostParticle in boostParticles)
        {
            var emission = boostParticle.emission;
            emission.enabled = enable;
        }
    }

    /// <summary>
    /// The boost particles go back to their recorded parent and offset and restart, and each one
    /// then follows newParent. With loop set, each system loops for timerBoost seconds and then
    /// stops looping, so it dies out on its own.
    /// </summary>
    public void ThrowBoostParticles(Transform newParent, bool loop = false, float timerBoost = 0)
    {
        for (int i = 0; i < boostParticles.Count; i++)
        {
            boostParticles[i].Stop();
            boostParticles[i].transform.parent = boostParticlesParents[i];
            boostParticles[i].transform.localPosition = boostParticlesLocalPositions[i];
            boostParticles[i].Play();
            // The start position passed here is newParent's position, so the burst keeps
            // newParent's height at the moment of the throw.
            StartCoroutine(MoveParticle(boostParticles[i], newParent, newParent.transform.position));
            if (loop)
            {
                var main = boostParticles[i].main;
                main.loop = true;
                // The lambda captures this system's main module, so the delayed call turns looping
                // off on that same system.
                BaseSystem.Get().asyncUtils.DelayedAction(() =>
                {
                    main.loop = false;
                }, timerBoost);
            }
        }
    }

    public void ThrowObstacleParticles(Transform newParent)
    {
        obstacleParticles.Stop();
        obstacleParticles.transform.parent = obstacleParticlesParent;
        obstacleParticles.transform.localPosition = obstacleParticlesLocalPosition;
        obstacleParticles.Play();
        // Here the start position is the burst's own position after the reset, so the burst keeps
        // its original height.
        StartCoroutine(MoveParticle(obstacleParticles, newParent, obstacleParticles.transform.position));
    }

    /// <summary>
    /// The expression reduces to followTransform.position, with y then replaced. The effect tracks
    /// the target's x and z at a fixed height. Example: start (0,2,0) and target (5,7,3) give
    /// (5,2,3). The loop ends once the target is destroyed or the system stops playing.
    /// </summary>
    private IEnumerator MoveParticle(ParticleSystem particleSystem, Transform followTransform, Vector3 particleStartPos)
    {
        while (followTransform != null && particleSystem.isPlaying)
        {
            var position = particleStartPos - (particleStartPos - followTransform.position);
            position.y = particleStartPos.y;
            particleSystem.transform.position = position;
            yield return null;
        }
    }
}
