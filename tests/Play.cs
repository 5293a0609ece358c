using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A player at the host: a fresh data folder, the host's commands, and what `show` prints.
public sealed class Play
{
	/// <summary>
	/// The default server for a player: a loopback address, so no request from the game leaves the
	/// machine.
	/// </summary>
	public const string Offline = "http://127.0.0.1:9";
	/// <summary>
	/// Every data folder of a run lives under this one root, so the static constructor can clear
	/// them all at once.
	/// </summary>
	static readonly string root = Path.Combine(Path.GetTempPath(), "bakery-tests");
	public readonly string dir;
	public readonly GameHost host;

	public Play(int scene = 0, string levels = null, string server = Offline, int seed = 7, string dataDir = null)
	{
		// Passing an earlier folder starts the game again on the same phone data, so kept files
		// carry over.
		dir = dataDir ?? NewDir();
		// Written before the host is built, so the host finds the levels file when it starts.
		if (levels != null)
			File.WriteAllText(Path.Combine(dir, "levelsInfo.dat"), levels);
		// A static flag that a Facebook test can leave set; it is cleared so each player starts
		// logged out.
		Facebook.Unity.FB.IsLoggedIn = false;
		host = new GameHost(dir, server, seed, scene);
	}

	/// <summary>
	/// Runs once, before the first Play or NewDir, and removes folders left by earlier runs.
	/// </summary>
	static Play()
	{
		if (Directory.Exists(root))
			Directory.Delete(root, true);
	}

