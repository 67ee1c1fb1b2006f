/*
 * Static helpers for UI setup, dictionaries, arrays, random picks, null-checked delegate calls and
 * enums, several of them written as extension methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PriroNix.Utilities
{
	public static class Util {

		public static void CreateDefaultEventSystem() {
			EventSystem es = UnityEngine.Object.FindObjectOfType<EventSystem>();
			// An event system is created only when the scene has none, so repeated calls still
			// leave a single one.
			if (es == null) {
				GameObject esGo = new GameObject("Event System");
				es = esGo.AddComponent<EventSystem> ();
				es.sendNavigationEvents = true;
				esGo.AddComponent<StandaloneInputModule> ();
			}
		}

		public static Canvas CreateCanvas(string Name) {
			GameObject go = new GameObject (Name);
			go.AddComponent<RectTransform> ();
			Canvas c = go.AddComponent<Canvas> ();
			c.renderMode = RenderMode.ScreenSpaceOverlay;
			c.sortingOrder = 10;
			CanvasScaler cs = go.AddComponent<CanvasScaler> ();
			cs.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
			cs.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
			// With a 600x600 reference and a match of 0.5, scaling weighs screen width and height
			// equally.
			cs.referenceResolution = new Vector2(600, 600);
			cs.matchWidthOrHeight = 0.5f;
			GraphicRaycaster gr = go.AddComponent<GraphicRaycaster> ();
			gr.blockingObjects = GraphicRaycaster.BlockingObjects.None;
			return c;
		}

		/// <summary>
		/// Mutates and returns aDictionary; for keys present in both, aDictionary's value is kept.
		/// </summary>
		public static Dictionary<string, string> AddDictionary(Dictionary<string, string> aDictionary, Dictionary<string, string> bDictionary) {
			foreach (var item in bDictionary) {
				if (!aDictionary.ContainsKey (item.Key)) {
					aDictionary.Add (item.Key, item.Value);
				}
			}
			return aDictionary;
		}

		public static bool Roll(int chance) {
			// Range(0, 100) yields 0..99, so chance 30 is true for 30 of the 100 values; 0 or less
			// never passes and 100 or more always does.
			return UnityEngine.Random.Range (0, 100) < chance;
		}

		public static int Random(int min, int max) {
			// For ints Unity's Range excludes max, so Random(0, 3) returns 0, 1 or 2.
			return UnityEngine.Random.Range (min, max);
		}

		public static T PickRandom<T>(this T[] arr) {
			// Needs a non-empty array; every index is equally likely because the upper bound is
			// exclusive.
			return arr [Random (0, arr.Length)];
		}

		public static bool IsNullOrEmpty<T>(this T[] arr) {
			return arr == null || arr.Length == 0 ? true : false;
		}

		public static T2[] ToArray<T1, T2>(this T1[] arr, Func<T1, T2> func) {
			List<T2> newArr = new List<T2> ();
			foreach (var item in arr) {
				newArr.Add (func.Invoke (item));
			}
			return newArr.ToArray ();
		}

		public static void SafeAdd<T>(this List<T> list, T t) {
			if (!list.Contains(t)) {
				list.Add (t);
			}
		}

		public static T SafeGet<T>(this T[] arr, int i) {
			// A null array, or an index at or past the end, gives default(T) instead of throwing.
			if (arr != null && i < arr.Length) {
				return arr [i];
			}
			return default(T);
		}

		public static TValue SafeGet<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key) {
			return dict.ContainsKey (key) ? dict [key] : default(TValue);
		}

		public static void SafeSet<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey key, TValue val) {
			// Overwrites an existing key or adds a new one.
			if (dict.ContainsKey (key)) {
				dict [key] = val;
			}
			else {
				dict.Add (key, val);
			}
		}

		public static T[] CreateArray<T>(T val, int count) {
			List<T> list = new List<T> ();
			for (int i = 0; i < count; i++) {
				list.Add (val);
			}
			return list.ToArray ();
		}

		public static int[] CreateIntArray(int start, int count) {
			List<int> list = new List<int> ();
			// count is an end bound, not a length: CreateIntArray(2, 5) gives [2, 3, 4].
			for (int i = start; i < count; i++) {
				list.Add (i);
			}
			return list.ToArray ();
		}

		#region Actions

		public static void SafeInvoke(this Action a) {
			// Skips the call when no delegate is assigned.
			if (a != null)
				a();
		}		

		public static void SafeInvoke<T>(this Action<T> a, T val) {
			if (a != null)
				a(val);
		}

		public static void SafeInvoke<T1, T2>(this Action<T1, T2> a, T1 val1, T2 val2) {
			if (a != null)
				a(val1, val2);
		}

		public static void SafeInvoke<T1, T2, T3>(this Action<T1, T2, T3> a, T1 val1, T2 val2, T3 val3) {
			if (a != null)
				a (val1, val2, val3);
		}

		#endregion

		#region Enum

		public static T[] GetEnumValues<T>() {
			return (T[])Enum.GetValues(typeof(T));
		}

		public static T GetRandomEnum<T>() {
			return GetEnumValues<T>().PickRandom<T> ();
		}

		public static T GetNextEnum<T>(T t) where T:struct
		{
			if (!typeof(T).IsEnum) 
			{
				throw new NotSupportedException();
			}

			List<T> enumValues = new List<T>(GetEnumValues<T>());
			var currentIndex = enumValues.IndexOf(t);
			// Wraps around, so the last value returns the first; a value that is not found gives
			// index -1 and so also returns the first.
			return enumValues[(currentIndex + 1) % enumValues.Count];
		}

		public static int GetEnumCount<T>() {
			return Enum.GetValues (typeof(T)).Length;
		}

		public static T ToEnum<T>(this string s) {
			// Null or empty text gives default(T); other text goes to Enum.Parse, which throws for
			// names it does not know.
			if (string.IsNullOrEmpty (s)) {
				return default(T);
			}
			return (T)Enum.Parse (typeof(T), s);
		}

		#endregion
	}
}
