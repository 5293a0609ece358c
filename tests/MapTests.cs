/*
 * Runs the map side of the game through the Play host. It checks GlobalConfig's rules for lives,
 * gold and boosters and the magic wheel's choice of gift. It also runs the scripted jobs:
 * start-up, the map, the level preview, lives and gold labels, the daily wheel, settings,
 * messages, shop and bakery, debug actions and the level constructor. Start gives each run a new
 * folder, points Application.persistentDataPath at it, writes the wanted PlayerPrefs, builds the
 * Play and clicks through the preloader with Open. Restarts reopen a Play's own folder, so what
 * persists is read back from there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.SimpleAndroidNotifications;
using UnityEngine;
using Xunit;

// The map and its popups, and the rules they stand on: lives, gold, boosters, the magic wheel.
public class MapTests
{
	static readonly string[] Grid = { "* * * * *", "* * * * *", "* * * * *", "* * * * *", "* * * * *" };

	// n levels of chapter 1, each with one goal: 7 Yellow, stars at 100/200/300.
	static string Lv(int n) => Play.Levels(Enumerable.Range(1, n).Select(i => Play.Level(i, Grid, tasks: new[] { new[] { 2, 2, 0, 7 } })).ToArray());

	static GameObject Obj(string name) => Play.Obj(name);
	/// <summary>
	/// Finds the first T under any root object; First throws when there is none.
	/// </summary>
	static T Comp<T>() => EngineHost.Roots().SelectMany(g => g.GetComponentsInChildren<T>()).First();
	static List<MapLevel> Map() => MapLevelsController.main.mapLevels;
	/// <summary>
	/// Life notifications are told apart from the daily-bonus one by their message text.
	/// </summary>
	static IEnumerable<NotificationParams> LifeNotes() => NotificationManager.scheduled.Where(n => n.Message.StartsWith("Your lives"));

	// Starts the game on a new data folder with these PlayerPrefs set beforehand, and opens the map.
	static Play Start(string levels = null, params (string key, int value)[] prefs)
	{
		string dir = Play.NewDir();
		Application.persistentDataPath = dir;
		foreach (var (k, v) in prefs) PlayerPrefs.SetInt(k, v);
		return Open(new Play(0, levels, dataDir: dir));
	}

	static Play Open(Play p)
	{
		p.Do("wait 0.5", "click PreLoader StartLoadData", "wait 0.5");
		return p;
	}

	// ---- Rules: lives, gold and boosters, the magic wheel ----

	[Fact]
	public void Lives_TakenAndGiven_CountTimerAndNotification()
	{
		new Play();
		NotificationManager.scheduled.Clear();
		// Returns the one life notification whose Id matches the value stored under
		// LifeNotification; that pref reads -1 when none is scheduled.
		NotificationParams Note() => Assert.Single(LifeNotes(), n => n.Id == PlayerPrefs.GetInt("LifeNotification", -1));
		Assert.Equal(5, GlobalConfig.lifecount);
		Assert.Empty(LifeNotes());

		GlobalConfig.MinusLife();
		Assert.Equal(4, GlobalConfig.lifecount);
		// With one life lost, its timer starts just under 1800 s and the notification is due when
		// it refills, about 1800 s on.
		Assert.InRange(GlobalConfig.lifetimer, 1790, 1799);
		Assert.InRange(Note().Delay.TotalSeconds, 1790, 1800);
		for (int i = 0; i < 4; i++) GlobalConfig.MinusLife();
		Assert.Equal(0, GlobalConfig.lifecount);
		Assert.InRange(GlobalConfig.lifetimer, 1790, 1799);
		// At 0 lives the timer still counts the next single life, but the one notification waits
		// for all five: about 5 * 1800 = 9000 s.
		Assert.InRange(Note().Delay.TotalSeconds, 5 * 1800 - 10, 5 * 1800);
		Assert.Single(LifeNotes());

		GlobalConfig.PlusLife();
		Assert.Equal(1, GlobalConfig.lifecount);
		// Getting a life back reschedules the single notification for the four still missing,
		// about 7200 s.
		Assert.InRange(Note().Delay.TotalSeconds, 4 * 1800 - 10, 4 * 1800);
		Assert.Single(LifeNotes());
		for (int i = 0; i < 4; i++) GlobalConfig.PlusLife();
		Assert.Equal(5, GlobalConfig.lifecount);
		// With full lives the pref goes back to -1 and no life notification is left.
		Assert.Equal(-1, PlayerPrefs.GetInt("LifeNotification"));
		Assert.Empty(LifeNotes());

		// Notifications off: a life taken schedules none.
		GlobalConfig.notifications = false;
		GlobalConfig.MinusLife();
		Assert.Equal(4, GlobalConfig.lifecount);
		Assert.Equal(-1, PlayerPrefs.GetInt("LifeNotification"));
		Assert.Empty(NotificationManager.scheduled);
	}

	[Fact]
	public void GoldAndBoosters_KeptInPlayerPrefs_AcrossRestart()
	{
		Play p = new Play();
		Assert.Equal(120, GlobalConfig.gold);
		// Gold starts at 120; spending 20 leaves the 100 that is read back after the restart.
		GlobalConfig.GoldMinus(20, "test");
		for (int n = 0; n < 8; n++)
		{
			Assert.Equal(0, GlobalConfig.booster(n));
			// booster(n, k) adds k and returns the new count: 0 + (n + 2), then - 1 gives n + 1,
			// which is why the restart expects 1 to 8.
			Assert.Equal(n + 2, GlobalConfig.booster(n, n + 2));
			Assert.Equal(n + 1, GlobalConfig.booster(n, -1));
		}
		// Index 8 is past the eight boosters, and adding 5 there still returns 0.
		Assert.Equal(0, GlobalConfig.booster(8, 5));

		new Play(); // another player's folder in between
		Assert.Equal(120, GlobalConfig.gold);
		// A new folder starts again at 120 gold and no boosters; nothing carries over from p's
		// folder.
		Assert.Equal(0, GlobalConfig.booster(3));

		// Reopening p's folder brings back its 100 gold and boosters 1 to 8.
		Play q = Open(new Play(dataDir: p.dir));
		Assert.Equal("100", q.Label("Gold"));
		Assert.Equal(Enumerable.Range(1, 8), Enumerable.Range(0, 8).Select(n => GlobalConfig.booster(n)));
	}

	// giftProbability made so that the first slot it can choose is `first`; slot 5 is never given.
	[Theory]
	[InlineData(0, 0, 0, 0)]
	[InlineData(1, 1, 4, 0)]
	[InlineData(2, 2, -1, 625)]
	[InlineData(3, 3, 3, 0)]
	[InlineData(4, 4, 2, 0)]
	[InlineData(5, 6, -1, 10)]
	[InlineData(7, 7, 1, 0)]
	public void MagicWheel_GiftChoiceAndPrize(int first, int giftId, int booster, int gold)
	{
		// Bonus_day is set to a day that never equals today's: days 1 to 27 give the next day, and
		// 28 to 31 give 1 to 4. As a result, the daily wheel is offered.
		Play p = Start(Lv(1), ("Bonus_day", DateTime.Now.Day % 28 + 1));
		var rot = Comp<MagicWheelRotate>();
		// Slots below first get -1 and the rest 100; for example, first 2 gives -1, -1, 100, 100
		// and so on.
		rot.giftProbability = Enumerable.Range(0, 8).Select(i => i < first ? -1f : 100f).ToList();
		p.Do("click MagicWheelBtn OnClick", "wait 2.5");
		// The chosen slot is first itself, except that first 5 gives slot 6.
		Assert.Equal(giftId, rot.giftId);
		p.Do("click StopBtn OnClick", "wait 4", "click CollectBtn OnClick");
		// A prize is either one of a booster (its index) or, with -1, gold: 625 for slot 2 and 10
		// for slot 6.
		Assert.Equal(Enumerable.Range(0, 8).Select(n => n == booster ? 1 : 0), Enumerable.Range(0, 8).Select(n => GlobalConfig.booster(n)));
		Assert.Equal(120 + gold, GlobalConfig.gold);
		// Only a gold prize sends an event, and it carries the amount; a booster prize leaves the
		// event text empty.
		if (gold > 0) Assert.Contains("\"amount\": " + gold + ",", EventSender.main.events);
		else Assert.Equal("", EventSender.main.events);
	}

	// ---- The host jobs ----

	[Fact]
	public void Job1_Start_PreLoaderSignsInQuietlyOffline()
	{
		// Reset so the test sees the preloader initialise the SDK itself.
		Facebook.Unity.FB.IsInitialized = false;
		NotificationManager.scheduled.Clear();
		Play p = new Play();
		p.Do("wait 0.5");
		// After half a second only the PreLoader is loaded, with no popup and no loading label.
		Assert.Equal(new[] { "PreLoader" }, EngineHost.Roots().Select(g => g.name));
		Assert.True(Facebook.Unity.FB.IsInitialized);
		Assert.Empty(p.Popups());
		Assert.Equal("Play", p.Label("PlayBtn"));
		Assert.Null(p.Label("LoadingLbl"));
		Assert.Null(GlobalConfig.tokenInfo.id);
		// Start-up schedules exactly one notification, the daily bonus, and records today as
		// Bonus_day.
		var bonus = Assert.Single(NotificationManager.scheduled);
		Assert.Equal(PlayerPrefs.GetInt("Bonus_day_Notification"), bonus.Id);
		Assert.StartsWith("Daily bonus", bonus.Message);
		Assert.Equal(DateTime.Now.Day, PlayerPrefs.GetInt("Bonus_day"));
	}

	[Fact]
	public void Job2_Play_LoadsLevelsAndOpensMap()
	{
		// A Level_0 score of 250 lies between the 200 and 300 star marks, so level 1 shows two
		// stars; level 2 opens and level 3 stays locked.
		Play p = Start(Lv(3), ("Level_0", 250));
		Assert.Empty(p.Popups());
		var ml = Map();
		Assert.Equal(new[] { "map MapLevel1: open, stars 2", "map MapLevel2: open, stars 0", "map MapLevel3: locked, stars 0" },
			p.Show().Split('\n').Where(l => l.StartsWith("map ")));
		// An open level's sprite is full red, while a locked one has a red value under 0.5.
		Assert.Equal(1f, ml[1].spr.color.r);
		Assert.True(ml[2].spr.color.r < 0.5f);
		// The player icon stands on level 2, the next one to play.
		Assert.Equal(ml[1].transform.localPosition, MapLevelsController.main.iconMovement.transform.localPosition);

		Start(); // no levelsInfo.dat: the shipped levels
		// The five shipped levels appear both on the map and in PreLoader.levels.
		Assert.Equal(5, Map().Count);
		Assert.Equal(5, PreLoader.levels.Count);
	}

	[Fact]
	public void Job3_LevelPreview_AndNoLifeLeft()
	{
		Play p = Start(Lv(2), ("Level_0", 150));
		p.Do("click MapLevel1 Click", "wait 1");
		Assert.Equal(new[] { "PlayLevel" }, p.Popups());
		Assert.Equal("LEVEL 1", p.Label("LevelLbl"));
		Assert.Equal("7", p.Label("Goal1Lbl"));
		Assert.Equal(new[] { "star_full_1", "star_empty_2", "star_empty_3" }, new[] { "Star1", "Star2", "Star3" }.Select(n => Obj(n).GetComponent<UISprite>().spriteName));
		Assert.Equal(new[] { "Oliver", "Pete", "Me", "Nicholas" }, Enumerable.Range(0, 4).Select(i => p.Label("Slot" + i + "Name")));
		// Slot2 is the player's row, showing level 1's stored 150.
		Assert.Equal("150", p.Label("Slot2Score"));

		// On the map Space takes a life, so five presses leave none, and Play opens GetLives
		// instead of the level.
		for (int i = 0; i < 5; i++) p.Do("key Space");
		Assert.Equal(0, GlobalConfig.lifecount);
		p.Do("click PlayLevel Play", "wait 1.5");
		Assert.Equal(new[] { "GetLives" }, p.Popups());
		Assert.Null(p.Label("Moves"));
	}

	[Fact]
	public void Job4_LivesAndGoldLabels()
	{
		Play p = Play.Map(Lv(1));
		Assert.Equal(new[] { "5", "FULL", "120" }, new[] { "LiveCount", "LiveTimer", "Gold" }.Select(p.Label));
		// Space takes a life, leaving 4, and the timer shows just under 30:00.
		p.Do("key Space", "wait 0.1");
		Assert.Equal("4", p.Label("LiveCount"));
		Assert.Matches("^29:5[0-9]$", p.Label("LiveTimer"));
		p.Do("click LivesAddBtn OnClick", "wait 1");
		Assert.Matches("^Recharge in: 29:5[0-9]$", p.Label("RechargeLbl"));
		// W gives the lives back up to 5, and the timer reads FULL.
		p.Do("key W", "wait 1");
		Assert.Equal(new[] { "5", "FULL" }, new[] { "LiveCount", "LiveTimer" }.Select(p.Label));
		Assert.Empty(p.Popups()); // GetLives closes itself when the lives are full
	}

	[Fact]
	public void Job5_DailyWheel_SpinsStopsAndGivesPrizeOnceADay()
	{
		Play p = Start(Lv(1), ("Bonus_day", DateTime.Now.Day % 28 + 1));
		Assert.True(Obj("MagicWheelBtn").activeSelf);
		var rot = Comp<MagicWheelRotate>();
		// The spin is read as the z Euler angle, which the Quaternion stub keeps in [0, 360).
		Func<float> z = () => rot.transform.rotation.eulerAngles.z;
		p.Do("click MagicWheelBtn OnClick", "wait 2.5");
		Assert.Equal(new[] { "MagicWheel" }, p.Popups());
		Assert.True(rot.stopBtn.GetComponent<BoxCollider>().enabled);
		Assert.False(rot.collectBtn.activeSelf);
		float z0 = z();
		p.Do("wait 0.2");
		// While the wheel spins, z changes within 0.2 s; after Stop and 4 s it holds still.
		Assert.NotEqual(z0, z());

		p.Do("click StopBtn OnClick", "wait 4");
		Assert.False(rot.stopBtn.activeSelf);
		Assert.True(rot.collectBtn.GetComponent<BoxCollider>().enabled);
		z0 = z();
		p.Do("wait 0.2");
		Assert.Equal(z0, z());

		// Gold plus every booster count: whatever the prize, this sum must change.
		int Wealth() => GlobalConfig.gold + Enumerable.Range(0, 8).Sum(n => GlobalConfig.booster(n));
		int before = Wealth();
		p.Do("click CollectBtn OnClick", "wait 0.1");
		Assert.NotEqual(before, Wealth());
		// Once the prize is collected the button is gone and today is stored, so reopening the
		// same folder keeps the wheel hidden.
		Assert.StartsWith("error: no active object", p.host.Run("click MagicWheelBtn OnClick"));
		Assert.Equal(DateTime.Now.Day, PlayerPrefs.GetInt("Bonus_day"));

		Open(new Play(dataDir: p.dir));
		Assert.False(Obj("MagicWheelBtn").activeSelf);
	}

	[Fact]
	public void Job6_Settings_MusicSoundAndNotifications()
	{
		Play p = Play.Map(Lv(1));
		p.Do("click Main ShowSettings", "wait 1");
		Assert.Equal(new[] { "Settings" }, p.Popups());
		var music = Comp<MainSound>();
		var sound = Comp<SoundController>();
		// The four volumes are music.game, music.music, sound.game and sound.wait; all start at 1.
		Assert.Equal((1f, 1f, 1f, 1f), (music.game.volume, music.music.value, sound.game.volume, sound.wait.volume));

		p.Do("click Settings MusicOnOff", "wait 0.1");
		Assert.False(GlobalConfig.music);
		Assert.True(Obj("MusicCross").activeSelf);
		// Music off zeroes the two .game volumes, sound off then zeroes .music and .wait, and
		// music back on restores only the .game pair.
		Assert.Equal((0f, 1f, 0f, 1f), (music.game.volume, music.music.value, sound.game.volume, sound.wait.volume));
		p.Do("click Settings SoundOnOff", "wait 0.1");
		Assert.False(GlobalConfig.sound);
		Assert.True(Obj("SoundCross").activeSelf);
		Assert.Equal((0f, 0f, 0f, 0f), (music.game.volume, music.music.value, sound.game.volume, sound.wait.volume));
		p.Do("click Settings MusicOnOff", "wait 0.1");
		Assert.Equal((1f, 0f, 1f, 0f), (music.game.volume, music.music.value, sound.game.volume, sound.wait.volume));

		Assert.NotEmpty(NotificationManager.scheduled);
		p.Do("click Settings NotificationsOnOff");
		Assert.False(GlobalConfig.notifications);
		Assert.True(Obj("NotificationsCross").activeSelf);
		// Turning notifications off clears every scheduled one; turning them on again schedules
		// only the daily bonus, repeating each day.
		Assert.Empty(NotificationManager.scheduled);
		p.Do("click Settings NotificationsOnOff", "wait 0.1");
		Assert.True(GlobalConfig.notifications);
		Assert.False(Obj("NotificationsCross").activeSelf);
		var bonus = Assert.Single(NotificationManager.scheduled);
		Assert.Equal(PlayerPrefs.GetInt("Bonus_day_Notification"), bonus.Id);
		Assert.Equal(TimeSpan.FromDays(1), bonus.RepeatInterval);
	}

	[Fact]
	public void Job7_MessagesShopAndBakery()
	{
		// With Level_14 set, level 15 counts as won, and that shows BakeryBtn.
		Play p = Start(Lv(1), ("Level_14", 1));
		p.Do("click Main ShowMessages", "wait 1");
		Assert.Equal(new[] { "Messages" }, p.Popups());
		p.Do("click Messages SendLives", "wait 1.5");
		Assert.Equal(new[] { "SendLives" }, p.Popups());
		p.Do("click SendLives Hide", "wait 1.5");
		Assert.Equal(new[] { "Messages" }, p.Popups());
		p.Do("click Messages InviteFriends", "wait 1.5");
		Assert.Equal(new[] { "InviteFriends" }, p.Popups());
		p.Do("click InviteFriends ClearHide", "wait 1");
		Assert.Empty(p.Popups());
		p.Do("click Main DonateShop", "wait 1");
		Assert.Equal(new[] { "DonateShop" }, p.Popups());

		Assert.True(Obj("BakeryBtn").activeSelf);
		Assert.False(Obj("Bakery").activeSelf);
		p.Do("click BakeryBtn OnClick");
		Assert.True(Obj("Bakery").activeInHierarchy);

		// level 15 not won: no bakery
		Assert.StartsWith("error: no active object", Start(Lv(1)).host.Run("click BakeryBtn OnClick"));
	}

	[Fact]
	public void Job8_DebugActions()
	{
		Play p = Start(Lv(3));
		// Show prints a GUI timing line in milliseconds and frames per second.
		Assert.Matches(@"gui: \d+\.\d ms \(\d+ fps\)", p.Show());
		// WinOneLevel, used from level 1's preview, stores 100000 as its score and gives three
		// stars. It opens only level 2 and moves the icon there.
		p.Do("click MapLevel1 Click", "wait 1", "click Main WinOneLevel", "wait 2");
		var ml = Map();
		Assert.Equal(100000, PlayerPrefs.GetInt("Level_0"));
		Assert.True(ml[0].threeStar.activeSelf);
		Assert.Equal(new[] { true, true, false }, ml.Select(m => m.bc.enabled));
		Assert.Equal(ml[1].transform.localPosition, MapLevelsController.main.iconMovement.transform.localPosition);

		p.Do("click Main Add120Levels");
		// Add120Levels reaches Level_118 but not Level_119; AddAllLevels reaches Level_134 but not
		// Level_135.
		Assert.Equal((100000, 0), (PlayerPrefs.GetInt("Level_118"), PlayerPrefs.GetInt("Level_119")));
		p.Do("click Main AddAllLevels");
		Assert.Equal((100000, 0), (PlayerPrefs.GetInt("Level_134"), PlayerPrefs.GetInt("Level_135")));

		Play q = Start(Lv(1), ("gold", 5));
		// ClearData puts gold back to 120 and asks the host to quit.
		q.Do("click ClearData Click");
		Assert.Equal(120, GlobalConfig.gold);
		Assert.True(q.host.Quit);
	}

	[Fact]
	public void Job9_Constructor_OpensOfflineAndRejectsChapterZero()
	{
		// Scene 3 is the level constructor, and its load list starts empty.
		Play p = new Play(scene: 3);
		p.Do("wait 0.5");
		Assert.Empty(Obj("LoadSelection").GetComponent<UIPopupList>().items);
		// A name with no chapter is refused with an error popup, and its first button closes the
		// popup.
		p.Do("type LevelName Test", "click LevelConstructor SaveAsNew");
		Assert.Equal(new[] { "Error", "Chapter can't be 0", "Ok" }, new[] { "ErrorTitle", "ErrorText", "Btn1Lbl" }.Select(p.Label));
		p.Do("click ErrorPopUp PressBtn1");
		Assert.Null(p.Label("ErrorText"));
	}

	// A level with no task is won by the first match: the play-test's own end popup, not the map's rating.
	[Fact]
	public void Job10_Constructor_PlayTestEndsWithItsPopupAndGoesBack()
	{
		Play p = new Play(scene: 3);
		// Sets up a 6 x 6 level with star marks and 20 moves; in this scene Space starts the
		// play-test instead of taking a life.
		p.Do("wait 0.5", "type Columns 6", "type Rows 6", "type OneStar 100", "type TwoStars 200", "type ThreeStars 300", "type Moves 20", "key Space", "wait 2");
		// Move works here as well, since its tips come from the play-test board.
		EndLevelTests.Move(p);
		Assert.Equal(new[] { "PlayTestWin" }, p.Popups());
		Assert.False(Obj("Rating").activeSelf);
		p.Do("click WinClose OnClick", "wait 1", "key Space", "wait 0.5");
		// WinClose and Space bring the constructor back: Show lists no popup, only the
		// EnableColors label at 4.
		Assert.Equal(new[] { "popups:", "label EnableColors: 4" }, p.Show().Trim().Split('\n'));
	}
}
