// Stand-in for iTween (tweening plug-in): MoveTo/ScaleTo/PunchScale, one component per tween on the tweened object.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInOutSine }
	public enum LoopType { none, loop, pingPong }

	string kind;
	Hashtable args;
	Vector3 start, end;
	float elapsed;
	bool started;

	public static Hashtable Hash(params object[] a)
	{
		var h = new Hashtable();
		for (int i = 0; i + 1 < a.Length; i += 2) h[a[i].ToString().ToLowerInvariant()] = a[i + 1];
		return h;
	}
	public static void MoveTo(GameObject target, Hashtable args) => Launch(target, "move", args);
	public static void ScaleTo(GameObject target, Hashtable args) => Launch(target, "scale", args);
	public static void PunchScale(GameObject target, Hashtable args) => Launch(target, "punch", args);
	public static void Stop()
	{
		foreach (var root in EngineHost.Roots())
			foreach (var t in root.GetComponentsInChildren<iTween>()) t.Kill();
	}

	static void Launch(GameObject target, string kind, Hashtable args)
	{
		foreach (var t in target.GetComponents<iTween>()) if (t.kind == kind) t.Kill();
		var tween = target.AddComponent<iTween>();
		tween.kind = kind;
		tween.args = args;
	}

	void Kill() { enabled = false; Destroy(this); }

	float Num(string key, float def) => args.Contains(key) ? Convert.ToSingle(args[key]) : def;

	Vector3 Current
	{
		get => kind != "move" ? transform.localScale : args["islocal"] is true ? transform.localPosition : transform.position;
		set
		{
			if (kind != "move") transform.localScale = value;
			else if (args["islocal"] is true) transform.localPosition = value;
			else transform.position = value;
		}
	}

	void Update()
	{
		if (!started)
		{
			if ((elapsed += Time.deltaTime) < Num("delay", 0)) return;
			started = true;
			elapsed = 0;
			start = Current;
			end = kind == "move" ? (Vector3)args["position"] : kind == "scale" ? (Vector3)args["scale"] : start;
		}
		float time = Num("time", 1);
		elapsed += Time.deltaTime;
		float p = time > 0 ? elapsed / time : 1;
		var loop = args["looptype"] is LoopType l ? l : LoopType.none;
		if (loop != LoopType.none)
		{
			p %= loop == LoopType.pingPong ? 2 : 1;
			if (p > 1) p = 2 - p;
		}
		else if (p >= 1)
		{
			Current = end;
			Destroy(this);
			if (args["oncomplete"] is string message) gameObject.SendMessage(message);
			return;
		}
		// Only easeInOutSine bends the curve here; any other or missing easetype moves linearly,
		// while iTween's own default ease is easeOutExpo.
		if (kind == "punch")
			Current = start + (Vector3)args["amount"] * (float)(Math.Pow(2, -10 * p) * Math.Sin(p * 2 * Math.PI / 0.3));
		else
			Current = start + (end - start) * (args["easetype"] is EaseType.easeInOutSine ? (float)(1 - Math.Cos(Math.PI * p)) / 2 : p);
	}
}
