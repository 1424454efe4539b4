/*
 * Collects components of a given type from every scene SceneManager reports as loaded, walking
 * each scene's root objects and their descendants, and checks whether a scene path is in the build
 * list. The generic and Type-based lookups follow the same path: list the loaded scenes, gather
 * components per scene, then concatenate the results.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Fenmetro {
	public static class HScene {
		public static List<T> GetAllComponentsOnAllLoadedScenes<T>() where T : Component {
			List<T> ret = new List<T>();

			foreach(Scene scene in GetLoadedScenes()) {
				List<T> fromScene = GetAllComponentsOnScene<T>(scene);
				ret.AddRange(fromScene);
			}

			return ret;
		}
		
		public static Scene[] GetLoadedScenes() {
			int sceneCount = SceneManager.sceneCount;
			Scene[] scenes = new Scene[sceneCount];
			for(int i = 0; i < sceneCount; i++) {
				scenes[i] = SceneManager.GetSceneAt(i);
			}

			return scenes;
		}
		
		private static List<T> GetAllComponentsOnScene<T>(Scene scene) where T : Component {
			List<T> ret = new List<T>();

			foreach(GameObject root in scene.GetRootGameObjects()) {
				// Passing true includes components on inactive objects.
				ret.AddRange(root.GetComponentsInChildren<T>(true));
			}

			return ret;
		}

		/// <summary>
		/// Appends to the caller's list without clearing it, so repeated calls add the same
		/// components again.
		/// </summary>
		public static void GetAllComponentsOnAllScenes<T>(List<T> where) where T : Component {
			Scene scene = SceneManager.GetActiveScene();
			GameObject[] rootGameObjects = scene.GetRootGameObjects();
			foreach(Scene s in GetLoadedScenes()) {
				List<T> fromScene = GetAllComponentsOnScene<T>(s);
				where.AddRange(fromScene);
			}
		}
		
		public static List<Component> GetAllComponentsOnAllScenes(Type type) {
			List<Component> inCurrentScene = new List<Component>();
			Scene scene = SceneManager.GetActiveScene();
			GameObject[] rootGameObjects = scene.GetRootGameObjects();

			foreach(Scene s in GetLoadedScenes()) {
				List<Component> fromScene = GetAllComponentsOnScene(type, s);
				inCurrentScene.AddRange(fromScene);
			}

			return inCurrentScene;
		}
		
		private static List<Component> GetAllComponentsOnScene(Type type, Scene scene) {
			List<Component> ret = new List<Component>();
			GameObject[] rootGameObjects = scene.GetRootGameObjects();
			foreach(GameObject root in rootGameObjects) {
				ret.AddRange(root.GetComponentsInChildren(type, true));
			}

			return ret;
		}

		public static bool IsSceneIncluded(string path) {
			// The build index is -1 for a path not in the build settings, so any non-negative
			// index means the scene is included.
			return SceneUtility.GetBuildIndexByScenePath(path) >= 0;
		}
	}

}
