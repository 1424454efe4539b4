using UnityEngine;

namespace Fenmetro {
	public static class HGameObject {
		public static void CreateFullHierachyOn(Transform parent, string path) {
			string[] hierachyNames = path.Split('/');

			//If no parent given find the first element 
			if(parent == null) {
				GameObject found = UnityEngine.GameObject.Find(hierachyNames[0]);
				if(found == null) {
					parent = new GameObject(hierachyNames[0]).transform;
				}
				else {
					parent = found.transform;
				}
			}
			
			//Loop from root element to leaf checking of parents already exists if not create them
			for(int e = 1; e < hierachyNames.Length; ++e) {
				Transform trans = parent.Find(hierachyNames[e]);
			
				//Doesn't exist
				if(trans == null) {
					trans = new GameObject(hierachyNames[e]).transform;
					trans.SetParent(parent);
				}
				
				//Down a level
				parent = trans;
			}
		}
	}

}
