/*
 * Passes each collider from OnTriggerEnter to the onTriggerEnterEvent delegate, which starts as a
 * no-op.
 */
using System;
using UnityEngine;

namespace Fenmetro
{
    public class TriggerEventsDetector : MonoBehaviour
    {
        public Action<Collider> onTriggerEnterEvent = (Collider other) => { };

        void OnTriggerEnter(Collider other)
        {
            onTriggerEnterEvent(other);
        }
    }
}
