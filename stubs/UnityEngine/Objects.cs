// Stand-in for the game engine's object model (UnityEngine): Object, GameObject, Component,
// Behaviour, MonoBehaviour, Transform, the component attributes and the coroutine yield types.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type[] types;
		public RequireComponent(Type type) { types = new[] { type }; }
		public RequireComponent(Type type, Type type2) { types = new[] { type, type2 }; }
	}

	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
		public AddComponentMenu(string menuName, int order) { }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ContextMenu : Attribute
	{
		public ContextMenu(string itemName) { }
	}

	public abstract class PropertyAttribute : Attribute { }

	/// <summary>Marks a non-public field that Instantiate copies, as it copies public ones.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	public class Object
	{
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get => objectName; set => objectName = value; }

		/// <summary>A destroyed object compares equal to null, as in the engine.</summary>
		internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

		public static implicit operator bool(Object o) => !IsNull(o);
		public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name + " (" + GetType().FullName + ")";

		/// <summary>Copies an asset; GameObjects and components are copied by the engine.</summary>
		internal virtual Object CloneAsset() => (Object)MemberwiseClone();

		public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, (position, rotation));

		/// <summary>Destroys at the end of the frame, or after t seconds.</summary>
		public static void Destroy(Object obj, float t = 0) => Engine.ScheduleDestroy(obj, t);

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.persistent = true;
		}

		/// <summary>Finds a component of the type on an active scene object.</summary>
		public static Object FindObjectOfType(Type type) => Engine.ActiveComponents().FirstOrDefault(type.IsInstanceOfType);
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static T[] FindObjectsOfType<T>() where T : Object => Engine.ActiveComponents().OfType<T>().ToArray();
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal readonly Transform tf;
		internal bool selfActive = true, inScene = true, persistent;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			tf = new Transform { go = this };
			components.Add(tf);
			Engine.objects.Add(this);
			Engine.version++;
		}

		public GameObject gameObject => this;
		public Transform transform => tf;
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool activeSelf => selfActive;
		public bool activeInHierarchy => selfActive && (tf.parent == null || tf.parent.gameObject.activeInHierarchy);

		public bool CompareTag(string tag) => this.tag == tag;

		public void SetActive(bool value)
		{
			if (selfActive == value) return;
			bool was = activeInHierarchy;
			selfActive = value;
			if (was != activeInHierarchy) Engine.ActiveChanged(this, !was);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		/// <summary>Adds what [RequireComponent] names first; Awake and OnEnable run at once on an
		/// active scene object.</summary>
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var t in required.types)
					if (GetComponent(t) == null) AddComponent(t.IsAbstract ? DefaultFor(t) : t);
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			Engine.InitSerializedFields(c);
			Engine.ComponentAdded(c);
			return c;
		}

		static Type DefaultFor(Type t) => t == typeof(Collider2D) ? typeof(BoxCollider2D) : t == typeof(Collider) ? typeof(BoxCollider) : typeof(MeshRenderer);

		public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

		public T[] GetComponentsInChildren<T>()
		{
			var result = new List<T>(GetComponents<T>());
			foreach (Transform child in tf) result.AddRange(child.gameObject.GetComponentsInChildren<T>());
			return result.ToArray();
		}

		public static GameObject FindWithTag(string tag) => Engine.objects.FirstOrDefault(g => !g.destroyed && g.inScene && g.activeInHierarchy && g.tag == tag);

		/// <summary>Calls the named method on every script of this object that has one.</summary>
		public void SendMessage(string methodName, object value = null)
		{
			foreach (var c in components.ToArray())
				if (c is MonoBehaviour && !c.destroyed) Engine.Send(c, methodName, value);
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken, started, live;

		public GameObject gameObject => go;
		public Transform transform => go.tf;
		public override string name { get => go.name; set => go.name = value; }
		public string tag { get => go.tag; set => go.tag = value; }

		public Component GetComponent(Type type) => go.GetComponent(type);
		public T GetComponent<T>() => go.GetComponent<T>();
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public bool CompareTag(string tag) => go.CompareTag(tag);
		public void SendMessage(string methodName, object value = null) => go.SendMessage(methodName, value);
	}

	public class Behaviour : Component
	{
		[SerializeField] bool isEnabled = true;

		/// <summary>OnEnable and OnDisable follow a change on an active, awoken object.</summary>
		public bool enabled
		{
			get => isEnabled;
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				Engine.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled => isEnabled && go.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>Runs the routine up to its first yield now; it stops when this object is switched
		/// off or destroyed.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
	}

	public class Transform : Component, IEnumerable
	{
		Vector3 lp, ls = Vector3.one;
		Quaternion lr = Quaternion.identity;
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Quaternion localRotation { get => lr; set => lr = value; }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }

		public Matrix4x4 localToWorldMatrix => parentTransform == null ? Matrix4x4.TRS(lp, lr, ls) : parentTransform.localToWorldMatrix * Matrix4x4.TRS(lp, lr, ls);
		public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

		public Vector3 position
		{
			get => parentTransform == null ? lp : parentTransform.localToWorldMatrix.MultiplyPoint3x4(lp);
			set => lp = parentTransform == null ? value : parentTransform.worldToLocalMatrix.MultiplyPoint3x4(value);
		}

		public Quaternion rotation
		{
			get => parentTransform == null ? lr : parentTransform.rotation * lr;
			set => lr = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
		}

		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => parentTransform == null ? ls : Vector3.Scale(parentTransform.lossyScale, ls);
		public Vector3 right => rotation * Vector3.right;

		public Transform root => parentTransform == null ? this : parentTransform.root;
		public int childCount => children.Count;
		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

		/// <summary>Keeps the world position, rotation and scale; an object put under a prefab
		/// leaves the scene.</summary>
		public Transform parent
		{
			get => parentTransform;
			set
			{
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
				Engine.version++;
				position = p;
				rotation = r;
				if (value != null)
				{
					Vector3 ps = value.lossyScale;
					ls = new Vector3(ps.x != 0 ? s.x / ps.x : s.x, ps.y != 0 ? s.y / ps.y : s.y, ps.z != 0 ? s.z / ps.z : s.z);
					if (!value.gameObject.inScene) Engine.LeaveScene(gameObject);
				}
				else ls = s;
			}
		}

		public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
		public Vector3 InverseTransformPoint(Vector3 p) => worldToLocalMatrix.MultiplyPoint3x4(p);

		/// <summary>Turns by the Euler angles around the object's own axes.</summary>
		public void Rotate(float x, float y, float z) => lr = lr * Quaternion.Euler(x, y, z);

		internal void CopyLocal(Transform from) { lp = from.lp; lr = from.lr; ls = from.ls; }
		internal void Attach(Transform p) { parentTransform = p; p.children.Add(this); }
		internal void Detach() { parentTransform?.children.Remove(this); parentTransform = null; }
	}

	public class YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { Frame, Fixed, EndOfFrame, Nested }

		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal bool done, stopped;
		internal Wait wait;
		internal int yieldFrame;
		internal readonly List<Coroutine> waiters = new List<Coroutine>();
	}
}
