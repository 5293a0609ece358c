// The start: runs the scenes frame by frame and plays the player's commands (one a line) against them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
	public class GameHost
	{
		static readonly CultureInfo inv = CultureInfo.InvariantCulture;

		/// <summary>
		/// Resets EngineHost before any setting is applied. It then points persistent data and the
		/// server at the given values, seeds Unity's random generator only when a seed is given,
		/// and loads the scene. The first frame runs before the constructor returns, so that
		/// frame's updates have happened before any command is read.
		/// </summary>
		public GameHost(string dataDir, string serverUrl, int? seed, int scene)
		{
			EngineHost.Reset();
			if (dataDir != null) Application.persistentDataPath = dataDir;
			if (serverUrl != null) GlobalConfig.serverurl = serverUrl;
			// The network reads as reachable only when a server URL is given; without one, the
			// game sees no connection.
			Application.internetReachability = serverUrl == null ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
			if (seed.HasValue) UnityEngine.Random.InitState(seed.Value);
			Scenes.Register();
			EngineHost.LoadScene(scene);
			Frame();
		}

		public bool Quit => EngineHost.quit;

		public static int Main(string[] args)
		{
			// "--scene N" picks the scene and defaults to 0 when the flag or its value is missing.
			// A value that is not a number makes int.Parse throw before the host is built.
			int i = Array.IndexOf(args, "--scene");
			string seed = Environment.GetEnvironmentVariable("GAME_SEED");
			var host = new GameHost(Env("GAME_DATA_DIR"), Env("GAME_SERVER_URL"), string.IsNullOrEmpty(seed) ? null : int.Parse(seed),
				i >= 0 && i + 1 < args.Length ? int.Parse(args[i + 1]) : 0);
			// Reads one command per line until input ends or the game sets quit. Output is flushed
			// after every command, so a process driving stdin sees each reply before it sends the
			// next line.
			for (string line; !host.Quit && (line = Console.ReadLine()) != null;)
			{
				Console.Write(host.Run(line));
				Console.Out.Flush();
			}
			return 0;
		}

		/// <summary>
		/// An unset variable and an empty one both count as not given, so GameHost gets null and
		/// keeps its defaults.
		/// </summary>
		static string Env(string name) => string.IsNullOrEmpty(Environment.GetEnvironmentVariable(name)) ? null : Environment.GetEnvironmentVariable(name);

		/// <summary>
		/// Every frame is a fixed step of 1/60 s, so "wait" converts seconds to frames at 60 per
		/// second.
		/// </summary>
		static void Frame() => EngineHost.Frame(1f / 60);

		// Runs one command and returns what it printed.
		public string Run(string commandLine)
		{
			var o = new StringWriter();
			// Splits the line into the command word and the rest, for example "click PlayBtn
			// OnClick" gives "click" and "PlayBtn OnClick".
			string[] w = commandLine.Trim().Split(' ', 2);
			string rest = w.Length > 1 ? w[1].Trim() : "";
			try
			{
				switch (w[0])
				{
				// A blank line neither prints anything nor advances a frame.
				case "": return "";
				case "wait":
					// For example "wait 0.5" gives Round(30) = 30 frames, and zero or a negative
					// value gives none. The loop stops early once the game quits. It returns
					// before the extra frame at the end of Run, so "wait 0" advances nothing.
					for (int n = (int)Math.Round(float.Parse(rest, inv) * 60); n > 0 && !Quit; n--) Frame();
					return "";
				// "show" returns before the trailing frame, so looking at the screen never moves
				// the game on.
				case "show": Show(o); return o.ToString();
				case "click": Click(rest.Split(' ', 3)); break;
				case "type":
					string[] t = rest.Split(' ', 2);
					GameObject g = Find(t[0]);
					string text = t.Length > 1 ? t[1] : "";
					// Input and popup-list values are set inside Game, so exceptions from their
					// change handlers are logged rather than turned into an error line. A bare
					// UILabel is set directly, and an object with none of the three becomes an
					// error line.
					if (g.GetComponent<UIInput>() is UIInput input) Game(() => input.value = text);
					else if (g.GetComponent<UIPopupList>() is UIPopupList list) Game(() => list.value = text);
					else (g.GetComponent<UILabel>() ?? throw new Exception("nothing to type into on " + t[0])).text = text;
					break;
				// An unknown key name makes Enum.Parse throw, which is reported as an error line.
				case "key": EngineHost.PressKey(Enum.Parse<KeyCode>(rest)); break;
				case "drag":
					string[] d = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
					if (d.Length != 2) throw new Exception("usage: drag C,R C,R");
					// Both squares must hold an element. DragStart on the first and then DragOver
					// on the second play out a swipe from one to the other.
					Element from = At(d[0]).element ?? throw new Exception("no element at " + d[0]);
					Element to = At(d[1]).element ?? throw new Exception("no element at " + d[1]);
					Game(from.DragStart);
					Game(to.DragOver);
					break;
				case "tap":
					Square sq = At(rest);
					// If the square has a top obstacle, the tap releases it instead of the
					// element.
					if (sq.obstacleTop.obstacleType != ObstacleType.None) Game(sq.obstacleTop.Release);
					else Game((sq.element ?? throw new Exception("no element at " + rest)).Release);
					break;
				default: throw new Exception("unknown command " + w[0]);
				}
			}
			catch (Exception e) { return "error: " + e.Message + "\n"; }
			// Only commands that reach this point advance a frame. A failed command, reported as
			// "error: ...", leaves the game where it was.
			Frame();
			return o.ToString();
		}

		// Game code called by a command: an exception is logged and play goes on, as in Unity.
		static void Game(Action a)
		{
			// Only the first line of the stack trace goes into the log.
			try { a(); }
			catch (Exception e) { Debug.LogError(e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim()); }
		}

		/// <summary>
		/// Walks depth first, parent before children. An inactive object hides its whole subtree.
		/// </summary>
		static IEnumerable<GameObject> All(GameObject g)
		{
			if (!g.activeInHierarchy) yield break;
			yield return g;
			foreach (Transform t in g.transform)
				foreach (var k in All(t.gameObject)) yield return k;
		}

		/// <summary>
		/// Order follows EngineHost.Roots and then the depth-first walk. Find relies on this order.
		/// </summary>
		static IEnumerable<GameObject> Active() => EngineHost.Roots().SelectMany(All);

		/// <summary>
		/// If several active objects share a name, the first one in that order wins.
		/// </summary>
		static GameObject Find(string name) => Active().FirstOrDefault(g => g.name == name) ?? throw new Exception("no active object " + name);

		/// <summary>
		/// Parses "C,R" as a zero-based column and row, for example "3,0" is column 3 of the bottom
		/// row, and maps it to an index with Help.getXY.
		/// </summary>
		static Square At(string cr)
		{
			var lc = LevelController.main;
			string[] p = cr.Split(',');
			if (p.Length != 2 || !int.TryParse(p[0], out int c) || !int.TryParse(p[1], out int r)) throw new Exception("not a square: " + cr);
			// The board counts as on only while a level controller exists and its first square is
			// active. The same test is used by Show.
			if (lc == null || lc.squares.Count == 0 || !lc.squares[0].gameObject.activeInHierarchy || c < 0 || r < 0 || c >= LevelConfig.columns || r >= LevelConfig.rows)
				throw new Exception("no square " + cr);
			return lc.squares[Help.getXY(c, r)];
		}

		// A button: METHOD (public or not, declared here or in a base) on each component of the active object NAME.
		static void Click(string[] a)
		{
			// Splits into at most three parts, so ARG keeps any spaces it contains.
			if (a.Length < 2) throw new Exception("usage: click NAME METHOD [ARG]");
			GameObject g = Find(a[0]);
			// A disabled collider blocks the press. An object without a collider can always be
			// clicked.
			if (g.GetComponent<Collider>() is Collider col && !col.enabled) throw new Exception(a[0] + " can't be pressed now");
			string arg = a.Length > 2 ? a[2] : null;
			var calls = new List<Action>();
			foreach (var c in g.GetComponents<Component>())
			{
				MethodInfo m = null;
				// Walks from the component's own type up its base types and stops at the first
				// type that declares a method of that name which Fits. Within that type, the
				// overload with the most parameters is chosen.
				for (var t = c.GetType(); t != null && m == null; t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(x => x.Name == a[1] && !x.ContainsGenericParameters && Fits(x.GetParameters(), arg))
						.OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
				if (m == null) continue;
				var ps = m.GetParameters();
				// Only the first parameter takes ARG, converted with the invariant culture. For
				// example ARG "3" for an int parameter gives 3. Every other parameter gets its
				// default value.
				object[] args = ps.Select((p, i) => i == 0 && arg != null ? Convert.ChangeType(arg, p.ParameterType, inv) : p.DefaultValue).ToArray();
				// Calls are gathered first, so nothing runs unless at least one component has the
				// method. Every matching component is then called in component order.
				calls.Add(() => m.Invoke(c, args));
			}
			if (calls.Count == 0) throw new Exception("no method " + a[1] + " on " + a[0]);
			foreach (var call in calls)
				Game(() => { try { call(); } catch (TargetInvocationException e) { throw e.InnerException; } });
		}

		/// <summary>
		/// ARG can only be converted to one of these four types.
		/// </summary>
		static readonly Type[] argTypes = { typeof(string), typeof(int), typeof(float), typeof(bool) };

		/// <summary>
		/// With no ARG, every parameter must be optional. With ARG, the first parameter must be of
		/// a type in argTypes and the rest optional. For example M(int n, bool b = false) fits "5",
		/// while M() does not.
		/// </summary>
		static bool Fits(ParameterInfo[] ps, string arg) =>
			ps.Skip(arg == null ? 0 : 1).All(p => p.IsOptional) && (arg == null || ps.Length > 0 && argTypes.Contains(ps[0].ParameterType));

		// The screen as text: popups, labels, GUI labels and, while a level is on, the board (top row first).
		static void Show(TextWriter o)
		{
			// The active objects are gathered once, so popups, labels and map levels are all read
			// from the same snapshot.
			var active = Active().ToList();
			// With no popups open, TrimEnd turns the line into "popups:" with no trailing space.
			o.WriteLine(("popups: " + string.Join(", ", active.Where(g => g.GetComponent<PopUp>() != null).Select(g => g.name))).TrimEnd());
			foreach (var g in active)
				foreach (var l in g.GetComponents<UILabel>())
					if (!string.IsNullOrEmpty(l.text)) o.WriteLine("label " + g.name + ": " + l.text.Replace("\n", " "));
			foreach (var s in EngineHost.guiLabels) o.WriteLine("gui: " + s);
			foreach (var m in active.Select(g => g.GetComponent<MapLevel>()).Where(m => m != null))
				o.WriteLine("map " + m.name + ": " + (m.bc.enabled ? "open" : "locked") + ", stars " + (m.threeStar.activeInHierarchy ? 3 : m.twoStar.activeInHierarchy ? 2 : m.oneStar.activeInHierarchy ? 1 : 0));
			var lc = LevelController.main;
			if (lc == null || lc.squares.Count == 0 || !lc.squares[0].gameObject.activeInHierarchy) return;
			// Rows are printed from rows-1 down to 0, so the top of the board comes first.
			for (int r = LevelConfig.rows - 1; r >= 0; r--)
			{
				var toks = new List<string>();
				for (int c = 0; c < LevelConfig.columns; c++)
				{
					Square sq = lc.squares[Help.getXY(c, r)];
					// Each token is "X" for a closed square, "_" for an empty one, the element's
					// sprite name, or "-" when there is no element. A top obstacle is appended as
					// "+TYPE" and a down obstacle as "~TYPE".
					string tok = sq.squareType == SquareType.Close ? "X" : sq.squareType == SquareType.Empty ? "_" : sq.element != null ? sq.element.spr.spriteName : "-";
					if (sq.obstacleTop.obstacleType != ObstacleType.None) tok += "+" + sq.obstacleTop.obstacleType;
					if (sq.obstacleDown.obstacleType != ObstacleType.None) tok += "~" + sq.obstacleDown.obstacleType;
					toks.Add(tok);
				}
				o.WriteLine("row " + r + ": " + string.Join(" ", toks));
			}
		}
	}
}
