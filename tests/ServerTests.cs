using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using GameServer;
using UnityEngine;
using Xunit;

// The game against the server stand-in: sign-in, progress and gold, the event log, Facebook, reset, the level constructor.
public class ServerTests
{
	static readonly HttpClient http = new HttpClient();
	/// <summary>
	/// In this checkerboard of two colours, no three equal tokens touch in any row or column, so
	/// the board starts with no match.
	/// </summary>
	static readonly string[] filler = { "B P B P B", "P B P B P", "B P B P B", "P B P B P", "B P B P B" };
	// Three levels for the map, one sandbox level (chapter 1, level 1, "Level 16") for the constructor only.
	static readonly string levels = Play.Levels(Play.Level(1, filler), Play.Level(2, filler), Play.Level(3, filler),
		Play.Level(16, new[] { "# P B P B", "P B P B P", "B P B P B", "P B P B P", "B P B P R" }, sandbox: true));

	// The server stand-in with these levels and, given, a players file (players kept from before).
	static Server Serve(string players = null)
	{
		// The players file is written only when one is given. Otherwise the server gets null for
		// it.
		string d = Play.NewDir(), f = Path.Combine(d, "levels.json"), pf = players == null ? null : Path.Combine(d, "players.json");
		File.WriteAllText(f, levels);
		if (pf != null)
			File.WriteAllText(pf, players);
		return new Server(0, f, pf);
	}

	// A data folder whose device id is the one given.
	static string Phone(string deviceId)
	{
		string dir = Play.NewDir();
		File.WriteAllText(Path.Combine(dir, "deviceId"), deviceId);
		return dir;
	}

	static JsonNode Call(string url, params string[] form)
	{
		// The form lists key, value, key, value. With no pairs the call is a GET, otherwise a form
		// POST.
		HttpResponseMessage r = form.Length == 0 ? http.GetAsync(url).Result
			: http.PostAsync(url, new FormUrlEncodedContent(Enumerable.Range(0, form.Length / 2).Select(i => new KeyValuePair<string, string>(form[2 * i], form[2 * i + 1])))).Result;
		return JsonNode.Parse(r.Content.ReadAsStringAsync().Result);
	}

	static string SignIn(Server s, string device) => (string)Call(s.Url + "/api/players/authDevice", "deviceId", device, "deviceTypeId", "1")["id"];
	static JsonNode Player(Server s, string token) => Call(s.Url + "/api/players/playerInfo?access_token=" + token)["player"];
	static void Give(Server s, string token, int gold) =>
		Call(s.Url + "/api/players/syncEventLog?access_token=" + token, "eventLog", "[{\"type\":4,\"props\":{\"amount\":" + gold + "}}]");

	static GameObject Obj(string name) => Play.Obj(name);
	static int MapLevels() => MapLevelsController.main.mapLevels.Count;

