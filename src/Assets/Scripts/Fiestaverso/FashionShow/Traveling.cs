/*
 * Moves a signal in step with the music each frame. Its button model's "in" flag turns on once the
 * signal is at least as far from the launcher start as hitAreaStart. Normal signals are placed by
 * audio time on the line from their initial position through hit and report a timeout once past
 * finalPosition; signals with MLPAction.ANY follow the same line until they pass the launcher
 * center, then shrink their background images and report large-done once shrunk.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class Traveling : MonoBehaviour
{
    public Signal signal;
    public bool rtl;
    public float startTime;
    public float hitTime;
    public Action onTimedOut = () => { };
    public Action onLargeDone = () => { };

    void OnEnable()
	{
    }

    void Update()
    {
        Debug.Log("------------------------------START TRAVELING UPDATE");

        var distance = Vector3.Distance(this.signal.finalPosition, this.signal.transform.position);

        Debug.Log("------------------------------DISTANCE CALCULATED");
        
        var maxDistance = Vector3.Distance(
            signal.finalPosition,
            this.signal.signalLauncher.hitAreaStart.position);

        Debug.Log("------------------------------MAX DISTANCE CALCULATED");

        Debug.Log("------------------------------BEFORE FIRST IF");
        
        if (!this.signal.buttonFashion.model.animator.GetBool("in"))
        {
            Debug.Log("------------------------------FIRST IF");

            
            var v0 = this.signal.signalLauncher.hitAreaStart.transform.position - this.signal.signalLauncher.start.transform.position;
            var v1 = this.transform.position - this.signal.signalLauncher.start.transform.position;

            // Once set, the flag is not recomputed, because this block only runs while "in" is
            // false.
            var a = v0.magnitude <= v1.magnitude;

            this.signal.buttonFashion.model.animator.SetBool("in", a);
        }

        Debug.Log("------------------------------BEFORE SECOND IF");

        if (MLPAction.ANY != this.signal.action)
        {
            Debug.Log("------------------------------SECOND IF");

            // Position = hit − (hit − initial) × (hitTime − audioTime) / (hitTime − startTime): at
            // audioTime = startTime the signal is at initial, at hitTime it reaches hit, and later
            // it keeps moving past hit. hitTime must differ from startTime.
            var difTime = hitTime - startTime;
            var elapsed = hitTime - this.signal.source.time;
            var direction = signal.signalLauncher.hit.position - signal.initialPosition;

            this.signal.transform.position = signal.signalLauncher.hit.position - direction * (elapsed / difTime);

            var v0 = signal.finalPosition - signal.initialPosition;
            var v1 = signal.finalPosition - this.transform.position;

            // A negative dot product means the signal has passed finalPosition; Mathf.Sign gives 1
            // for zero, so sitting exactly on it is not a timeout.
            var sign = Mathf.Sign(Vector3.Dot(v0, v1));

            Debug.Log("------------------------------BEFORE SECOND AND A HALF IF");

            if (0 > sign)
            {
                Debug.Log("------------------------------SECOND AND A HALF IF");

                onTimedOut();
            }
        }
        else
        {
            Debug.Log("------------------------------FIRST ELSE");

            var v0 = this.signal.signalLauncher.center.position - this.transform.position;
            var v1 = this.signal.signalLauncher.center.position - this.signal.initialPosition;

            var sign = Vector3.Dot(v0, v1);

            Debug.Log("------------------------------BEFORE FIRST IF INSIDE ELSE");

            // Positive while the signal is still before the launcher center.
            if (0 < sign)
            {
                Debug.Log("------------------------------FIRST IF INSIDE ELSE");

                var difTime = hitTime - startTime;
                var elapsed = hitTime - this.signal.source.time;
                var direction = this.signal.signalLauncher.hit.position - this.signal.initialPosition;

                this.signal.transform.position = signal.signalLauncher.hit.position - direction * (elapsed / difTime);
            }
            else
            {
                Debug.Log("------------------------------FIRST ELSE INSIDE ELSE");

                var finished = false;

                foreach (var image in signal.buttonFashion.backgroundImages)
                {
                    var t0 = 236f;
                    // Each frame the width drops by 100 × speed × deltaTime but not below 236: 400
                    // wide, speed 2, deltaTime 0.02 gives 396.
                    var t1 = image.sizeDelta.x - 100f * signal.velocity.magnitude * Time.deltaTime;

                    image.sizeDelta = new Vector2(Mathf.Max(t0, t1), image.sizeDelta.y);

                    // finished is overwritten per image, so only the last image decides; with no
                    // images it stays false.
                    finished = t0 >= t1;
                }

                Debug.Log("------------------------------BEFORE FIRST IF INSIDE ELSE INSIDE ELSE");

                if (finished)
                {
                    Debug.Log("------------------------------FIRST IF INSIDE ELSE INSIDE ELSE");

                    onLargeDone();
                }
            }
        }

        Debug.Log("------------------------------END TRAVELING UPDATE");

    }
}
