/*
 * Plays whole levels through the Play host. Map builds a map of n copies of one level, writes
 * PlayerPrefs and clicks through the preloader; each test then enters a level and scripts drags,
 * clicks, taps and waits. It checks popups, labels, PlayerPrefs and GlobalConfig's gold, lives and
 * booster counts. Move takes a matching swap from LevelAi's tips, so a test can spend moves
 * whatever the refill brought, and Buy wraps one purchase in the in-game booster shop. Grids are
 * given top row first, and cells are read as column,row with row 0 at the bottom.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Ending a level (win, recipe, out of moves, quit) and the boosters, in game and before a level.
public class EndLevelTests
{
	// One swap (2,1)<->(2,0) makes Red Red Red on row 1; the task is 3 Red.
	static readonly string[] OneMatch = {
		"B P B P B",
		"P B P B P",
		"B P B P B",
		"R R O B P",
		"O G R G O" };
	/// <summary>
	/// Task rows go to Play.Level as they stand, and the last entry is the count Task1Lbl starts at
	/// (3 here). Unreachable's count of a million can't be met, so those levels end only by running
	/// out of moves or by quitting.
	/// </summary>
	static readonly int[][] ThreeRed = { new[] { 2, 2, 0, 3 } }, Unreachable = { new[] { 1, 0, 0, 1000000 } };

	/// <summary>
	/// Keeps only the board lines of Show, so popups and labels in the rest of the printout never
	/// change a comparison.
	/// </summary>
	static string Board(Play p) => string.Join("\n", p.Show().Split('\n').Where(l => l.StartsWith("row ")));

	/// <summary>
	/// Cells of column c from row 0 (the bottom) upward, space separated; the Spatula check depends
	/// on that order.
	/// </summary>
	static string Column(Play p, int c) => string.Join(" ", Enumerable.Range(0, LevelConfig.rows).Select(r => p.Cell(c, r)));

	/// <summary>
	/// This checks activeInHierarchy, so an object under an inactive parent counts as hidden.
	/// </summary>
	static bool Shown(string name) => Play.Obj(name).activeInHierarchy;

	// Levels 1..n, prefs set before the map is built, then the map.
	static Play Map(int n, string[] grid, int turns, int[][] tasks, params (string, int)[] prefs)
	{
		Play p = new Play(levels: Play.Levels(Enumerable.Range(1, n).Select(i => Play.Level(i, grid, turns, tasks)).ToArray()));
		foreach (var (k, v) in prefs) PlayerPrefs.SetInt(k, v);
		p.Do("wait 0.5", "click PreLoader StartLoadData", "wait 0.5");
		return p;
	}

	// A player's matching swap: the first three-in-a-row tip the game's AI finds, dragged onto its square.
	internal static void Move(Play p)
	{
		// Recomputes the tips for the board as it is now, before one is picked.
		LevelAi.main.FindAllPosibleMatches();
		// First throws if no tip has exactly three elements; elements[0] is taken as the piece
		// that moves, and b and c as the pair it joins.
		Tip t = LevelAi.main.tips.First(x => x.elements.Count == 3);
		Square a = t.elements[0].square, b = t.elements[1].square, c = t.elements[2].square;
		// The target depends on where b and c lie. If they share a row, a moves into that row: one
		// step sideways when a already lies on it, else straight up or down in its own column. If
		// they share a's column, a steps one row toward them. Otherwise a moves sideways into b's
		// column on its own row. Example: a=2,0 with b, c = 0,1 and 1,1 gives tr=1 and tc=2, so
		// the drag is 2,0 to 2,1.
		int tc = b.column, tr = a.row;
		if (b.row == c.row) { tr = b.row; tc = a.column + (tr == a.row ? Math.Sign(b.column - a.column) : 0); }
		else if (tc == a.column) tr = a.row + Math.Sign(b.row - a.row);
		p.Do("drag " + a.column + "," + a.row + " " + tc + "," + tr, "wait 2");
		// After the first 2 s there are up to 40 more half-second waits (20 s) while the drag is
		// blocked. The loop stops at once when a popup opens, so an OutOfMoves or Win popup is
		// left for the test to read.
		for (int i = 0; i < 40 && LevelController.main.DragBlocked && p.Popups().Length == 0; i++) p.Do("wait 0.5");
	}

	[Fact]
	public void WinSavesTheScoreOpensTheNextLevelAndReplayStartsClean()
	{
		Play p = Map(2, OneMatch, 10, ThreeRed).Level(1);
		string board = Board(p);
		// Level 2's map collider stays off until level 1 is won.
		Assert.False(MapLevelsController.main.mapLevels[1].bc.enabled);
		p.Do("drag 2,1 2,0", "wait 4");
		Assert.Equal(new[] { "Win" }, p.Popups());
		Assert.True(p.Int("Score") > 0);
		// Level_0 holds level 1's score, because the PlayerPrefs level keys count from zero.
		Assert.Equal(p.Int("Score"), PlayerPrefs.GetInt("Level_0"));
		Assert.True(MapLevelsController.main.mapLevels[1].bc.enabled);
		p.Do("click WinClose OnClick", "wait 1");
		Assert.Empty(p.Popups());
		// No Moves label and a Gold label mean the game is back on the map.
		Assert.Null(p.Label("Moves"));
		Assert.NotNull(p.Label("Gold"));
		// Replaying must carry nothing over: score 0, all 10 moves, the task at 3 and the board as
		// first dealt.
		p.Level(1);
		Assert.Equal(0, p.Int("Score"));
		Assert.Equal(10, p.Int("Moves"));
		Assert.Equal("3", p.Label("Task1Lbl"));
		Assert.Equal(board, Board(p));
	}

	[Fact]
	public void WinningAChaptersFifteenthLevelTheFirstTimeUnlocksARecipe()
	{
		// Level_0 to Level_13 hold 100 each, so levels 1 to 14 count as played and level 15 (key
		// Level_14) is the one won here.
		Play p = Map(15, OneMatch, 10, ThreeRed, Enumerable.Range(0, 14).Select(i => ("Level_" + i, 100)).Append(("FreeBooster_1", 1)).ToArray());
		Assert.False(Shown("BakeryBtn"));
		p.Level(15).Do("drag 2,1 2,0", "wait 4");
		// The first win of level 15 shows the recipe popup instead of Win; winning it again shows
		// the plain Win popup.
		Assert.Equal(new[] { "ReciepeUnlock" }, p.Popups());
		Assert.Contains("Croissant", p.Label("RecipeDesc"));
		p.Do("click ReciepeUnlock Close", "wait 1");
		Assert.Empty(p.Popups());
		Assert.Null(p.Label("Moves"));
		Assert.True(Shown("BakeryBtn"));
		p.Level(15).Do("drag 2,1 2,0", "wait 4");
		Assert.Equal(new[] { "Win" }, p.Popups());
	}

	[Fact]
	public void OutOfMovesSellsMovesForGoldOrAnAdOnceThenLosesALife()
	{
		// With one move and an unreachable task, the only swap uses the last move, so OutOfMoves
		// opens.
		Play p = Map(1, OneMatch, 1, Unreachable, ("gold", 45)).Level(1);
		p.Do("drag 2,1 2,0", "wait 4");
		Assert.Equal(new[] { "OutOfMoves" }, p.Popups());
		Assert.Equal("0", p.Label("Moves"));
		Assert.Equal("45", p.Label("OutOfMovesGold"));
		p.Do("click OutOfMoves PlayForGold", "wait 1");
		Assert.Empty(p.Popups());
		Assert.Equal("5", p.Label("Moves"));
		// Five extra moves cost 25 gold here (45 down to 20). The second offer, made with 20 gold,
		// therefore opens the gold shop and takes nothing.
		Assert.Equal(20, GlobalConfig.gold);
		// Move picks each swap from the tips, so all five are matches whatever the refill; the
		// unreachable task keeps the level from being won.
		for (int i = 0; i < 5; i++) Move(p);
		Assert.Equal(new[] { "OutOfMoves" }, p.Popups());
		p.Do("click OutOfMoves PlayForGold", "wait 1");
		Assert.Equal(new[] { "DonateShop" }, p.Popups());
		Assert.Equal(20, GlobalConfig.gold);
		p.Do("click DonateShop Hide", "wait 1.5");
		Assert.Equal(new[] { "OutOfMoves" }, p.Popups());
		Assert.Equal("Free Moves", p.Label("WatchAdLbl"));
		// Once the gold shop is closed, the popup offers the ad, and taking it gives 3 moves.
		p.Do("click AdsBg OnClick", "wait 1");
		Assert.Empty(p.Popups());
		Assert.Equal("3", p.Label("Moves"));
		for (int i = 0; i < 3; i++) Move(p);
		Assert.Equal(new[] { "OutOfMoves" }, p.Popups());
		// The ad is offered once a level: after it, the label changes and AdsBg refuses the click.
		Assert.Equal("Once at level", p.Label("WatchAdLbl"));
		Assert.Equal("error: AdsBg can't be pressed now\n", p.host.Run("click AdsBg OnClick"));
		Assert.Equal(5, GlobalConfig.lifecount);
		// Declining the last offer loses the level and takes one life, 5 down to 4.
		p.Do("click OutOfMoves OnHide", "wait 1.5");
		Assert.Equal(new[] { "Lose" }, p.Popups());
		Assert.Equal(4, GlobalConfig.lifecount);
		p.Do("click LoseClose OnClick", "wait 1");
		Assert.Equal("4", p.Label("LiveCount"));
	}

	[Fact]
	public void QuittingALevelLosesALife()
	{
		// quit while the winning match is still going off: the level is lost, not won
		Play p = Map(1, OneMatch, 10, ThreeRed).Level(1);
		// The quit button is clicked straight after the winning drag, before its match has gone
		// off; 0.2 s later QuitLevel is open.
		p.Do("drag 2,1 2,0", "click QuitBtn OnClick", "wait 0.2");
		Assert.Equal(new[] { "QuitLevel" }, p.Popups());
		p.Do("click QuitLevel Quit", "wait 4");
		Assert.Equal(new[] { "Lose" }, p.Popups());
		Assert.Equal(4, GlobalConfig.lifecount);
		// Although the drag met ThreeRed, quitting records no score and costs a life.
		Assert.Equal(0, PlayerPrefs.GetInt("Level_0"));
	}

	// Buys booster id through the in-game shop at its price (3 for it).
	static void Buy(Play p, int id, int price)
	{
		int gold = GlobalConfig.gold;
		p.Do("click Booster" + id + " OnClick", "wait 1");
		Assert.Equal(new[] { "BoosterShopIngame" }, p.Popups());
		Assert.Equal(price.ToString(), p.Label("Price3"));
		p.Do("click BoosterShopIngame BuyFirstPackage", "wait 1");
		Assert.Empty(p.Popups());
		Assert.Equal(gold - price, GlobalConfig.gold);
		// The count must read 3 after the purchase, so every booster bought through here has to be
		// at zero beforehand.
		Assert.Equal("3", p.Label("Booster" + id + "Count"));
	}

	[Fact]
	public void ABoosterJustOpenedIsOfferedFreeOnceAtLevelStart()
	{
		// Setting Level_18 is enough for Swap to count as just opened, so the free offer pops up
		// at level start.
		Play p = Map(1, OneMatch, 10, ThreeRed, ("Level_18", 1)).Level(1);
		Assert.Equal(new[] { "FreeBooster" }, p.Popups());
		Assert.Equal("Swap", p.Label("FreeBoosterName"));
		p.Do("click FreeBooster GetFreeBooster");
		Assert.Equal("1", p.Label("Booster0Count"));
		p.Do("wait 1");
		Assert.Empty(p.Popups());
		// The level is lost through the quit popups and then replayed; the free offer does not
		// come a second time.
		p.Do("click QuitBtn OnClick", "wait 1", "click QuitLevel Quit", "wait 1.5", "click LoseClose OnClick", "wait 1");
		p.Level(1);
		Assert.Empty(p.Popups());
	}

	[Fact]
	public void InGameBoostersAreBoughtAndUsedWithoutSpendingMoves()
	{
		// Colours run diagonally, so that neither the melting, the swap nor the spatula below makes a match.
		string[] grid = {
			"P O B P O",
			"B P B B P",
			"O B P+Marmalade O K",
			"P O B P O",
			".+Chocolate P O B P" };
		// The 300 gold is exactly what the four purchases below cost (90 + 45 + 90 + 75), which is
		// why gold is 0 before the last Swap attempt.
		var prefs = new[] { 13, 18, 23, 28, 45 }.Select(i => ("Level_" + i, 1)).Concat(Enumerable.Range(0, 5).Select(i => ("FreeBooster_" + i, 1)))
			.Append(("gold", 300)).Append(("superHandCount", 1)).ToArray();
		Play p = Map(1, grid, 10, Unreachable, prefs).Level(1);

		// Dryer: all chocolate melts.
		Buy(p, 3, 90);
		// Using one of the three Dryers leaves 2.
		p.Do("click Booster3 OnClick", "wait 4");
		Assert.DoesNotContain("Chocolate", Board(p));
		Assert.Equal(2, GlobalConfig.booster(3));

		// Swap (one given): a swap that makes no match stays.
		p.Do("click Booster0 OnClick", "drag 3,0 4,0", "wait 4");
		// The bottom row had B at 3,0 and P at 4,0. The swap makes no match, yet the two stay
		// exchanged and the single Swap is used up.
		Assert.Equal("Purple Blue", p.Cell(3, 0) + " " + p.Cell(4, 0));
		Assert.Equal(0, GlobalConfig.booster(0));

		// Spatula: the tapped element goes, the column falls.
		Buy(p, 1, 45);
		string column = Column(p, 3);
		p.Do("click Booster1 OnClick", "tap 3,0", "wait 4");
		// The old column minus its bottom cell (the text after its first space) must be how the
		// new column begins.
		Assert.StartsWith(column.Substring(column.IndexOf(' ') + 1), Column(p, 3));
		Assert.Equal(2, GlobalConfig.booster(1));

		// Tongs: an obstacle, then a grille.
		Buy(p, 4, 90);
		// 2,2 holds the Marmalade-covered Purple and 4,2 the K cell, whose BlackGrille the second
		// check looks for. Two of the three Tongs are used, leaving 1.
		p.Do("click Booster4 OnClick", "tap 2,2", "wait 4");
		Assert.DoesNotContain("Marmalade", Board(p));
		p.Do("click Booster4 OnClick", "tap 4,2", "wait 4");
		Assert.DoesNotContain("BlackGrille", Board(p));
		Assert.Equal(1, GlobalConfig.booster(4));

		// Fan: the board is shuffled.
		Buy(p, 2, 75);
		string board = Board(p);
		p.Do("click Booster2 OnClick", "wait 1");
		Assert.NotEqual(board, Board(p));
		Assert.Equal(2, GlobalConfig.booster(2));
		// None of the boosters has spent a move: Moves is still 10.
		Assert.Equal("10", p.Label("Moves"));

		// No Swap left and 0 gold for its 60: the gold shop.
		Assert.Equal(0, GlobalConfig.gold);
		// With no Swap and no gold, the shop still quotes 60, and buying sends the player to the
		// gold shop without giving a Swap.
		p.Do("click Booster0 OnClick", "wait 1");
		Assert.Equal("60", p.Label("Price3"));
		p.Do("click BoosterShopIngame BuyFirstPackage", "wait 1.5");
		Assert.Equal(new[] { "DonateShop" }, p.Popups());
		Assert.Equal(0, GlobalConfig.booster(0));
	}

	[Fact]
	public void PreLevelBoostersAreBoughtAndLaidOnTheNewBoard()
	{
		string[] grid = { "B P B P B", "P B P B P", "B P B P B", "P B P B P", "B P B P B" };
		Play p = Map(1, grid, 10, ThreeRed, ("Level_10", 1), ("Tutorial_1", 1), ("gold", 200));
		p.Do("click MapLevel1 Click", "wait 1");
		int[] price = { 30, 45, 60 };
		// Over the loop, prices 30, 45 and 60 take the 200 gold down to 65.
		int gold = 200;
		for (int i = 0; i < 3; i++)
		{
			p.Do("click PreBooster" + (i + 1) + " OnClick", "wait 1");
			Assert.Equal(new[] { "BoosterShop" }, p.Popups());
			Assert.Equal(price[i].ToString(), p.Label("BoosterShopPrice"));
			p.Do("click BoosterShop Buy", "wait 1.5");
			Assert.Equal(new[] { "PlayLevel" }, p.Popups());
			Assert.Equal(gold -= price[i], GlobalConfig.gold);
			Assert.Equal("3", p.Label("PreBooster" + (i + 1) + "Value"));
			// A second click on a bought PreBooster selects it for the level and hides its count
			// label.
			p.Do("click PreBooster" + (i + 1) + " OnClick");
			Assert.Null(p.Label("PreBooster" + (i + 1) + "Value"));
		}
		p.Do("click PlayLevel Play", "wait 1.5");
		// Each selected pre-level booster appears once on the new board, as a HorizontalStripped,
		// a Package and a Bomb. Each is taken from counts 5, 6 and 7, which go from 3 to 2.
		string[] tokens = Board(p).Split(' ', '\n');
		Assert.Single(tokens, t => t.StartsWith("HorizontalStripped_"));
		Assert.Single(tokens, t => t.StartsWith("Package_"));
		Assert.Single(tokens, t => t == "Bomb");
		Assert.Equal(new[] { 2, 2, 2 }, new[] { 5, 6, 7 }.Select(i => GlobalConfig.booster(i)));
	}
}