	[Fact]
	public void StartSignsInAndTakesProgressGoldAndLevelsFromServer()
	{
		Server s = Serve("[{\"deviceId\":\"phone-1\",\"moneyHard\":500,\"levelPoints\":[700,150]}]");
		try
		{
			string dir = Phone("phone-1");
			Play p = new Play(0, null, s.Url, dataDir: dir);
			p.Do("wait 0.5");
			Assert.Equal(500, GlobalConfig.gold);
			Assert.Equal(700, PlayerPrefs.GetInt("Level_0"));
			Assert.Equal(150, PlayerPrefs.GetInt("Level_1"));
			p.Do("click PreLoader StartLoadData", "wait 0.5");
			Assert.Equal("500", p.Label("Gold"));
			// The server's list holds four levels, but only three are written here, so the sandbox
			// level stays out of the map.
			Assert.Equal(3, JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "levelsInfo.dat"))).AsArray().Count);
			// The default star scores are 100/200/300, so 700 points give 3 stars, 150 give 1 and
			// the level with no points gives 0.
			Assert.Equal(new[] { "map MapLevel1: open, stars 3", "map MapLevel2: open, stars 1", "map MapLevel3: open, stars 0" },
				p.Show().Split('\n').Where(l => l.StartsWith("map ")));

			// The next start signs in, then its player info request fails: the start goes on with what the phone holds.
			p = new Play(0, null, s.Url, dataDir: dir);
			s.Stop();
			// Standard error is captured and restored in finally, so a failing Do does not leave
			// later tests writing to the capture.
			TextWriter log = Console.Error;
			StringWriter err = new StringWriter();
			Console.SetError(err);
			try { p.Do("wait 0.5"); }
			finally { Console.SetError(log); }
			Assert.DoesNotContain("Exception", err.ToString());
			Assert.Equal(500, GlobalConfig.gold);
		}
		finally { s.Stop(); }
	}

	[Fact]
	public void GoldChangesReachServerAndKeptEventsAreSentLater()
	{
		Server s = Serve();
		try
		{
			// First session without the server: the bought booster's gold event is kept in eventsData.dat.
			Play p = Play.Map(levels);
			PlayerPrefs.SetInt("Level_10", 1);
			PlayerPrefs.SetInt("Tutorial_1", 1);
			p.Do("click MapLevel1 Click", "wait 1", "click PreBooster1 OnClick", "wait 0.5", "click BoosterShop Buy", "wait 0.5");
			// The 120 starting gold minus the booster's 30.
			Assert.Equal(90, GlobalConfig.gold);
			Assert.Contains("-30", File.ReadAllText(Path.Combine(p.dir, "eventsData.dat")));

			// Next session with the server: the kept event is sent once.
			p = new Play(0, null, s.Url, dataDir: p.dir);
			p.Do("wait 0.5", "click PreLoader StartLoadData", "wait 0.5");
			string token = GlobalConfig.tokenInfo.id;
			// 90 shows the kept -30 event arrived exactly once; a second send would leave 60.
			Assert.Equal(90, (int)Player(s, token)["moneyHard"]);
			Assert.Equal("90", p.Label("Gold"));

			// A purchase answers with the server's gold (1000 were added there meanwhile).
			Give(s, SignIn(s, File.ReadAllText(Path.Combine(p.dir, "deviceId")).Trim()), 1000);
			p.Do("click MapLevel1 Click", "wait 1", "click PreBooster2 OnClick", "wait 0.5", "click BoosterShop Buy", "wait 0.5");
			// 90 + 1000 added on the server - 45 for the second booster = 1045. The game takes
			// this figure from the server's answer.
			Assert.Equal(1045, (int)Player(s, token)["moneyHard"]);
			Assert.Equal(1045, GlobalConfig.gold);

			// An unknown token: the game signs in again and the event still arrives.
			GlobalConfig.tokenInfo.id = "garbage";
			p.Do("click PreBooster3 OnClick", "wait 0.5", "click BoosterShop Buy", "wait 0.5");
			// 1045 - 60 for the third booster = 985, on the same player as before the new sign-in.
			Assert.Equal(985, (int)Player(s, token)["moneyHard"]);
			Assert.Equal(985, GlobalConfig.gold);
			Assert.NotEqual("garbage", GlobalConfig.tokenInfo.id);
		}
		finally { s.Stop(); }
	}

	// Without GAME_SERVER_URL the game is offline: a booster for gold shows ConnectionLost and spends nothing.
	[Fact]
	public void OfflineNothingIsSoldForGold()
	{
		// A null server, unlike the Offline address, means no server is configured at all.
		Play p = Play.Map(levels, null);
		PlayerPrefs.SetInt("Level_10", 1);
		PlayerPrefs.SetInt("Tutorial_1", 1);
		p.Do("click MapLevel1 Click", "wait 1", "click PreBooster1 OnClick", "wait 1.5");
		Assert.Equal(new[] { "ConnectionLost" }, p.Popups());
		Assert.Equal(120, GlobalConfig.gold);
		Assert.Equal(0, GlobalConfig.booster(5));
	}

	[Fact]
	public void FacebookLoginSendsProfileAndTakesServerProgress()
	{
		Server s = Serve("[{\"facebookId\":\"" + Facebook.Unity.FB.testUserId + "\",\"moneyHard\":500,\"levelPoints\":[3000,1500]}]");
		try
		{
			Play p = new Play(0, null, s.Url);
			p.Do("wait 0.5");
			string token = GlobalConfig.tokenInfo.id;
			Assert.Equal(120, GlobalConfig.gold);
			// A local value the server does not hold. It must survive the refused connect and be
			// replaced (by 0) once the real login takes the server's progress.
			PlayerPrefs.SetInt("Level_4", 777);

			// A connect that the server refuses (a token it doesn't know) changes nothing on the phone.
			PreLoader preLoader = Obj("PreLoader").GetComponent<PreLoader>();
			preLoader.tokenInfo.id = "garbage";
			p.Do("click PreLoader FBLogin", "wait 0.5");
			Assert.Equal(777, PlayerPrefs.GetInt("Level_4"));
			Assert.Equal(120, GlobalConfig.gold);
			preLoader.tokenInfo.id = token;

			p.Do("click PreLoader FBLogin", "wait 0.5");
			JsonNode player = Player(s, token);
			Assert.Equal("Test", (string)player["firstname"]);
			Assert.Equal("Player", (string)player["lastname"]);
			Assert.Equal("tester@example.com", (string)player["email"]);
			// The server holds points only for levels 0 and 1, so level 4 drops from 777 to 0.
			Assert.Equal(new[] { 3000, 1500, 0 }, new[] { 0, 1, 4 }.Select(i => PlayerPrefs.GetInt("Level_" + i)));
			Assert.Equal(500, GlobalConfig.gold);
			Assert.Equal(3, MapLevels());

			// The login is kept: the next start goes past the pre-loader by itself.
			new Play(0, null, s.Url, dataDir: p.dir).Do("wait 0.5");
			Assert.Equal(3, MapLevels());
			Assert.Contains(EngineHost.Roots(), g => g.name == "Main");
		}
		finally { s.Stop(); }
	}

	[Fact]
	public void ReserDataResetsLocalAndServerDataAndQuits()
	{
		Server s = Serve("[{\"deviceId\":\"phone-2\",\"moneyHard\":500,\"levelPoints\":[3000]}]");
		try
		{
			Play p = new Play(0, null, s.Url, dataDir: Phone("phone-2"));
			p.Do("wait 0.5", "click PreLoader StartLoadData", "wait 0.5");
			string token = GlobalConfig.tokenInfo.id;
			Assert.Equal((500, 3000), (GlobalConfig.gold, PlayerPrefs.GetInt("Level_0")));
			p.Do("click Main ReserData");
			Assert.True(p.host.Quit);
			Assert.False(PlayerPrefs.HasKey("Level_0"));
			JsonNode player = Player(s, token);
			// After the reset the server is back to the 120 starting gold.
			Assert.Equal(120, (int)player["moneyHard"]);
			Assert.Empty(player["levelPoints"].AsArray());
		}
		finally { s.Stop(); }
	}

	[Fact]
	public void ConstructorLoadsEditsSavesAndPlaysLevels()
	{
		Server s = Serve();
		try
		{
			Play p = new Play(3, null, s.Url);
			p.Do("wait 0.2", "type Chapter 1", "type LevelNumber 1");
			var list = Obj("LoadSelection").GetComponent<UIPopupList>();
			// Both are level 1 of chapter 1: "Level 16" maps to (16 - 1) % 15 + 1 = 1.
			Assert.Equal(new[] { "Level 1", "Level 16" }, list.items);

			// Selecting a level lays its grid.
			p.Do("type LoadSelection Level 16", "wait 0.2");
			Assert.Equal("id : 16", p.Label("LevelId"));
			// The grid's first line is the top row, row 4, so its first token "#" is column 0, row
			// 4. Its last line is row 0, ending in R at column 4.
			Assert.Equal(SquareType.Close, Obj("element_0_4").GetComponent<LevelConstructorSquare>().squareType);
			Assert.Equal(ElementColor.Red, Obj("element_4_0").GetComponent<LevelConstructorElement>().elementColor);
			Assert.Null(Obj("element_5_0"));

			// Size, paint, colours, stars, moves, a task.
			p.Do("type Columns 6",
				"click Palette_Red_None Clicked", "click element_1_1 Changer",
				"click Palette_Blue_Package Clicked", "click element_0_0 Changer",
				"click Palette_Jelly Clicked", "click element_2_2 Changer",
				"click Palette_Chocolate Clicked", "click element_4_1 Changer",
				"click Palette_Square_Close Clicked", "click element_3_3 Changer",
				"type EnableColors 5", "click LevelConstructor ChangeEnableColors",
				"type OneStar 500", "type TwoStars 1000", "type ThreeStars 1500", "type Moves 25",
				"type Task1_Rule Color", "type Task1_Kind Red", "type Task1_Count 30");
			Assert.NotNull(Obj("element_5_4"));

			// The loaded level's name is taken; a new name is stored.
			p.Do("click LevelConstructor SaveAsNew", "wait 0.2");
			// "Level 16" is still in the name field from loading, and that name exists.
			Assert.Equal("Level name is already exist", p.Label("ErrorText"));
			p.Do("click ErrorPopUp PressBtn1", "type LevelName My level", "click LevelConstructor SaveAsNew", "wait 0.2");
			JsonArray all = Call(s.Url + "/api/GameLevels/listSandbox").AsArray();
			// The four served levels plus the new one.
			Assert.Equal(5, all.Count);
			JsonNode saved = all.First(l => (string)l["name"] == "My level");
			JsonNode d = saved["data"];
			Assert.Equal("1 1 6 5 7 25 500 1000 1500", string.Join(" ", new[] { saved["chapter"], saved["level"], d["columns"], d["rows"], d["enableColors"], d["turns"], d["oneStarScore"], d["twoStarsScore"], d["threeStarsScore"] }.Select(n => (int)n)));
			Assert.Equal("2 2 30", string.Join(" ", new[] { "winRule", "elementColor", "count" }.Select(k => (int)d["tasks"][0][k])));
			// Squares are listed row by row from row 0, 6 to a row, so index = row * 6 + column:
			// element_1_1 is 7, element_4_1 is 10, element_2_2 is 14 and element_3_3 is 21.
			Assert.Equal("Red Blue Package Jelly Chocolate Close", string.Join(" ", (string)d["elementColors"][7], (string)d["elementColors"][0],
				(string)d["matchShapes"][0], (string)d["obstacleTypesDown"][14], (string)d["obstacleTypesTop"][10], (string)d["squareTypes"][21]));
			Assert.Contains("My level", list.items);

			// SaveAsOld updates the same level.
			p.Do("type Moves 30", "click LevelConstructor SaveAsOld", "wait 0.2");
			all = Call(s.Url + "/api/GameLevels/listSandbox").AsArray();
			// Still 5: SaveAsOld changed the stored level rather than adding one.
			Assert.Equal(5, all.Count);
			Assert.Equal(30, (int)all.First(l => (string)l["name"] == "My level")["data"]["turns"]);

			// Play on the constructor's board, then back.
			p.Do("key Space", "wait 1.5");
			string show = p.Show();
			Assert.Contains("row 4: ", show);
			Assert.DoesNotContain("row 5: ", show);
			// 7 is the length of "row 4: ". Six tokens show the added column reached the board.
			Assert.Equal(6, show.Split('\n').First(l => l.StartsWith("row 4: ")).Substring(7).Trim().Split(' ').Length);
			// The square painted Close shows as X on the board.
			Assert.Equal("X", p.Cell(3, 3));
			Assert.EndsWith("~Jelly", p.Cell(2, 2));
			Assert.Contains("+Chocolate", p.Cell(4, 1));
			Assert.Equal(30, p.Int("Moves"));
			p.Do("key Space", "wait 0.2");
			Assert.DoesNotContain("row ", p.Show());
			// Leaving play keeps the constructor's edits.
			Assert.Equal(SquareType.Close, Obj("element_3_3").GetComponent<LevelConstructorSquare>().squareType);
		}
		finally { s.Stop(); }
	}

	[Theory]
	[InlineData("type Columns 4", "key Space", "Columns can't be lower than 5")]
	[InlineData("type Rows 3", "key Space", "Rows can't be lower than 5")]
	[InlineData("type OneStar 0", "key Space", "One star score can't be 0 or lower than two stars")]
	[InlineData("type ThreeStars 150", "key Space", "Two stars score can't be 0 or lower than three stars")]
	[InlineData("type Moves 0", "key Space", "Moves can't be 0")]
	[InlineData("type LevelNumber 0", "click LevelConstructor SaveAsNew", "Level can't be 0")]
	[InlineData("type LevelName", "click LevelConstructor SaveAsOld", "Write level Name")]
	public void ConstructorRefusesBadEntries(string bad, string action, string message)
	{
		Server s = Serve();
		try
		{
			Play p = new Play(3, null, s.Url);
			// A full valid entry first. The bad entry then overwrites one field: ThreeStars 150
			// falls below TwoStars 200, and OneStar 0 is refused outright.
			p.Do("wait 0.2", "type Chapter 1", "type LevelNumber 1", "type LevelName New", "type Columns 6", "type Rows 6",
				"type OneStar 100", "type TwoStars 200", "type ThreeStars 300", "type Moves 20", bad, action, "wait 0.2");
			Assert.Equal(message, p.Label("ErrorText"));
			Assert.DoesNotContain("row ", p.Show());
			// Still only the four served levels, so nothing was stored.
			Assert.Equal(4, Call(s.Url + "/api/GameLevels/listSandbox").AsArray().Count);
		}
		finally { s.Stop(); }
	}
}
