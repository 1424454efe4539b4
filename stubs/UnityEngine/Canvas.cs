// Stand-in for Unity's Canvas, CanvasGroup, RectTransform (anchored layout inside the parent rect), Rect and RectTransformUtility.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Rect
    {
        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float x { get; set; }
        public float y { get; set; }
        public float width { get; set; }
        public float height { get; set; }

        public float xMin => x;
        public float yMin => y;
        public Vector2 size => new Vector2(width, height);
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [field: SerializeField] public Camera worldCamera { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float _alpha = 1f;

        public float alpha
        {
            get => _alpha;
            set => _alpha = Mathf.Clamp01(value);
        }
    }

    public sealed class RectTransform : Transform
    {
        [SerializeField] Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 _sizeDelta = new Vector2(100f, 100f);
        [SerializeField] Vector2 _pivot = new Vector2(0.5f, 0.5f);

        RectTransform parentRect => parent as RectTransform;

        /// <summary>
        /// A rect with no RectTransform parent has sizeDelta alone as its size; in Unity a
        /// screen-space root Canvas sets its own rect to the screen size, which nothing does here.
        /// </summary>
        Vector2 Size()
        {
            Vector2 parentSize = parentRect != null ? parentRect.Size() : Vector2.zero;
            return new Vector2(parentSize.x * (_anchorMax.x - _anchorMin.x) + _sizeDelta.x, parentSize.y * (_anchorMax.y - _anchorMin.y) + _sizeDelta.y);
        }

        Vector2 AnchorReference()
        {
            if (parentRect == null)
            {
                return Vector2.zero;
            }
            Rect p = parentRect.rect;
            return new Vector2(p.xMin + p.width * (_anchorMin.x + (_anchorMax.x - _anchorMin.x) * _pivot.x), p.yMin + p.height * (_anchorMin.y + (_anchorMax.y - _anchorMin.y) * _pivot.y));
        }

        void KeepAnchoredPositions(Action change)
        {
            RectTransform[] rects = GetComponentsInChildren<RectTransform>(true);
            var kept = new Vector2[rects.Length];
            for (int i = 0; i < rects.Length; i++)
            {
                kept[i] = rects[i].anchoredPosition;
            }
            change();
            for (int i = 0; i < rects.Length; i++)
            {
                rects[i].anchoredPosition = kept[i];
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = Size();
                return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 sizeDelta
        {
            get => _sizeDelta;
            set => KeepAnchoredPositions(() => _sizeDelta = value);
        }

        public Vector2 pivot
        {
            get => _pivot;
            set => KeepAnchoredPositions(() => _pivot = value);
        }

        public Vector2 anchoredPosition
        {
            get => (Vector2)localPosition - AnchorReference();
            set => anchoredPosition3D = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector3 anchoredPosition3D
        {
            get
            {
                Vector2 a = anchoredPosition;
                return new Vector3(a.x, a.y, localPosition.z);
            }
            set
            {
                Vector2 reference = AnchorReference();
                localPosition = new Vector3(reference.x + value.x, reference.y + value.y, value.z);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + new Vector2(_sizeDelta.x * (1f - _pivot.x), _sizeDelta.y * (1f - _pivot.y));
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += new Vector2(offset.x * _pivot.x, offset.y * _pivot.y);
            }
        }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }

        /// <summary>
        /// Solves for the point from the projected local x and y axes, which is exact only when the
        /// projection is affine (null or orthographic camera). Unity casts a ray through the screen
        /// point onto the rect's plane, so results differ under a perspective camera.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector2 origin = WorldToScreenPoint(cam, rect.TransformPoint(Vector3.zero));
            Vector2 ax = WorldToScreenPoint(cam, rect.TransformPoint(Vector3.right)) - origin;
            Vector2 ay = WorldToScreenPoint(cam, rect.TransformPoint(Vector3.up)) - origin;
            float det = ax.x * ay.y - ax.y * ay.x;
            if (det == 0f)
            {
                localPoint = Vector2.zero;
                return false;
            }
            Vector2 d = screenPoint - origin;
            localPoint = new Vector2((d.x * ay.y - d.y * ay.x) / det, (ax.x * d.y - ax.y * d.x) / det);
            return true;
        }
    }
}
