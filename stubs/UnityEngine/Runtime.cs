// Stand-in for UnityEngine (the engine): the player loop (EngineHost), MonoBehaviour messages, coroutines, Invoke, Time, Input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, on, queued, started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = this, it = routine };
			EngineHost.cos.Add(c);
			EngineHost.Step(c);
			return c;
		}

		public Coroutine StartCoroutine(string methodName)
		{
			var m = EngineHost.Find(GetType(), methodName);
			if (m != null && EngineHost.Call(this, m, null, false) is IEnumerator r) return StartCoroutine(r);
			Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
			return null;
		}

		public void StopAllCoroutines() => EngineHost.StopCoroutines(this);
		public void Invoke(string methodName, float time) => EngineHost.invokes.Add((this, methodName, EngineHost.now + time));
	}

	public class YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public class AsyncOperation : YieldInstruction { public bool isDone; }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float s;
		public WaitForSeconds(float seconds) { s = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator it;
		internal object wait;
		internal int frame;
		internal double t;
		internal long seq;
		internal bool done;
	}

	public static class Time
	{
		public static float deltaTime, time, timeScale = 1, fixedDeltaTime = 0.02f;
	}

	public static class Input
	{
		/// <summary>
		/// Reads only keys queued by EngineHost.PressKey before this frame began, not a real
		/// keyboard.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) => EngineHost.keys.Contains(key);
	}

	public enum KeyCode { Space = 32, A = 97, B = 98, C = 99, D = 100, N = 110, S = 115, V = 118, W = 119, X = 120, Z = 122 }

	public static class EngineHost
	{
		public static Dictionary<int, Action> sceneBuilders = new Dictionary<int, Action>();
		public static bool quit;
		public static List<string> guiLabels = new List<string>();

		internal static List<GameObject> roots = new List<GameObject>();
		internal static List<(Object o, double t)> destroys = new List<(Object, double)>();
		internal static List<(MonoBehaviour b, string m, double t)> invokes = new List<(MonoBehaviour, string, double)>();
		internal static List<Coroutine> cos = new List<Coroutine>();
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();
		static List<MonoBehaviour> starts = new List<MonoBehaviour>();
		static Dictionary<(Type, string, Type), MethodInfo> methods = new Dictionary<(Type, string, Type), MethodInfo>();
		internal static int pendingLoad = -1, frame;
		static long seq;
		internal static double now;
		static double fixedTime;

		public static List<GameObject> Roots() => new List<GameObject>(roots);
		public static void PressKey(KeyCode k) => nextKeys.Add(k);

		public static void Frame(float dt)
		{
			frame++;
			(keys, nextKeys) = (nextKeys, keys);
			Time.deltaTime = dt * Time.timeScale;
			now += Time.deltaTime;
			Time.time = (float)now;
			for (int i = 0; i < starts.Count; i++)
			{
				var b = starts[i];
				if (b.dead) starts.RemoveAt(i--);
				else if (b.enabled && b.gameObject.activeInHierarchy)
				{
					starts.RemoveAt(i);
					i = -1;
					b.started = true;
					Send(b, "Start");
				}
			}
			float d = Time.deltaTime;
			for (fixedTime += d; fixedTime >= Time.fixedDeltaTime - 1e-6; fixedTime -= Time.fixedDeltaTime)
			{
				Time.deltaTime = Time.fixedDeltaTime;
				Broadcast("FixedUpdate");
				foreach (var c in cos.ToArray()) if (!c.done && c.wait is WaitForFixedUpdate) Step(c);
			}
			Time.deltaTime = d;
			// Only FixedUpdate, Update and OnGUI are broadcast each frame; LateUpdate, which Unity
			// sends after Update, never runs here.
			Broadcast("Update");
			foreach (var iv in invokes.Where(x => x.t <= now + 1e-6).ToList())
			{
				invokes.Remove(iv);
				var m = Find(iv.b.GetType(), iv.m);
				// When the named method doesn't exist the call is dropped silently, where Unity
				// logs an error.
				if (!iv.b.dead && iv.b.gameObject.activeInHierarchy && m != null) Call(iv.b, m);
			}
			for (bool again = true; again;)
			{
				again = false;
				foreach (var c in cos.OrderBy(x => x.seq).ToArray())
					if (!c.done && Ready(c)) { Step(c); again = true; }
			}
			guiLabels.Clear();
			// OnGUI runs once per frame here; Unity may call it several times, once per GUI event.
			Broadcast("OnGUI");
			for (List<(Object o, double t)> due; (due = destroys.Where(x => x.t <= now + 1e-6).ToList()).Count > 0;)
				foreach (var x in due) { destroys.Remove(x); DestroyNow(x.o); }
			if (pendingLoad >= 0)
			{
				int n = pendingLoad;
				pendingLoad = -1;
				LoadScene(n);
			}
			keys.Clear();
		}

		public static void LoadScene(int n)
		{
			foreach (var g in roots.ToArray()) DestroyNow(g);
			starts.RemoveAll(b => b.dead);
			if (sceneBuilders.TryGetValue(n, out var build)) build();
			else Debug.LogError("Scene " + n + " couldn't be loaded");
		}

		public static void Reset()
		{
			foreach (var g in roots) Drop(g);
			roots.Clear(); destroys.Clear(); invokes.Clear(); starts.Clear(); keys.Clear(); nextKeys.Clear(); guiLabels.Clear();
			foreach (var c in cos) c.done = true;
			cos.Clear();
			pendingLoad = -1;
			quit = false;
			fixedTime = 0;
			Time.timeScale = 1;
		}

		static void Drop(GameObject g)
		{
			g.dead = true;
			foreach (var c in g.comps) c.dead = true;
			foreach (var k in g.transform.kids) Drop(k.gameObject);
		}

		static void Broadcast(string msg)
		{
			var l = new List<MonoBehaviour>();
			foreach (var g in roots.ToArray()) Collect(g, msg, l);
			foreach (var b in l) if (!b.dead && b.enabled && b.gameObject.activeInHierarchy) Send(b, msg);
		}

		static void Collect(GameObject g, string msg, List<MonoBehaviour> l)
		{
			if (!g.activeSelf) return;
			foreach (var c in g.comps) if (c is MonoBehaviour b && b.started && b.enabled && Find(b.GetType(), msg) != null) l.Add(b);
			foreach (var k in g.transform.kids) Collect(k.gameObject, msg, l);
		}

		// Activation walk: parent before children, components in order.
		internal static void Transition(GameObject g, bool was) { if (g.activeInHierarchy != was) Walk(g, !was); }

		internal static void Walk(GameObject g, bool on)
		{
			foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour b) { if (on) Wake(b); else Sleep(b); }
			foreach (var k in g.transform.kids.ToArray()) if (k.gameObject.activeSelf) Walk(k.gameObject, on);
		}

		internal static void Wake(MonoBehaviour b)
		{
			if (b.dead || !b.gameObject.activeInHierarchy) return;
			if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
			if (b.enabled && !b.on && !b.dead && b.gameObject.activeInHierarchy) { b.on = true; Send(b, "OnEnable"); }
			if (!b.queued) { b.queued = true; starts.Add(b); }
		}

		internal static void Disable(MonoBehaviour b) { if (b.on) { b.on = false; Send(b, "OnDisable"); } }

		static void Sleep(MonoBehaviour b)
		{
			if (!b.dead && b.gameObject.activeInHierarchy) return;
			Disable(b);
			StopCoroutines(b);
			invokes.RemoveAll(x => ReferenceEquals(x.b, b));
		}

		/// <summary>
		/// Destroying sends OnDisable through Sleep but never OnDestroy, which Unity calls on
		/// destroyed behaviours.
		/// </summary>
		internal static void DestroyNow(Object o)
		{
			if (o.dead) return;
			if (o is GameObject g)
			{
				bool was = g.activeInHierarchy;
				g.dead = true;
				if (was) Walk(g, false);
				var t = g.transform;
				if (t.parent is null) roots.Remove(g); else t.parent.kids.Remove(t);
				Kill(g);
			}
			else if (o is Component c)
			{
				if (c is Transform) return;
				c.dead = true;
				if (c is MonoBehaviour b) Sleep(b);
				c.gameObject.comps.Remove(c);
			}
			else o.dead = true;
		}

		static void Kill(GameObject g)
		{
			g.dead = true;
			foreach (var c in g.comps) { c.dead = true; if (c is MonoBehaviour b) Sleep(b); }
			foreach (var k in g.transform.kids) Kill(k.gameObject);
		}

		static void Send(MonoBehaviour b, string msg)
		{
			var m = Find(b.GetType(), msg);
			if (m != null) Call(b, m);
		}

		// A method by name, public or not, declared on the type or a base: with one parameter taking value, else none.
		internal static MethodInfo Find(Type t, string name, object value = null)
		{
			var key = (t, name, value?.GetType());
			if (methods.TryGetValue(key, out var found)) return found;
			MethodInfo zero = null, one = null;
			for (var bt = t; bt != null; bt = bt.BaseType)
				foreach (var m in bt.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.ContainsGenericParameters) continue;
					var ps = m.GetParameters();
					if (ps.Length == 0) zero ??= m;
					else if (ps.Length == 1 && value != null && ps[0].ParameterType.IsInstanceOfType(value)) one ??= m;
				}
			return methods[key] = one ?? zero;
		}

		// Every call into game code: an exception is logged and the frame goes on; a returned IEnumerator runs as a coroutine.
		internal static object Call(object target, MethodInfo m, object[] args = null, bool co = true)
		{
			try
			{
				var r = m.Invoke(target, args);
				if (co && r is IEnumerator e && target is MonoBehaviour b) b.StartCoroutine(e);
				return r;
			}
			catch (Exception e) { Log(e); return null; }
		}

		internal static void Log(Exception e)
		{
			if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
			Debug.LogError(e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim());
		}

		internal static void StopCoroutines(MonoBehaviour b)
		{
			foreach (var c in cos) if (ReferenceEquals(c.owner, b)) c.done = true;
			cos.RemoveAll(c => c.done);
		}

		internal static void Step(Coroutine c)
		{
			bool more = false;
			try { more = c.it.MoveNext(); }
			catch (Exception e) { Log(e); }
			if (c.done) return;
			if (!more) { c.done = true; cos.Remove(c); return; }
			object y = c.it.Current;
			c.frame = frame;
			c.t = now;
			c.seq = ++seq;
			c.wait = y is IEnumerator e2 ? c.owner.StartCoroutine(e2) : y;
		}

		/// <summary>
		/// Any other yield value, AsyncOperation included, resumes on the next frame whatever its
		/// isDone; Unity waits for the operation to finish.
		/// </summary>
		static bool Ready(Coroutine c) => c.wait switch
		{
			WaitForFixedUpdate => false,
			Coroutine k => k.done,
			WaitForSeconds w => frame > c.frame && now + 1e-5 >= c.t + w.s,
			_ => frame > c.frame
		};
	}
}