	// A fresh folder under this run's temporary root.
	public static string NewDir()
	{
		string d = Path.Combine(root, Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(d);
		return d;
	}

	// Starts the game, loads the levels and opens the map.
	public static Play Map(string levels = null, string server = Offline, int seed = 7)
	{
		Play p = new Play(0, levels, server, seed);
		p.Do("wait 0.5", "click PreLoader StartLoadData", "wait 0.5");
		return p;
	}

	// From the map: level k's popup, then Play; the board is laid and still.
	public Play Level(int k)
	{
		Do("click MapLevel" + k + " Click", "wait 1", "click PlayLevel Play", "wait 1.5");
		return this;
	}

	// The object NAME in the scene, active or not (null when there is none).
	public static GameObject Obj(string name)
	{
		// Only the first object with that name is returned, so a duplicate name later in the scene
		// is never reached.
		return EngineHost.Roots().SelectMany(g => g.GetComponentsInChildren<Transform>()).Select(t => t.gameObject).FirstOrDefault(g => g.name == name);
	}

	/// <summary>
	/// Runs the commands in order and fails the test at the first output holding "error:". The
	/// outputs of the commands that ran are joined and returned.
	/// </summary>
	public string Do(params string[] commands)
	{
		StringBuilder sb = new StringBuilder();
		foreach (string c in commands)
		{
			string o = host.Run(c);
			Assert.DoesNotContain("error:", o);
			sb.Append(o);
		}
		return sb.ToString();
	}

	public string Show()
	{
		return host.Run("show");
	}

	public string Label(string name)
	{
		// The prefix ends in ": ", so asking for "Gold" does not match a label like "GoldX".
		string line = Show().Split('\n').FirstOrDefault(l => l.StartsWith("label " + name + ": "));
		return line == null ? null : line.Substring(("label " + name + ": ").Length).Trim();
	}

	public string[] Popups()
	{
		// 7 is the length of "popups:". An empty list gives an empty array, but a `show` without
		// that line throws.
		return Show().Split('\n').First(l => l.StartsWith("popups:")).Substring(7).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
	}

	// The board's token at column c, row r (as `show` prints it).
	public string Cell(int c, int r)
	{
		string line = Show().Split('\n').First(l => l.StartsWith("row " + r + ": "));
		// c counts from 0 among the space-separated tokens. A missing row makes First throw.
		return line.Substring(line.IndexOf(": ") + 2).Trim().Split(' ')[c];
	}

	public int Int(string label)
	{
		// An absent label gives null, and int.Parse then throws.
		return int.Parse(Label(label));
	}

	// Level data as the server and levelsInfo.dat hold it. A grid is given top row first, one token a square:
	// a colour letter R O Y G B P, * random, K grille, D no colour (bombs), . none; then a shape letter
	// h v p t b T (HorizontalStripped, VerticalStripped, Package, LittleT, Bomb, BigT); # Close, _ Empty;
	// +Obstacle on top, ~Obstacle under. Tasks are (winRule, elementColor, matchShape, count).
	public static string Level(int n, string[] grid, int turns = 20, int[][] tasks = null, int chapter = 1, int colors = 8, int[] stars = null, bool sandbox = false)
	{
		string[] colorNames = { "R:Red", "O:Orange", "Y:Yellow", "G:Green", "B:Blue", "P:Purple", "*:Random", "K:BlackGrille", "D:DontMatch", ".:None" };
		string[] shapeNames = { "h:HorizontalStripped", "v:VerticalStripped", "p:Package", "t:LittleT", "b:Bomb", "T:BigT" };
		int rows = grid.Length;
		// The column count is taken from the first grid line only.
		int cols = grid[0].Split(' ', StringSplitOptions.RemoveEmptyEntries).Length;
		List<string>[] lists = { new List<string>(), new List<string>(), new List<string>(), new List<string>(), new List<string>() };
		for (int r = 0; r < rows; r++)
		{
			// Squares are stored bottom row first: with 5 rows, r = 0 reads grid[4], the last line
			// given.
			foreach (string cell in grid[rows - 1 - r].Split(' ', StringSplitOptions.RemoveEmptyEntries))
			{
				string t = cell, top = "None", down = "None", square = "None", color = "None", shape = "None";
				// The '~' part is cut off before the '+' part, so a token must be written colour,
				// shape, +top, ~under, as in "R+Chocolate~Jelly". In the other order, "+…" would
				// stay inside the under value.
				if (t.Contains('~')) { down = t.Substring(t.IndexOf('~') + 1); t = t.Substring(0, t.IndexOf('~')); }
				if (t.Contains('+')) { top = t.Substring(t.IndexOf('+') + 1); t = t.Substring(0, t.IndexOf('+')); }
				if (t == "#") square = "Close";
				else if (t == "_") square = "Empty";
				else
				{
					// Only the first two characters count: colour, then an optional shape. An
					// unknown letter makes First throw.
					color = colorNames.First(x => x[0] == t[0]).Substring(2);
					if (t.Length > 1)
						shape = shapeNames.First(x => x[0] == t[1]).Substring(2);
				}
				lists[0].Add(color);
				lists[1].Add(shape);
				lists[2].Add(square);
				lists[3].Add(down);
				lists[4].Add(top);
			}
		}
		// With no tasks given, a single task with rule 1 is used.
		tasks = tasks ?? new[] { new[] { 1, 0, 0, 1000000 } };
		stars = stars ?? new[] { 100, 200, 300 };
		Func<List<string>, string> arr = l => "[" + string.Join(",", l.Select(x => "\"" + x + "\"")) + "]";
		// The level number within its chapter runs 1 to 15: n = 16 gives (15 % 15) + 1 = 1, and n
		// = 15 gives 15.
		return "{\"name\":\"Level " + n + "\",\"level\":" + ((n - 1) % 15 + 1) + ",\"chapter\":" + chapter + ",\"id\":" + n
			+ ",\"isSandbox\":" + (sandbox ? "true" : "false") + ",\"isRemoved\":false,\"data\":{\"turns\":" + turns
			+ ",\"rows\":" + rows + ",\"columns\":" + cols + ",\"enableColors\":" + colors + ",\"squareSize\":{\"x\":100,\"y\":100}"
			+ ",\"elementColors\":" + arr(lists[0]) + ",\"matchShapes\":" + arr(lists[1]) + ",\"squareTypes\":" + arr(lists[2])
			+ ",\"obstacleTypesDown\":" + arr(lists[3]) + ",\"obstacleTypesTop\":" + arr(lists[4])
			+ ",\"tasks\":[" + string.Join(",", tasks.Select(t => "{\"winRule\":" + t[0] + ",\"elementColor\":" + t[1] + ",\"matchShape\":" + t[2] + ",\"count\":" + t[3] + "}"))
			+ "],\"oneStarScore\":" + stars[0] + ",\"twoStarsScore\":" + stars[1] + ",\"threeStarsScore\":" + stars[2] + "}}";
	}

	public static string Levels(params string[] levels)
	{
		return "[" + string.Join(",", levels) + "]";
	}
}
