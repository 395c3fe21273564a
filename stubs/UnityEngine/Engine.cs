// A stand-in for the Unity engine: objects, components, coroutines and the frame loop, as
// ../shared/unity-stand-in.md describes them. Not Unity; nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; }
		internal bool dead;
		internal virtual bool gone => dead;

		// A destroyed object equals null, as in Unity.
		public static bool operator ==(Object a, Object b) => a is null || a.gone ? b is null || b.gone : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => base.GetHashCode();

		/// <summary>
		/// The cast makes a Component argument throw, unlike Unity, where passing a component
		/// clones its GameObject and returns the matching component.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			var map = new Dictionary<Object, Object>();
			var clone = Clone((GameObject)original, null, map);
			foreach (var part in map.Values.OfType<Component>().Where(c => !(c is Transform)))
				for (var t = part.GetType(); t != typeof(Component); t = t.BaseType)
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (f.GetValue(part) is Object o && map.TryGetValue(o, out var mine)) f.SetValue(part, mine);
			clone.transform.localPosition = position;
			clone.transform.localRotation = rotation;
			return clone;
		}

		static GameObject Clone(GameObject o, Transform parent, Dictionary<Object, Object> map)
		{
			var c = new GameObject(parent == null ? o.name + "(Clone)" : o.name) { tag = o.tag, activeSelf = o.activeSelf };
			map[o] = c;
			map[o.transform] = c.transform;
			c.transform.parent = parent;
			c.transform.localPosition = o.transform.localPosition;
			c.transform.localRotation = o.transform.localRotation;
			foreach (var part in o.components.Where(p => !(p is Transform)))
			{
				var k = (Component)part.MemberwiseClone();
				k.gameObject = c;
				c.components.Add(k);
				map[part] = k;
			}
			foreach (var child in o.transform.children) Clone(child.gameObject, c.transform, map);
			return c;
		}

		// Takes effect at the end of the frame, with the object's children.
		public static void Destroy(Object obj)
		{
			// Any argument that is not a GameObject is ignored, unlike Unity, which also destroys
			// a single component passed in.
			if (obj is GameObject g) Engine.doomed.Add(g);
		}

		public static void DontDestroyOnLoad(Object obj) => ((GameObject)obj).kept = true;
	}

	public class Component : Object
	{
		public GameObject gameObject;
		internal override bool gone => gameObject.dead;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	public class GameObject : Object
	{
		// Every object of the loaded scenes, children included; prefabs are not here.
		public static readonly List<GameObject> all = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		internal bool kept;
		public string tag = "Untagged";
		public bool activeSelf { get; internal set; } = true;
		public readonly Transform transform;

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			all.Add(this);
		}

		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public void SetActive(bool value) => activeSelf = value;

		public T AddComponent<T>() where T : Component, new()
		{
			var c = new T { gameObject = this };
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		// Takes this object and its children out of the scene, to serve as a prefab.
		public GameObject ToPrefab()
		{
			all.Remove(this);
			foreach (var child in transform.children) child.gameObject.ToPrefab();
			return this;
		}

		public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
		/// <summary>
		/// A tag never defined gives an empty array here, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) => all.Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
	}

	public class Transform : Component
	{
		Transform up;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;

		// Setting the parent keeps the local place and turn.
		public Transform parent
		{
			get => up;
			set { up?.children.Remove(this); up = value; value?.children.Add(this); }
		}

		public Vector3 position
		{
			get => up == null ? localPosition : up.position + up.rotation * localPosition;
			set => localPosition = up == null ? value : Quaternion.Euler(0, -up.rotation.eulerAngles.y, 0) * (value - up.position);
		}

		public Quaternion rotation
		{
			get => up == null ? localRotation : up.rotation * localRotation;
			set => localRotation = up == null ? value : Quaternion.Euler(0, -up.rotation.eulerAngles.y, 0) * value;
		}
		public void Rotate(float x, float y, float z) => localRotation = localRotation * Quaternion.Euler(x, y, z);
	}

	public class MonoBehaviour : Component
	{
		internal bool started;

		// Runs the routine at once up to its first yield.
		public void StartCoroutine(IEnumerator routine)
		{
			var r = new Engine.Routine { owner = this, it = routine };
			Engine.routines.Add(r);
			Engine.Advance(r);
		}

		public void StopCoroutine(IEnumerator routine) => Engine.routines.RemoveAll(r => r.it == routine);
		public void StopAllCoroutines() => Engine.routines.RemoveAll(r => ReferenceEquals(r.owner, this));
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	public class WaitForFixedUpdate { }

	// Plays Unity's part: holds the scenes and runs one frame at a time.
	public static class Engine
	{
		internal class Routine { public MonoBehaviour owner; public IEnumerator it; public int frame; public bool onFixed; }

		public static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
		internal static readonly List<Routine> routines = new List<Routine>();
		internal static readonly List<GameObject> doomed = new List<GameObject>();
		internal static int? pending;
		static int frame;
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		internal static void Advance(Routine r)
		{
			if (!r.it.MoveNext())
			{
				routines.Remove(r);
				return;
			}
			r.onFixed = r.it.Current is WaitForFixedUpdate;
			r.frame = frame + (r.it.Current is WaitForSeconds w ? Math.Max(1, (int)Math.Round(w.seconds / Time.deltaTime)) : 1);
		}

		static void Resume(bool onFixed)
		{
			foreach (var r in routines.ToArray())
			{
				if (!routines.Contains(r)) continue;
				if (r.owner.gone || !r.owner.gameObject.activeInHierarchy) routines.Remove(r);
				else if (r.onFixed == onFixed && r.frame <= frame) Advance(r);
			}
		}

		static IEnumerable<MonoBehaviour> Scripts(GameObject g) => g.components.OfType<MonoBehaviour>();
		static MonoBehaviour[] Live() => GameObject.all.Where(g => g.activeInHierarchy).SelectMany(Scripts).ToArray();

		static void Send(MonoBehaviour m, string message, params object[] args) =>
			m.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(m, args);

		static void Call(string message)
		{
			foreach (var m in Live())
				if (m.started && m.gameObject.activeInHierarchy) Send(m, message);
		}

		public static void Frame()
		{
			frame++;
			foreach (var m in Live().Where(m => !m.started))
			{
				m.started = true;
				Send(m, "Start");
			}
			Call("FixedUpdate");
			Physics();
			Resume(true);
			Call("Update");
			Resume(false);
			Call("LateUpdate");

			foreach (var g in doomed.ToArray()) Kill(g);
			doomed.Clear();
			if (pending is int next)
			{
				pending = null;
				foreach (var g in GameObject.all.Where(g => g.transform.parent == null && !g.kept).ToArray()) Kill(g);
				Application.loadedLevel = next;
				scenes[next].build();
			}
		}

		static void Kill(GameObject g)
		{
			g.dead = true;
			GameObject.all.Remove(g);
			foreach (var child in g.transform.children) Kill(child.gameObject);
		}

		/// <summary>
		/// Colliders that are not triggers never push each other apart here, unlike Unity's solid
		/// colliders. The only movement is gravity on Rigidbody.
		/// </summary>
		static void Physics()
		{
			var live = GameObject.all.Where(g => g.activeInHierarchy).ToArray();
			foreach (var body in live.Select(g => g.GetComponent<Rigidbody>()).Where(b => b != null))
			{
				var v = body.velocity;
				v.y -= 9.81f * Time.deltaTime;
				var p = body.transform.position + v * Time.deltaTime;
				// On the floor a body stops, friction taking its sliding; in the air it keeps x and z.
				if (p.y <= 0) p.y = 0;
				body.velocity = p.y == 0 ? Vector3.zero : v;
				body.transform.position = p;
			}

			var colliders = live.Select(g => g.GetComponent<Collider>()).Where(c => c != null).ToArray();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < colliders.Length; i++)
				for (int j = i + 1; j < colliders.Length; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					// Any pair with one trigger fires, even without a Rigidbody, unlike Unity.
					// Only OnTriggerEnter is sent; there is no Stay or Exit.
					if ((a.isTrigger || b.isTrigger) && a.Overlaps(b) && now.Add((a, b)) && !touching.Contains((a, b)))
					{
						foreach (var m in Scripts(a.gameObject).ToArray()) Send(m, "OnTriggerEnter", b);
						foreach (var m in Scripts(b.gameObject).ToArray()) Send(m, "OnTriggerEnter", a);
					}
				}
			touching = now;
		}
	}
}
