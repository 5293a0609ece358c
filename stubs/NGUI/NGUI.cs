// Stand-in for NGUI (UI framework): only the members this game calls; values and onChange events, no drawing.
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();
	public Callback callback;
	public static void Add(List<EventDelegate> list, Callback callback) => list.Add(new EventDelegate { callback = callback });
	public static void Execute(List<EventDelegate> list) { foreach (var d in list.ToArray()) d.callback(); }
}

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int depth, width = 100, height = 100;
}

public class UISpriteData { public int width, height; }

public class UISprite : UIWidget
{
	public string spriteName;
	/// <summary>
	/// Builds sprite data from the widget size, with non-positive sides becoming 100, instead of
	/// looking spriteName up in an atlas as NGUI does.
	/// </summary>
	public UISpriteData GetAtlasSprite() => new UISpriteData { width = width > 0 ? width : 100, height = height > 0 ? height : 100 };
}

public class UILabel : UIWidget { public string text; }
public class UITexture : UIWidget { public Texture mainTexture; }
public class UIPanel : MonoBehaviour { public Vector4 baseClipRegion; public Vector2 clipOffset; }
public class UIGrid : MonoBehaviour { }

public class UIProgressBar : MonoBehaviour
{
	float mValue = 1f;
	public float value { get => mValue; set => mValue = Math.Clamp(value, 0f, 1f); }
}
public class UISlider : UIProgressBar { }

// NGUI's value controls: setting a different value fires onChange with `current` set to the control.
public abstract class UIValue<T, V> : MonoBehaviour where T : UIValue<T, V>
{
	public static T current;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	protected V mValue;
	public V value
	{
		get => mValue;
		set
		{
			if (EqualityComparer<V>.Default.Equals(mValue, value)) return;
			mValue = value;
			T old = current;
			current = (T)this;
			EventDelegate.Execute(onChange);
			current = old;
		}
	}
}
public class UIToggle : UIValue<UIToggle, bool> { }
public class UIInput : UIValue<UIInput, string>
{
	public UIInput() { mValue = ""; }
	public string text { get => value; set => this.value = value; }
}
public class UIPopupList : UIValue<UIPopupList, string>
{
	public List<string> items = new List<string>();
	public void Clear() => items.Clear();
}

public class TweenAlpha : MonoBehaviour
{
	public float from = 1f, to = 1f, value, duration = 0.5f;
	float time;
	bool playing;
	public void ResetToBeginning() { value = from; time = 0; }
	public void PlayForward() => playing = true;
	/// <summary>
	/// Only advances value; unlike NGUI's TweenAlpha, no widget's alpha changes.
	/// </summary>
	void Update()
	{
		if (!playing) return;
		time += Time.deltaTime;
		float p = duration > 0 ? Math.Min(1f, time / duration) : 1f;
		value = from + (to - from) * p;
		playing = p < 1f;
	}
}
