/*
 * Draws wireframe shapes in the plane given by a normal: a rectangle built on two cross-product
 * axes, and a circle or ellipse traced in 32 segments through a rotation whose local up is the
 * normal.
 */
using UnityEngine;

namespace Fenmetro {
	public static class HGizmos {
		public static void DrawPlane(Vector3 pos, Vector2 size, Vector3 planeNormal) {  
			// These axes are not normalized, so the edges match size only for a unit normal
			// perpendicular to Vector3.right; a normal along Vector3.right makes both axes zero.
			Vector3 v3Up = Vector3.Cross(planeNormal, Vector3.right); 
         	Vector3 v3Right = Vector3.Cross(planeNormal, v3Up);

			Vector3 pointA = pos + v3Up * size.y * 0.5f + v3Right * size.x * 0.5f;
			Vector3 pointB = pos + v3Up * size.y * 0.5f + -v3Right * size.x * 0.5f;
			Vector3 pointC = pos + -v3Up * size.y * 0.5f + -v3Right * size.x * 0.5f;
			Vector3 pointD = pos + -v3Up * size.y * 0.5f + v3Right * size.x * 0.5f;
		
			Gizmos.DrawLine(pointA, pointB);
			Gizmos.DrawLine(pointB, pointC);
			Gizmos.DrawLine(pointC, pointD);
			Gizmos.DrawLine(pointD, pointA);
		}
		
		public static void DrawCircle(Vector3 pos, Vector3 planeNormal, float radius) { 
			Vector3 up = Quaternion.Euler(90f, 0f, 0f) * planeNormal;
			// This rotation's local Y is the normal, so turning Vector3.forward about Y sweeps the
			// circle within the plane.
			Quaternion rotation = Quaternion.LookRotation(Vector3.Cross(planeNormal, up), planeNormal); 

			int circleSteps = 32; 
         	float step = 360f / circleSteps;  
         
			Vector3 lastPos = pos + rotation * Vector3.forward * radius;  
			Vector3 nextPos = lastPos;

			Vector3 angles = Vector3.zero;

			// Passes 0 and 1 draw zero-length lines, and pass i joins the points at (i - 2) and (i
			// - 1) steps. The last pass therefore closes the loop from 348.75 to 360 degrees.
			for(int i = 0; i <= circleSteps + 1; ++i) { 
				Gizmos.DrawLine(lastPos, nextPos);  
            
				lastPos = nextPos;
				angles.y = i * step;
				nextPos = pos + rotation * Quaternion.Euler(angles) * Vector3.forward * radius; 
			}
		}
		
		public static void DrawEllipse(Vector3 pos, Vector3 planeNormal, Vector2 radius) { 
			Vector3 up = Quaternion.Euler(90f, 0f, 0f) * planeNormal;
			Quaternion rotation = Quaternion.LookRotation(Vector3.Cross(planeNormal, up), planeNormal); 

			int numSteps = 32; 
         	float step = 360f / numSteps;  
         
			Vector3 localPos = Math3d.CalculateEllipsePoint(Vector2.zero, radius, 0f).XyZ(0);
			Vector3 lastPos = pos + rotation * localPos;  
			Vector3 nextPos = lastPos;

			Vector3 angles = Vector3.zero;

			// The segments are drawn in the same order as in DrawCircle, with each point taken
			// from Math3d.CalculateEllipsePoint.
			for(int i = 0; i <= numSteps + 1; ++i) { 
				Gizmos.DrawLine(lastPos, nextPos);  
            
				lastPos = nextPos;
				angles.y = i * step;
				localPos = Math3d.CalculateEllipsePoint(Vector2.zero, radius, angles.y).XyZ(0);
				nextPos = pos + rotation * localPos; 
			}
		}
	}
}
