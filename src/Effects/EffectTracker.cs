/*
 * Makes this object follow a tracked GameObject in LateUpdate. It copies position with an offset
 * along the target's own axes, copies selected rotation axes plus an offset, and can match
 * renderer visibility to the target's active state. Nothing happens until SetTrackedObject
 * provides a target.
 */
using UnityEngine;

namespace Fenmetro
{
    public class EffectTracker : MonoBehaviour
    {
        public bool _tracksPosition;
        public bool _tracksRotationX;
        public bool _tracksRotationY;
        public bool _tracksRotationZ;
        public bool _worldRotationTracking;
        public bool _hideWithTrackedObject;
        public Vector3 _positionOffset;
        public Quaternion _rotationOffset = Quaternion.identity;

        private GameObject _trackedObject;
        private bool _hidden;

        public void SetTrackedObject(GameObject trackedObject)
        {
            _trackedObject = trackedObject;
        }

        public void SetHidden(bool how)
        {
            _hidden = how;
            // Inactive children are included, so renderers that are enabled later follow the
            // hidden state too.
            foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
            {
                r.enabled = !how;
            }
        }

        void LateUpdate()
        {
            // A destroyed target compares equal to null, so tracking stops without errors.
            if (_trackedObject == null)
            {
                return;
            }
            Transform tracked = _trackedObject.transform;
            if (_tracksPosition)
            {
                // The offset is applied along the target's forward, right and up. For example,
                // (0,1,2) places the object 2 units ahead of the target and 1 unit above it, in
                // the target's own frame.
                transform.position = tracked.position + tracked.forward * _positionOffset.z + tracked.right * _positionOffset.x + tracked.up * _positionOffset.y;
            }
            // This chooses between the target's world Euler angles and its angles relative to its
            // parent.
            Vector3 trackedEuler = _worldRotationTracking ? tracked.eulerAngles : tracked.localEulerAngles;
            Vector3 euler = _rotationOffset.eulerAngles;
            // Untracked axes keep this object's current world Euler value. Sums above 360 degrees
            // are fine, since Quaternion.Euler wraps them.
            transform.rotation = Quaternion.Euler(
                _tracksRotationX ? trackedEuler.x + euler.x : transform.eulerAngles.x,
                _tracksRotationY ? trackedEuler.y + euler.y : transform.eulerAngles.y,
                _tracksRotationZ ? trackedEuler.z + euler.z : transform.eulerAngles.z);
            // Hidden equal to active means visibility is out of step. Renderers are rescanned only
            // then, not every frame.
            if (_hideWithTrackedObject && _hidden == _trackedObject.activeInHierarchy)
            {
                SetHidden(!_trackedObject.activeInHierarchy);
            }
        }
    }
}
