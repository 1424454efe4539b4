/*
 * Tests whether the mouse is over any element hit by the current EventSystem's raycasters. Also
 * maps one RectTransform's position into another's anchored space through screen coordinates.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Fenmetro {
	public static class HUI {
		public static bool IsPointerOverUIObject() {
			return PointerOverUIObjectGetHits().Count > 0;
		}

		public static List<RaycastResult> PointerOverUIObjectGetHits() {
			PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current) {
				position = new Vector2(Input.mousePosition.x, Input.mousePosition.y)
			};
			
			List<RaycastResult>results = new List<RaycastResult>();
			// Without an EventSystem the list stays empty, so IsPointerOverUIObject returns false.
			if(EventSystem.current != null) {
				EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
			}

			return results;
		}

		public static Vector2 SwitchToRectTransform(RectTransform from, RectTransform to) {
			Vector2 localPos; 
			Vector2 pivotDifference = new Vector2(from.rect.width * from.pivot.x + from.rect.xMin, from.rect.height * from.pivot.y + from.rect.yMin);
 
			// A null camera is the RectTransformUtility convention for Screen Space Overlay
			// canvases, and the same applies to the conversion below.
			Vector2 screenP = RectTransformUtility.WorldToScreenPoint(null, from.position);
			screenP += pivotDifference;
 
			RectTransformUtility.ScreenPointToLocalPointInRectangle(to, screenP, null, out localPos); 
		
			Vector2 pivotDifferenceTo = new Vector2(to.rect.width * to.pivot.x + to.rect.xMin, to.rect.height * to.pivot.y + to.rect.yMin); 
			
			return to.anchoredPosition + localPos - pivotDifferenceTo;
		}
	}
	
}
