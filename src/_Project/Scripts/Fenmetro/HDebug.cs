using System;
using System.Diagnostics;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif
using Object = UnityEngine.Object;

namespace Fenmetro {
	public static class HDebug {
		public static readonly Color ps4LogErrorColor = new Color(0.8f, 0.8f, 1, 1);

		private static readonly Color defaultColor = UnityEngine.Color.cyan;
		private static readonly Color logErrorColor = new Color(1, 0.4f, 0.4f, 1);
		private static readonly string htmlErrorColor = ColorUtility.ToHtmlStringRGB(logErrorColor);

		public static int TryLoop(Action loopBody, Func<bool> condition, int maxIterations) {
			int i = 0;
			while(condition() && i < maxIterations) {
				loopBody();
				++i;
			}
			
			return i;
		}
		
		public static void FreezeTime() {
    #if UNITY_EDITOR
			EditorApplication.isPaused = true;  
    #endif
		}
		
		public static void LogColor(string msg, Color color) {
			string colorHex = ColorUtility.ToHtmlStringRGB(color);
			UnityEngine.Debug.Log("<color='#" + colorHex + "'>" + msg + "</color>");
		}
		
		public static void LogColor(string msg) {
			LogColor(msg, defaultColor);
		} 
		
		public static void LogColor(object obj) {
			LogColor(obj.ToString(), defaultColor);
		}
		
		public static void LogColorWithClassFuncionHeader(string msg = "") {
			LogColor(GetClassFunctionHeader(new StackTrace().GetFrame(1)) + msg, defaultColor);
		}
		
		public static void LogColorWithClassFuncionHeader(string msg, Color color) {
			LogColor(GetClassFunctionHeader(new StackTrace().GetFrame(1)) + msg, color);
		}
		
		public static void LogColorWithClassFuncionHeader(object obj) {
			LogColor(GetClassFunctionHeader(new StackTrace().GetFrame(1)) + obj.ToString(), defaultColor);
		}

		public static void LogErrorColor(string msg, Color color) { 
			string colorHex = ColorUtility.ToHtmlStringRGB(color);
			UnityEngine.Debug.LogError("<color='#" + colorHex + "'>" + msg + "</color>");
		}
		
		public static void LogPS4ErrorColor(string msg) {
			LogErrorColor(msg, ps4LogErrorColor);
		}
		
		public static void LogWithClassFuncionHeader(string msg = "") {
			UnityEngine.Debug.Log(GetClassFunctionHeader(new StackTrace().GetFrame(1)) + msg);
		}
		
		public static void LogErrorWithClassFuncionHeader(string msg) {
			LogError(GetClassFunctionHeader(new StackTrace().GetFrame(1)) + msg);
		}
		
		public static void LogWarningWithClassFuncionHeader(string msg) {
			UnityEngine.Debug.LogWarning(GetClassFunctionHeader(new StackTrace().GetFrame(1)) + msg);
		}

		public static string GetClassFunctionHeader(int stackTraceInc = 0) {
			return "";
		}
		
		private static string GetClassFunctionHeader(StackFrame stackFrame) {
			return "[" + stackFrame.GetMethod().ReflectedType.Name + "::" + stackFrame.GetMethod().Name +  "] ";
		}
		
		public static void LogWithObjectHashHeader(Object obj, string msg) {
			UnityEngine.Debug.Log(GetObjectHashHeader(obj) + msg);
		}
		
		private static string GetObjectHashHeader(Object obj) {
			return "[" + obj.GetInstanceID() + "] ";
		}
		
		public static void LogError(string msg) {
			UnityEngine.Debug.LogError("<color='#" + htmlErrorColor + "'>" + msg + "</color>");
		}
		
		public static void Benchmark(Action action, int numTimes, string id = "") {
			DateTime beforeDT = DateTime.Now;
			for(int i = 0; i < numTimes; ++i) {
				action();
			}
			TimeSpan totalTime = DateTime.Now - beforeDT;
			
			LogColor("Benchmark " + id + ": " + totalTime.ToString());
		}
		
		
		public static void LogLoadedAssets<T>() where T : Object {
			LogLoadedAssets<T>(defaultColor);
		}
		
		public static void LogLoadedAssets<T>(Color color) where T : Object {
			T[] objs = Resources.FindObjectsOfTypeAll<T>();
			LogColor("loaded " +typeof(T) + "s: " + objs.Length, color);
			foreach(var obj in objs) {
				LogColor(obj.name + " UID: " + obj.GetInstanceID(), color);
			}
		}
		
	}
	
}
