// Stand-in for UnityEngine (the engine): Debug, GUI, Screen, PlayerPrefs, Application, SystemInfo, Resources, JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>
		/// Writes to standard error on one line, newlines turned to spaces, with no stack trace or
		/// Console window.
		/// </summary>
		static void Write(string kind, object m) => Console.Error.WriteLine(kind + (m?.ToString() ?? "Null").Replace("\r", "").Replace('\n', ' '));
		public static void Log(object message) => Write("", message);
		public static void LogError(object message) => Write("Error: ", message);
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed values that never follow a window or device.
		/// </summary>
		public static int width = 1080, height = 1920;
	}

	public enum TextAnchor { UpperLeft }
	public class GUIStyleState { public Color textColor; }

	public class GUIStyle
	{
		public TextAnchor alignment;
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
	}

	public static class GUI
	{
		/// <summary>
		/// Records only the text in EngineHost.guiLabels; position and style are ignored and
		/// nothing is drawn.
		/// </summary>
		public static void Label(Rect position, string text, GUIStyle style) => EngineHost.guiLabels.Add(text);
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		static string dataPath;
		public static string productName => "Bakery";
		public static int targetFrameRate;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

		/// <summary>
		/// Settable, and taken from GAME_DATA_DIR or a folder under the user profile, created on
		/// each read, where Unity's is a read-only per-platform path.
		/// </summary>
		public static string persistentDataPath
		{
			get
			{
				var env = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				var p = dataPath ?? (string.IsNullOrEmpty(env) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".bakery-match3") : env);
				Directory.CreateDirectory(p);
				return p;
			}
			set => dataPath = value;
		}

		public static void LoadLevel(int index) => EngineHost.pendingLoad = index;
		public static void Quit() => EngineHost.quit = true;
	}

	public static class QualitySettings { public static int vSyncCount; }

	public static class SystemInfo
	{
		public static string deviceModel => "PC";
		public static string operatingSystem => Environment.OSVersion.ToString();

		/// <summary>
		/// A random id saved once under persistentDataPath, so changing that path gives a new id;
		/// Unity derives it from the device.
		/// </summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				var f = Path.Combine(Application.persistentDataPath, "deviceId");
				if (!File.Exists(f)) File.WriteAllText(f, Guid.NewGuid().ToString("N"));
				return File.ReadAllText(f).Trim();
			}
		}
	}

	// Kept in memory and written to PlayerPrefs.json in persistentDataPath on every change.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs;
		static string loaded;
		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		static Dictionary<string, object> D
		{
			get
			{
				var f = FilePath;
				if (prefs != null && f == loaded) return prefs;
				loaded = f;
				prefs = new Dictionary<string, object>();
				if (File.Exists(f))
					using (var doc = JsonDocument.Parse(File.ReadAllText(f)))
						foreach (var p in doc.RootElement.EnumerateObject())
							prefs[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : (object)p.Value.GetInt32();
				return prefs;
			}
		}

		public static int GetInt(string key, int defaultValue = 0) => D.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static string GetString(string key, string defaultValue = "") => D.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static void SetInt(string key, int value) { D[key] = value; Save(); }
		public static void SetString(string key, string value) { D[key] = value; Save(); }
		public static bool HasKey(string key) => D.ContainsKey(key);
		public static void DeleteAll() { D.Clear(); Save(); }

		public static void Save()
		{
			var ms = new MemoryStream();
			using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
			{
				w.WriteStartObject();
				foreach (var kv in D)
				{
					w.WritePropertyName(kv.Key);
					if (kv.Value is string s) w.WriteStringValue(s);
					else w.WriteNumberValue((int)kv.Value);
				}
				w.WriteEndObject();
			}
			File.WriteAllBytes(FilePath, ms.ToArray());
		}
	}

	public class TextAsset : Object { public string text; }

	public static class Resources
	{
		/// <summary>
		/// Finds only TextAssets, from Resources/&lt;path&gt;.json beside the program; any other
		/// path gives null.
		/// </summary>
		public static Object Load(string path)
		{
			var f = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
			return File.Exists(f) ? new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(f) } : null;
		}
	}

	// Public fields only; enums as numbers; missing keys get Unity's serialization defaults.
	public static class JsonUtility
	{
		public static T FromJson<T>(string json)
		{
			if (string.IsNullOrWhiteSpace(json)) throw new ArgumentException("JSON parse error: The document is empty.");
			try
			{
				using var doc = JsonDocument.Parse(json);
				if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
				return (T)Read(doc.RootElement, typeof(T));
			}
			catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
		}

		static object Read(JsonElement e, Type t)
		{
			var k = e.ValueKind;
			if (t == typeof(string)) return k == JsonValueKind.String ? e.GetString() : k == JsonValueKind.Null ? "" : e.GetRawText();
			if (t == typeof(bool)) return k == JsonValueKind.True;
			if (t.IsEnum) return k == JsonValueKind.Number ? Enum.ToObject(t, e.GetInt64()) : k == JsonValueKind.String && Enum.TryParse(t, e.GetString(), out var v) ? v : Activator.CreateInstance(t);
			if (t.IsPrimitive) return k != JsonValueKind.Number ? Activator.CreateInstance(t) : e.TryGetInt64(out var l) ? Convert.ChangeType(l, t) : Convert.ChangeType(e.GetDouble(), t);
			if (typeof(Object).IsAssignableFrom(t)) return null;
			if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				var items = k == JsonValueKind.Array ? e.EnumerateArray().Select(x => Read(x, et)).ToList() : new List<object>();
				var list = t.IsArray ? Array.CreateInstance(et, items.Count) : (IList)Activator.CreateInstance(t);
				for (int i = 0; i < items.Count; i++) if (t.IsArray) list[i] = items[i]; else list.Add(items[i]);
				return list;
			}
			if (k != JsonValueKind.Object) return t.IsValueType ? Activator.CreateInstance(t) : null;
			var o = t.IsValueType || t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : RuntimeHelpers.GetUninitializedObject(t);
			foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public))
				if (!f.IsInitOnly && !f.IsNotSerialized && e.TryGetProperty(f.Name, out var fv)) f.SetValue(o, Read(fv, f.FieldType));
			if (!t.IsValueType) Serial.Fill(o);
			return o;
		}

		public static string ToJson(object obj)
		{
			if (obj == null) return "";
			var ms = new MemoryStream();
			using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				Write(w, obj, obj.GetType());
			return Encoding.UTF8.GetString(ms.ToArray());
		}

		/// <summary>
		/// Engine objects are written as null, where Unity writes an object holding their instance
		/// id.
		/// </summary>
		static void Write(Utf8JsonWriter w, object v, Type t)
		{
			if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
			else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
			else if (t == typeof(float)) w.WriteNumberValue((float)v);
			else if (t == typeof(double)) w.WriteNumberValue((double)v);
			else if (t.IsEnum || t.IsPrimitive) w.WriteNumberValue(Convert.ToInt64(v));
			else if (typeof(Object).IsAssignableFrom(t)) w.WriteNullValue();
			else if (typeof(IList).IsAssignableFrom(t))
			{
				var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
				w.WriteStartArray();
				if (v != null) foreach (var x in (IList)v) Write(w, x, et);
				w.WriteEndArray();
			}
			else
			{
				w.WriteStartObject();
				if ((v ??= Serial.Default(t, 0)) != null)
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public))
						if (!f.IsInitOnly && !f.IsNotSerialized)
						{
							w.WritePropertyName(f.Name);
							Write(w, f.GetValue(v), f.FieldType);
						}
				w.WriteEndObject();
			}
		}
	}
}
