/*
 * Scatters objects on a square grid in the XZ plane around pos, fills the cells nearest the centre
 * first, and jitters each object randomly inside its cell; each object's y is set to pos.y.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fenmetro {
	public static class HGeometry {
		public static void radialDistribution(List<GameObject> objs, Vector3 pos, Vector2 radius, float objSize) {
			float radiusX = radius.x * 0.5f;
			float radiusY = radius.y * 0.5f;

			int numObjs = objs.Count;
			// This finds the smallest square grid that holds every object: 5 objects give
			// ceil(sqrt 5) = 3 subdivisions and 9 cells.
			int numSubdivisions = Mathf.CeilToInt(Mathf.Pow(numObjs, 0.5f));
			int numPositions = Mathf.FloorToInt(Mathf.Pow(numSubdivisions, 2));

			//Offset for fitting the objects
			Vector2 radiusSubdivision = radius / numSubdivisions;
			Vector2 radiusSubdivisionHalf = radiusSubdivision * 0.5f;
			
			//Directions for each object
			List<Vector2> dirs = new List<Vector2>();

			//Generate dirs
			int currCount = 0;
			for(int y = 0; y < numSubdivisions; ++y) {
				for(int x = 0; x < numSubdivisions; ++x) {
					// These are the cell centres. With a radius of (6, 6) each cell is 2 wide, so
					// centres fall at -2, 0 and 2 on each axis, and the y component later maps to
					// z.
					dirs.Add(new Vector2(-radiusX + radiusSubdivision.x * x + radiusSubdivisionHalf.x, -radiusY + radiusSubdivision.y * y + radiusSubdivisionHalf.y));
					++currCount;
				}
			}
			
			//Sort them by distance
			dirs.Sort(delegate(Vector2 x, Vector2 y) {
				// Sorting puts the centre cell first, then the edge cells at distance 2, then the
				// corners; cells at equal distance have no guaranteed order.
				return x.magnitude.CompareTo(y.magnitude);
			});

			//Set position
			int numIterations = Mathf.Min(numObjs, numPositions);
			for(int o = 0; o < numIterations; ++o) {
				GameObject obj = objs[o];

				float objSizeHalf = objSize * 0.5f;
				Vector2 dir = dirs[o];
				// The random range is the cell shrunk by half of objSize on each side, so an
				// object no larger than a cell stays inside its cell.
				obj.transform.position = new Vector3 {
					x = pos.x + Random.Range(dir.x - radiusSubdivisionHalf.x + objSizeHalf, dir.x + radiusSubdivisionHalf.x - objSizeHalf),
					y = pos.y,
					z = pos.z + Random.Range(dir.y - radiusSubdivisionHalf.y + objSizeHalf, dir.y + radiusSubdivisionHalf.y - objSizeHalf)
				};
			} 
		}
	}
}
