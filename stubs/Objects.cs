// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, RectTransform, Camera): objects live in the stand-in engine's scene
// (Engine.cs), which wakes, updates and destroys them as the engine would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string _name;
		internal bool destroyed;

		public virtual string name { get => _name; set => _name = value; }

		/// <summary>A destroyed object is false and equals null, as the engine reports it.</summary>
		public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !a, bNull = !b;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object other) => ReferenceEquals(this, other);
		public override int GetHashCode() => base.GetHashCode();

		internal Object CloneMembers() => (Object)MemberwiseClone();

		public static void Destroy(Object obj) => Engine.Destroy(obj);

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			go.keep = true;
		}

		public static T Instantiate<T>(T original) where T : Object
			=> Engine.Instantiate(original, null, null);

		/// <summary>
		/// The rotation argument is ignored in this stub, while Unity sets it on the new object.
		/// </summary>
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
			=> Engine.Instantiate(original, position, parent);
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true, keep, asset;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool withTransform)
		{
			this.name = name;
			if (withTransform)
			{
				Attach(new Transform());
			}
			Engine.objects.Add(this);
		}

		public Transform transform => (Transform)components[0];
		public GameObject gameObject => this;
		public string tag { get; set; } = "Untagged";
		public bool CompareTag(string tag) => this.tag == tag;
		public bool activeSelf => active;
		public bool activeInHierarchy => active && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (value == active)
			{
				return;
			}
			var tree = Behaviours().ToList();
			var before = tree.Select(b => b.isActiveAndEnabled).ToList();
			active = value;
			for (int i = 0; i < tree.Count; i++)
			{
				if (before[i] && !tree[i].isActiveAndEnabled)
				{
					Engine.Call(tree[i], "OnDisable");
				}
				else if (!before[i] && tree[i].gameObject.activeInHierarchy)
				{
					Engine.Wake(tree[i]);
				}
			}
		}

		/// <summary>The MonoBehaviours of this object and its children.</summary>
		internal IEnumerable<MonoBehaviour> Behaviours()
			=> components.OfType<MonoBehaviour>().Concat(transform.children.SelectMany(c => c.gameObject.Behaviours()));

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			var component = (Component)Activator.CreateInstance(type, true);
			if (component is Transform t)
			{
				// A RectTransform takes the place of the plain Transform, as in the engine.
				var old = transform;
				t.position = old.position;
				t.localScale = old.localScale;
				t.SetParent(old.parent);
				old.SetParent(null);
				foreach (var child in old.children.ToList())
				{
					child.SetParent(t);
				}
				components[0] = t;
				t.go = this;
				return t;
			}
			Attach(component);
			if (component is MonoBehaviour mb)
			{
				Engine.Added(mb);
			}
			return component;
		}

		internal void Attach(Component component)
		{
			component.go = this;
			components.Add(component);
		}

		public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();
		public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

		/// <summary>
		/// Only an exact name is matched in this stub; Unity's Find also takes a path with slashes
		/// and searches down the hierarchy by it.
		/// </summary>
		public static GameObject Find(string name) => Engine.Live.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public override string name { get => go.name; set => go.name = value; }
		public string tag { get => go.tag; set => go.tag = value; }
		public bool CompareTag(string tag) => go.CompareTag(tag);
		public T GetComponent<T>() => go.GetComponent<T>();
	}

	public class Behaviour : Component
	{
		bool _enabled = true;

		public bool enabled
		{
			get => _enabled;
			set
			{
				bool was = isActiveAndEnabled;
				_enabled = value;
				// Only turning off calls into the engine here: setting enabled back to true calls
				// no OnEnable in this stub, unlike Unity, which calls it when the behaviour
				// becomes active and enabled.
				if (this is MonoBehaviour mb && was && !isActiveAndEnabled)
				{
					Engine.Call(mb, "OnDisable");
				}
			}
		}

		public bool isActiveAndEnabled => _enabled && go.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
	}

	public class Transform : Component
	{
		Transform _parent;

		Vector3 _position;
		internal List<Transform> children = new List<Transform>();

		/// <summary>Children move with their parent.</summary>
		public Vector3 position
		{
			get => _position;
			set
			{
				var delta = value - _position;
				_position = value;
				foreach (var child in children)
				{
					child.position += delta;
				}
			}
		}
		/// <summary>
		/// Scale and angles here never move children or change their world positions, unlike Unity,
		/// where a parent's scale and rotation carry over to its children.
		/// </summary>
		public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
		public Vector3 localEulerAngles { get; set; }
		public Transform parent { get => _parent; set => SetParent(value); }

		/// <summary>Positions are kept in world space, so a new parent leaves the object where it is.</summary>
		public void SetParent(Transform parent)
		{
			_parent?.children.Remove(this);
			_parent = parent;
			parent?.children.Add(this);
		}
	}

	public class RectTransform : Transform
	{
		/// <summary>Where the element sits on the screen, in pixels from the bottom left; set by the host.</summary>
		public Rect rect { get; set; }
	}

	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5;
		public static Camera main => Engine.Live.Where(o => o.activeInHierarchy && o.CompareTag("MainCamera"))
			.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
	}
}
