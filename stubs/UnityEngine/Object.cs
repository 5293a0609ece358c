// Stand-in for UnityEngine (the engine): objects, the Transform hierarchy, components, Instantiate/Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		string n;
		internal bool dead;
		public virtual string name { get => n; set => n = value; }

		static bool Alive(Object o) => !(o is null) && !o.dead;
		public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (!Alive(a) && !Alive(b));
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => Alive(o);
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

		public static void Destroy(Object obj, float t = 0) { if (!(obj is null)) EngineHost.destroys.Add((obj, EngineHost.now + t)); }

		/// <summary>
		/// Copies every instance field of each component, private and non-serialized ones too,
		/// while Unity copies only serialized fields; reference values other than engine objects,
		/// lists, one-dimensional arrays and [Serializable] classes of the stub's own assembly are
		/// shared with the original, not cloned.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object
		{
			var src = original as GameObject ?? ((Component)(Object)original).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var root = CloneTree(src, map);
			root.name = src.name + "(Clone)";
			foreach (var kv in map.ToList())
				if (kv.Key is Component c && !(c is Transform)) Copy(c, kv.Value, map);
			if (root.activeInHierarchy) EngineHost.Walk(root, true);
			return (T)map[original];
		}

		static GameObject CloneTree(GameObject g, Dictionary<object, object> map)
		{
			var k = new GameObject(g.name) { self = g.self };
			map[g] = k;
			map[g.transform] = k.transform;
			var t = k.transform;
			t.localPosition = g.transform.localPosition; t.localScale = g.transform.localScale; t.rotation = g.transform.rotation;
			foreach (var c in g.comps)
				if (!(c is Transform))
				{
					var nc = (Component)Activator.CreateInstance(c.GetType(), true);
					nc.go = k; k.comps.Add(nc); map[c] = nc;
				}
			foreach (var ch in g.transform.kids)
			{
				var kc = CloneTree(ch.gameObject, map);
				EngineHost.roots.Remove(kc);
				kc.transform.p = t; t.kids.Add(kc.transform);
			}
			return k;
		}

		static bool Engine(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(MonoBehaviour);

		static void Copy(object from, object to, Dictionary<object, object> map, int depth = 0)
		{
			for (var t = from.GetType(); t != null && !Engine(t); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(to, Remap(f.GetValue(from), map, depth));
		}

		static object Remap(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			var t = v.GetType();
			if (v is Array a && t.GetArrayRank() == 1)
			{
				var na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(Remap(a.GetValue(i), map, depth), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) nl.Add(Remap(e, map, depth));
				return nl;
			}
			if (Serial.IsSerializable(t) && depth < 8)
			{
				var n = RuntimeHelpers.GetUninitializedObject(t);
				Copy(v, n, map, depth + 1);
				return n;
			}
			return v;
		}
	}

	static class Serial
	{
		public static bool IsSerializable(Type t) => t.IsClass && !t.IsArray && t.Assembly == typeof(Serial).Assembly
			&& (t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t);

		public static object Default(Type t, int depth)
		{
			if (t == typeof(string)) return "";
			if (t.IsArray && t.GetArrayRank() == 1) return Array.CreateInstance(t.GetElementType(), 0);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
			if (depth < 4 && IsSerializable(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
			{
				var o = Activator.CreateInstance(t);
				Fill(o, depth + 1);
				return o;
			}
			return null;
		}

		public static void Fill(object o, int depth = 0)
		{
			foreach (var f in o.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
				if (!f.IsInitOnly && !f.IsNotSerialized && f.GetValue(o) == null)
					f.SetValue(o, Default(f.FieldType, depth));
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> comps = new List<Component>();
		internal bool self = true;
		readonly Transform tr;

		public GameObject(string name = "New Game Object")
		{
			this.name = name;
			tr = new Transform { go = this };
			comps.Add(tr);
			EngineHost.roots.Add(this);
		}

		public Transform transform => tr;
		public bool activeSelf => self;
		public bool activeInHierarchy => self && !dead && (tr.p is null || tr.p.gameObject.activeInHierarchy);

		public void SetActive(bool v)
		{
			if (v == self) return;
			bool was = activeInHierarchy;
			self = v;
			EngineHost.Transition(this, was);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type t)
		{
			var c = (Component)Activator.CreateInstance(t, true);
			c.go = this;
			Serial.Fill(c);
			comps.Add(c);
			if (c is MonoBehaviour b && activeInHierarchy) EngineHost.Wake(b);
			return c;
		}

		public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
		public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
		public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

		/// <summary>
		/// Includes components on inactive children, unlike Unity's default, which skips them.
		/// </summary>
		public T[] GetComponentsInChildren<T>()
		{
			var l = new List<T>();
			Collect(this, l);
			return l.ToArray();
		}

		static void Collect<T>(GameObject g, List<T> l)
		{
			l.AddRange(g.comps.OfType<T>());
			foreach (var k in g.tr.kids) Collect(k.gameObject, l);
		}

		/// <summary>
		/// A component lacking the method is skipped silently; Unity's default option logs an error
		/// when nothing receives the message.
		/// </summary>
		public void SendMessage(string methodName, object value = null)
		{
			foreach (var c in comps.ToArray())
			{
				var m = EngineHost.Find(c.GetType(), methodName, value);
				if (m != null) EngineHost.Call(c, m, m.GetParameters().Length == 1 ? new[] { value } : null);
			}
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public override string name { get => go.name; set => go.name = value; }
		public T GetComponent<T>() => go.GetComponent<T>();
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
	}

	public class Behaviour : Component
	{
		bool en = true;
		public bool enabled
		{
			get => en;
			set
			{
				en = value;
				if (this is MonoBehaviour b && !(go is null) && go.activeInHierarchy)
					if (value) EngineHost.Wake(b); else EngineHost.Disable(b);
			}
		}
	}

	public class Collider : Component { public bool enabled = true; }
	public class BoxCollider : Collider { }

	public class Transform : Component, IEnumerable
	{
		internal Transform p;
		internal List<Transform> kids = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion rotation = Quaternion.identity;

		public Transform parent { get => p; set => SetParent(value); }

		/// <summary>
		/// Keeps localPosition, so the world position shifts with the new parent; Unity's SetParent
		/// and parent setter keep the world position by default.
		/// </summary>
		public void SetParent(Transform np)
		{
			if (ReferenceEquals(np, p)) return;
			bool was = go.activeInHierarchy;
			if (p is null) EngineHost.roots.Remove(go); else p.kids.Remove(this);
			p = np;
			if (np is null) EngineHost.roots.Add(go); else np.kids.Add(this);
			EngineHost.Transition(go, was);
		}

		Vector3 lossyScale => p is null ? localScale : Vector3.Scale(p.lossyScale, localScale);

		public Vector3 position
		{
			// Ignores rotation: only the parents' scales and positions apply, unlike Unity.
			get => p is null ? localPosition : p.position + Vector3.Scale(p.lossyScale, localPosition);
			set
			{
				if (p is null) { localPosition = value; return; }
				Vector3 s = p.lossyScale, d = value - p.position;
				localPosition = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
			}
		}

		/// <summary>
		/// Adds to the Euler angles instead of rotating about the local axes as Unity does.
		/// </summary>
		public void Rotate(float x, float y, float z) { var e = rotation.eulerAngles; rotation = Quaternion.Euler(e.x + x, e.y + y, e.z + z); }
		public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();
	}
}
