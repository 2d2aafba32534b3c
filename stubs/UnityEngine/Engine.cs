// Stand-in for the game engine's loop (UnityEngine): object lifecycle and messages, the frame,
// coroutines, Instantiate and Destroy, scene loading, Time, Application, Screen and Debug.
// Engine itself is the host-facing part: the program that plays the engine's role registers scenes,
// makes prefabs and runs frames through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>Game time of one frame: 60 frames a second.</summary>
		public const float FrameTime = 1f / 60f;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Component> pendingAwake = new List<Component>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(Object target, float time)> destroys = new List<(Object, float)>();
		static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
		static readonly Dictionary<(Type, string), (MethodInfo method, bool takesArgument)> messages = new Dictionary<(Type, string), (MethodInfo, bool)>();
		static bool deferring;
		static float fixedClock;
		internal static bool inFixedStep;
		internal static int frameCount;
		/// <summary>Bumped whenever objects or components come, go, or switch on or off.</summary>
		internal static int version;
		static int activeVersion = -1;
		static Component[] active;
		internal static int? pendingLoad;
		internal static AsyncOperation pendingOperation;

		#region Host

		/// <summary>Registers the code that builds a scene; objects it makes wake once it returns.</summary>
		public static void RegisterScene(int index, string name, Action build) => scenes[index] = (name, build);

		/// <summary>Loads a registered scene at once, as the engine does at start-up.</summary>
		public static void LoadScene(int index) => DoLoad(index);

		/// <summary>An object outside the scene: never updated or found; Instantiate copies it in.</summary>
		public static GameObject CreatePrefab(string name, Transform parent = null)
		{
			var go = new GameObject(name);
			LeaveScene(go);
			if (parent != null) go.transform.parent = parent;
			return go;
		}

		/// <summary>Runs frames: input edges, fixed steps with physics, Update, tweens, coroutines,
		/// animation, LateUpdate, rendering callbacks, end of frame, destroys and a pending load.</summary>
		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++) Frame();
		}

		/// <summary>Destroys every object and clears the loop, the scenes and the tweens.</summary>
		public static void Reset()
		{
			foreach (var go in objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
			objects.Clear(); pendingAwake.Clear(); coroutines.Clear(); destroys.Clear(); scenes.Clear();
			pendingLoad = null; pendingOperation = null; fixedClock = 0; frameCount = 0; version++;
			Time.Reset(); Input.Reset(); Physics2D.Reset(); Go.Reset(); DG.Tweening.DOTween.Reset();
			Application.loadedLevel = 0; Application.loadedLevelName = "";
			Random.InitState(0);
		}

		#endregion

		#region Frame

		static void Frame()
		{
			frameCount++;
			// Every frame adds exactly 1/60 s of game time whatever the real clock does, while
			// Unity measures each frame. With the 0.02 fixed step, 6 frames make 0.1 s and run 5
			// fixed steps.
			Time.Advance(FrameTime);
			Input.BeginFrame();
			foreach (var c in ActiveBehaviours()) if (!c.started) RunStart(c);

			fixedClock += Time.deltaTime;
			while (fixedClock >= Time.fixedDeltaTime)
			{
				fixedClock -= Time.fixedDeltaTime;
				inFixedStep = true;
				Broadcast("FixedUpdate");
				Go.Update(GoUpdateType.FixedUpdate, Time.fixedDeltaTime);
				Physics2D.Step(Time.fixedDeltaTime);
				Resume(c => c.wait == Coroutine.Wait.Fixed);
				inFixedStep = false;
			}

			Broadcast("Update");
			Go.Update(GoUpdateType.Update, Time.deltaTime);
			Go.Update(GoUpdateType.TimeScaleIndependentUpdate, Time.unscaledDeltaTime);
			DG.Tweening.DOTween.Update(Time.deltaTime);
			Resume(c => c.wait == Coroutine.Wait.Frame && c.yieldFrame < frameCount);
			foreach (var c in ActiveComponents().OfType<IFrameAdvance>().ToArray()) c.Advance(Time.deltaTime);
			Broadcast("LateUpdate");
			Go.Update(GoUpdateType.LateUpdate, Time.deltaTime);
			Camera.SendRenderCallbacks();
			Resume(c => c.wait == Coroutine.Wait.EndOfFrame);

			foreach (var d in destroys.Where(d => d.time <= Time.time).ToArray())
			{
				destroys.Remove(d);
				DestroyNow(d.target);
			}
			if (pendingOperation != null)
			{
				pendingOperation.progress = 0.9f;
				if (pendingOperation.allowSceneActivation)
				{
					var op = pendingOperation;
					pendingOperation = null;
					DoLoad(pendingLoad.Value);
					op.progress = 1;
					op.isDone = true;
				}
			}
			else if (pendingLoad != null) DoLoad(pendingLoad.Value);
		}

		/// <summary>The components of the active scene objects, kept until something changes.</summary>
		internal static Component[] ActiveComponents()
		{
			if (activeVersion != version)
			{
				active = objects.Where(g => !g.destroyed && g.inScene && g.activeInHierarchy).SelectMany(g => g.components).Where(c => !c.destroyed).ToArray();
				activeVersion = version;
			}
			return active;
		}

		static IEnumerable<MonoBehaviour> ActiveBehaviours() => ActiveComponents().OfType<MonoBehaviour>().Where(b => b.enabled && b.awoken);

		static void Broadcast(string message)
		{
			foreach (var c in ActiveBehaviours())
			{
				if (c.destroyed || !c.enabled || !c.go.activeInHierarchy) continue;
				if (!c.started) RunStart(c);
				Send(c, message);
			}
		}

		static void RunStart(MonoBehaviour c)
		{
			c.started = true;
			if (Send(c, "Start") is IEnumerator routine) c.StartCoroutine(routine);
		}

		#endregion

		#region Messages and lifecycle

		/// <summary>Calls the named method, found by name on the class or its bases whatever its access;
		/// an exception is logged as the engine logs it.</summary>
		internal static object Send(Component c, string message, object arg = null)
		{
			var type = c.GetType();
			if (!messages.TryGetValue((type, message), out var found))
			{
				MethodInfo method = null;
				for (var t = type; t != null && method == null && t != typeof(Component); t = t.BaseType)
					method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= 1);
				messages[(type, message)] = found = (method, method != null && method.GetParameters().Length == 1);
			}
			if (found.method == null) return null;
			try
			{
				return found.method.Invoke(c, found.takesArgument ? new[] { arg } : null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		internal static void ComponentAdded(Component c)
		{
			version++;
			if (!c.go.inScene) return;
			if (deferring) pendingAwake.Add(c);
			else if (c.go.activeInHierarchy) Wake(c);
		}

		static void Wake(Component c)
		{
			if (!c.awoken)
			{
				c.awoken = true;
				Send(c, "Awake");
			}
			if (c is Behaviour b && b.enabled && !c.live && !c.destroyed && c.go.activeInHierarchy)
			{
				c.live = true;
				Send(c, "OnEnable");
			}
		}

		static void Sleep(Component c)
		{
			if (!c.live) return;
			c.live = false;
			Send(c, "OnDisable");
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!b.go.inScene || !b.awoken || !b.go.activeInHierarchy) return;
			if (b.enabled) Wake(b); else Sleep(b);
		}

		static IEnumerable<GameObject> Subtree(GameObject go) =>
			new[] { go }.Concat(go.transform.children.ToArray().SelectMany(t => Subtree(t.gameObject)));

		internal static void ActiveChanged(GameObject go, bool active)
		{
			version++;
			if (!go.inScene) return;
			foreach (var g in Subtree(go))
			{
				if (active && (deferring || !g.activeInHierarchy)) continue;
				foreach (var c in g.components.ToArray())
				{
					if (active) Wake(c);
					else
					{
						Sleep(c);
						StopCoroutines(r => r.owner == c);
					}
				}
			}
		}

		internal static void LeaveScene(GameObject go)
		{
			version++;
			foreach (var g in Subtree(go))
			{
				g.inScene = false;
				objects.Remove(g);
			}
		}

		/// <summary>Gives a new component what the engine's serializer gives a scene object: empty
		/// strings, arrays and lists, and new instances of serializable classes.</summary>
		internal static void InitSerializedFields(object target)
		{
			foreach (var f in SerializedFields(target.GetType()))
			{
				if (f.GetValue(target) != null) continue;
				var t = f.FieldType;
				if (t == typeof(string)) f.SetValue(target, "");
				else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
				else if (IsSerializableClass(t) && t.GetConstructor(Type.EmptyTypes) != null) f.SetValue(target, Activator.CreateInstance(t));
			}
		}

		static bool IsSerializableClass(Type t) => t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !typeof(Delegate).IsAssignableFrom(t);

		static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
						yield return f;
		}

		#endregion

		#region Instantiate and Destroy

		/// <summary>Copies a GameObject with its children and components; references inside the copy
		/// point at the copy. Other objects (materials, meshes) are copied as assets.</summary>
		internal static Object Clone(Object original, (Vector3 position, Quaternion rotation)? place)
		{
			var sourceObject = original as GameObject ?? (original as Component)?.gameObject;
			if (sourceObject == null) return original.CloneAsset();

			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var copies = new List<GameObject>();
			GameObject root = CopyTree(sourceObject, null, map, copies);
			root.name = sourceObject.name + "(Clone)";
			foreach (var pair in map.ToArray())
				if (pair.Key is Component from && !(from is Transform))
					foreach (var f in SerializedFields(from.GetType()))
						f.SetValue(pair.Value, CopyValue(f.GetValue(from), map));
			if (place != null)
			{
				root.transform.position = place.Value.position;
				root.transform.rotation = place.Value.rotation;
			}
			foreach (var g in copies)
				foreach (var c in g.components.ToArray())
					if (!(c is Transform)) ComponentAdded(c);
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject from, Transform parent, Dictionary<object, object> map, List<GameObject> copies)
		{
			var go = new GameObject(from.name) { tag = from.tag, layer = from.layer, selfActive = from.selfActive };
			copies.Add(go);
			map[from] = go;
			map[from.transform] = go.transform;
			go.transform.CopyLocal(from.transform);
			if (parent != null) go.transform.Attach(parent);
			foreach (var c in from.components.Where(c => !(c is Transform) && !c.destroyed))
			{
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.go = go;
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (var child in from.transform.children.ToArray()) CopyTree(child.gameObject, go.transform, map, copies);
			return go;
		}

		static object CopyValue(object value, Dictionary<object, object> map)
		{
			switch (value)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
				case Array a:
					var array = (Array)a.Clone();
					for (int i = 0; i < array.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map), i);
					return array;
				case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
					var copy = (IList)Activator.CreateInstance(value.GetType());
					foreach (var item in list) copy.Add(CopyValue(item, map));
					return copy;
			}
			if (!IsSerializableClass(value.GetType())) return value;
			var clone = Activator.CreateInstance(value.GetType(), true);
			foreach (var f in SerializedFields(value.GetType())) f.SetValue(clone, CopyValue(f.GetValue(value), map));
			return clone;
		}

		internal static void ScheduleDestroy(Object target, float delay)
		{
			if (!Object.IsNull(target)) destroys.Add((target, Time.time + delay));
		}

		static void DestroyNow(Object target)
		{
			if (Object.IsNull(target)) return;
			version++;
			if (target is GameObject go)
			{
				var tree = Subtree(go).ToArray();
				foreach (var g in tree)
					foreach (var c in g.components.ToArray())
					{
						Sleep(c);
						StopCoroutines(r => r.owner == c);
						if (c.awoken) Send(c, "OnDestroy");
						c.destroyed = true;
					}
				foreach (var g in tree)
				{
					g.destroyed = true;
					objects.Remove(g);
				}
				go.transform.Detach();
			}
			else if (target is Component c)
			{
				// Destroying a Transform is silently ignored here; Unity also refuses it, but logs
				// an error saying to destroy the GameObject instead.
				if (c is Transform) return;
				Sleep(c);
				StopCoroutines(r => r.owner == c);
				if (c.awoken) Send(c, "OnDestroy");
				c.destroyed = true;
				c.go.components.Remove(c);
			}
			else target.destroyed = true;
		}

		#endregion

		#region Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { routine = routine, owner = owner };
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			while (!c.stopped)
			{
				bool more;
				try { more = c.routine.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); more = false; }
				if (!more)
				{
					c.done = true;
					coroutines.Remove(c);
					foreach (var waiter in c.waiters.ToArray()) Advance(waiter);
					return;
				}
				switch (c.routine.Current)
				{
					case WaitForFixedUpdate _: c.wait = Coroutine.Wait.Fixed; return;
					case WaitForEndOfFrame _: c.wait = Coroutine.Wait.EndOfFrame; return;
				}
				var nested = c.routine.Current as Coroutine;
				if (c.routine.Current is IEnumerator inner) nested = StartCoroutine(c.owner, inner);
				if (nested != null)
				{
					if (nested.done) continue;
					c.wait = Coroutine.Wait.Nested;
					nested.waiters.Add(c);
					return;
				}
				c.wait = Coroutine.Wait.Frame;
				c.yieldFrame = frameCount;
				return;
			}
		}

		static void Resume(Func<Coroutine, bool> due)
		{
			foreach (var c in coroutines.Where(due).ToArray()) Advance(c);
		}

		internal static void StopCoroutines(Func<Coroutine, bool> which)
		{
			foreach (var c in coroutines.Where(which).ToArray())
			{
				c.stopped = true;
				coroutines.Remove(c);
			}
		}

		#endregion

		#region Scenes

		internal static int SceneIndex(string name) => scenes.First(s => s.Value.name == name).Key;

		/// <summary>Destroys what DontDestroyOnLoad does not keep, builds the scene, wakes its objects
		/// and sends OnLevelWasLoaded to all.</summary>
		static void DoLoad(int index)
		{
			pendingLoad = null;
			foreach (var go in objects.ToArray())
				if (go.transform.parent == null && !go.persistent) DestroyNow(go);
			destroys.RemoveAll(d => Object.IsNull(d.target));
			Application.loadedLevel = index;
			Application.loadedLevelName = scenes[index].name;
			Time.LevelLoaded();
			deferring = true;
			try { scenes[index].build(); }
			finally { deferring = false; }
			var woken = pendingAwake.ToArray();
			pendingAwake.Clear();
			foreach (var c in woken)
				if (!c.destroyed && c.go.inScene && c.go.activeInHierarchy) Wake(c);
			foreach (var c in ActiveComponents().OfType<MonoBehaviour>()) Send(c, "OnLevelWasLoaded", index);
		}

		#endregion
	}

	/// <summary>Components that the engine advances once a frame after the coroutines.</summary>
	internal interface IFrameAdvance
	{
		void Advance(float deltaTime);
	}

	public static class Time
	{
		static float frameDelta, unscaledDelta, timeNow, realtime, sinceLoad;

		/// <summary>
		/// This stays at the frame's time inside fixed steps, while Unity returns Time.fixedTime
		/// there, which advances with each step.
		/// </summary>
		public static float time => timeNow;
		/// <summary>The fixed step's length during a fixed step, else the frame's scaled length.</summary>
		public static float deltaTime => Engine.inFixedStep ? fixedDeltaTime : frameDelta;
		public static float unscaledDeltaTime => unscaledDelta;
		/// <summary>
		/// There is no smoothing here; this equals the frame's scaled delta, while Unity smooths
		/// deltaTime over recent frames.
		/// </summary>
		public static float smoothDeltaTime => frameDelta;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		/// <summary>
		/// This counts frames, 1/60 s each, while Unity reads the wall clock and keeps counting
		/// even when frames are slow or paused.
		/// </summary>
		public static float realtimeSinceStartup => realtime;
		public static float timeSinceLevelLoad => sinceLoad;
		public static float timeScale { get; set; } = 1;
		public static int frameCount => Engine.frameCount;

		internal static void Advance(float frame)
		{
			unscaledDelta = frame;
			frameDelta = frame * timeScale;
			timeNow += frameDelta;
			sinceLoad += frameDelta;
			realtime += frame;
		}

		internal static void LevelLoaded() => sinceLoad = 0;
		internal static void Reset() { frameDelta = unscaledDelta = timeNow = realtime = sinceLoad = 0; timeScale = 1; fixedDeltaTime = 0.02f; }
	}

	public enum RuntimePlatform { LinuxPlayer, WindowsPlayer, OSXPlayer, Android, IPhonePlayer }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
	}

	public static class Application
	{
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; } = "";
		public static bool isLoadingLevel => Engine.pendingLoad != null;
		/// <summary>The device the game runs on; the host may set a handheld one.</summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

		/// <summary>
		/// Any available network interface reports a local-area connection here, and carrier data
		/// is never reported, while Unity reports the device's actual connection type.
		/// </summary>
		public static NetworkReachability internetReachability =>
			System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

		/// <summary>Loads at the end of the frame.</summary>
		public static void LoadLevel(int index) => Engine.pendingLoad = index;
		public static void LoadLevel(string name) => LoadLevel(Engine.SceneIndex(name));

		public static AsyncOperation LoadLevelAsync(string name)
		{
			LoadLevel(name);
			return Engine.pendingOperation = new AsyncOperation();
		}

		/// <summary>The licence check of the engine's paid edition: this stand-in has no licence.</summary>
		public static bool HasProLicense() => false;
	}

	public static class Screen
	{
		public static int width { get; private set; } = 640;
		public static int height { get; private set; } = 960;

		/// <summary>
		/// The fullscreen flag is ignored and the new size applies at once. Unity also switches the
		/// fullscreen mode and applies the change on a later frame.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}

	public static class Debug
	{
		/// <summary>Where log lines go; the console unless the host takes them.</summary>
		public static Action<string> logHandler = Console.WriteLine;

		public static void Log(object message) => logHandler(message?.ToString() ?? "Null");
		public static void LogWarning(object message) => logHandler("Warning: " + message);
		public static void LogError(object message) => logHandler("Error: " + message);
		public static void LogException(Exception e) => logHandler("Exception: " + e);
		/// <summary>Draws nothing: there is no scene view.</summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}
}
