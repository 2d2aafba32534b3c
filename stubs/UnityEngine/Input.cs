// Stand-in for the game engine's input, saved preferences and resource loading (UnityEngine):
// Input with the default axes and buttons, KeyCode, Touch, PlayerPrefs kept in a JSON file, and
// Resources over a folder on disk. The setters marked host-facing are how the host feeds input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow, DownArrow, RightArrow, LeftArrow,
		LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt,
		Mouse0, Mouse1, Mouse2
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly Dictionary<string, KeyCode[]> buttons = new Dictionary<string, KeyCode[]>
		{
			["Jump"] = new[] { KeyCode.Space },
			["Fire1"] = new[] { KeyCode.LeftControl, KeyCode.Mouse0 },
		};

		static HashSet<KeyCode> held = new HashSet<KeyCode>(), now = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static Touch[] touchList = new Touch[0];

		/// <summary>Host-facing: holds or releases a key (or mouse button) from the next frame on.</summary>
		public static void SetKey(KeyCode key, bool down)
		{
			if (down) held.Add(key); else held.Remove(key);
		}

		/// <summary>Host-facing: releases every key and holds the given ones.</summary>
		public static void SetKeys(IEnumerable<KeyCode> keys) => held = new HashSet<KeyCode>(keys);

		public static void SetMouseButton(int button, bool down) => SetKey(KeyCode.Mouse0 + button, down);

		/// <summary>Host-facing: sets an axis read from a device, such as "Mouse ScrollWheel".</summary>
		public static void SetAxis(string axisName, float value) => axes[axisName] = value;

		public static void SetTouches(params Touch[] touches) => touchList = touches;

		/// <summary>The pointer in screen pixels; the host moves it.</summary>
		public static Vector3 mousePosition { get; set; }

		internal static void BeginFrame()
		{
			before = now;
			now = new HashSet<KeyCode>(held);
		}

		internal static void Reset()
		{
			held.Clear(); now.Clear(); before.Clear(); axes.Clear();
			touchList = new Touch[0];
			mousePosition = Vector3.zero;
		}

		public static bool GetKey(KeyCode key) => now.Contains(key);
		public static bool GetKeyDown(KeyCode key) => now.Contains(key) && !before.Contains(key);
		public static bool GetKeyUp(KeyCode key) => !now.Contains(key) && before.Contains(key);
		public static bool anyKeyDown => now.Any(k => !before.Contains(k));

		public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);

		public static bool GetButton(string buttonName) => buttons[buttonName].Any(GetKey);
		public static bool GetButtonDown(string buttonName) => GetButton(buttonName) && !buttons[buttonName].Any(before.Contains);

		/// <summary>Horizontal and Vertical on the arrows and WASD, without smoothing; other axes as
		/// the host set them.</summary>
		public static float GetAxis(string axisName)
		{
			switch (axisName)
			{
				case "Horizontal": return Pair(KeyCode.RightArrow, KeyCode.D) - Pair(KeyCode.LeftArrow, KeyCode.A);
				case "Vertical": return Pair(KeyCode.UpArrow, KeyCode.W) - Pair(KeyCode.DownArrow, KeyCode.S);
			}
			return axes.TryGetValue(axisName, out var v) ? v : 0;
		}

		static float Pair(KeyCode a, KeyCode b) => GetKey(a) || GetKey(b) ? 1 : 0;

		public static int touchCount => touchList.Length;
		public static Touch[] touches => touchList.ToArray();
		public static Touch GetTouch(int index) => touchList[index];
	}

	/// <summary>Saved values, written to a JSON file on every change so they outlive the program.</summary>
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
		static Store store;

		/// <summary>Host-facing: the file the values are kept in.</summary>
		public static string filePath
		{
			get => path;
			set { path = value; store = null; }
		}

		static Store Data => store ??= File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();

		static void Set<T>(Dictionary<string, T> into, string key, T value)
		{
			DeleteKey(key);
			into[key] = value;
			Save();
		}

		public static int GetInt(string key, int defaultValue = 0) => Data.ints.TryGetValue(key, out var v) ? v : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0) => Data.floats.TryGetValue(key, out var v) ? v : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Data.strings.TryGetValue(key, out var v) ? v : defaultValue;
		public static void SetInt(string key, int value) => Set(Data.ints, key, value);
		public static void SetFloat(string key, float value) => Set(Data.floats, key, value);
		public static void SetString(string key, string value) => Set(Data.strings, key, value);

		public static void DeleteKey(string key)
		{
			Data.ints.Remove(key); Data.floats.Remove(key); Data.strings.Remove(key);
		}

		public static void DeleteAll()
		{
			store = new Store();
			Save();
		}

		public static void Save() => File.WriteAllText(path, JsonSerializer.Serialize(Data));
	}

	/// <summary>Assets under a Resources folder on disk, loaded once until unloaded.</summary>
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		static readonly string[] audioExtensions = { ".wav", ".ogg", ".mp3" };

		/// <summary>Host-facing: the folder that stands for the project's Resources folders.</summary>
		public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>Finds root/path.* ignoring the extension; sound files load as AudioClips.</summary>
		public static Object Load(string path)
		{
			if (loaded.TryGetValue(path, out var asset)) return asset;
			string directory = Path.Combine(root, Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(directory)) return null;
			string file = Directory.GetFiles(directory, Path.GetFileName(path) + ".*").FirstOrDefault();
			if (file == null || !audioExtensions.Contains(Path.GetExtension(file).ToLowerInvariant())) return null;
			return loaded[path] = new AudioClip { name = Path.GetFileNameWithoutExtension(file) };
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (var key in loaded.Where(p => ReferenceEquals(p.Value, assetToUnload)).Select(p => p.Key).ToArray())
				loaded.Remove(key);
		}
	}
}
