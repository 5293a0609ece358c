using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xunit;

// Playing a level: LevelController's board cycle, driven through the host.
// Boards are a filler with no match and no move (even columns Blue/Yellow, odd columns Orange/Green, by row) with
// the test's pieces on it; enableColors 7, so the refill is Red..Blue and never Purple: Purple counts are exact.
public class BoardTests
{
	// The standard move: drag 2,0 onto 2,1 lines up Purple at 0,1 1,1 2,1.
	const string Three = "0,1:P 1,1:P 2,1:R 2,0:P ", Move = "drag 2,0 2,1";

	static string[] Grid(string pieces, int cols = 5, int rows = 5)
	{
		string[,] g = new string[cols, rows];
		for (int c = 0; c < cols; c++)
			for (int r = 0; r < rows; r++)
				g[c, r] = c % 2 == 0 ? (r % 2 == 0 ? "B" : "Y") : (r % 2 == 0 ? "O" : "G");
		foreach (string p in pieces.Split(' ', StringSplitOptions.RemoveEmptyEntries))
		{
			string[] a = p.Split(':');
			string[] cr = a[0].Split(',');
			g[int.Parse(cr[0]), int.Parse(cr[1])] = a[1];
		}
		return Enumerable.Range(0, rows).Select(i => string.Join(" ", Enumerable.Range(0, cols).Select(c => g[c, rows - 1 - i]))).ToArray();
	}

	static Play Start(string pieces, int cols = 5, int rows = 5, int[][] tasks = null)
	{
		// Level 1, 30 moves, colours 7; the map is built and the level opened before the test's
		// first step.
		return Play.Map(Play.Levels(Play.Level(1, Grid(pieces, cols, rows), 30, tasks, colors: 7))).Level(1);
	}

	static Square Sq(int c, int r) => LevelController.main.squares[Help.getXY(c, r)];

	static string At(Play p, string cr) => p.Cell(int.Parse(cr.Split(',')[0]), int.Parse(cr.Split(',')[1]));

	// The board as `show` prints it, [column, row].
	static string[,] Board(Play p)
	{
		string[,] b = new string[LevelConfig.columns, LevelConfig.rows];
		for (int r = 0; r < LevelConfig.rows; r++)
			for (int c = 0; c < LevelConfig.columns; c++)
				b[c, r] = p.Cell(c, r);
		return b;
	}

	// Still: drag open, no element moving or going, no square that can hold one left empty.
	static void AssertStill()
	{
		Assert.False(LevelController.main.dragBlocked);
		foreach (Square sq in LevelController.main.squares)
		{
			// A square that can't spawn never gets an element, so an empty one is still.
			if (sq.CantSpawn()) continue;
			Assert.NotNull(sq.element);
			Assert.True(sq.element.elementEvent != ElementEvent.OnMovement && sq.element.elementEvent != ElementEvent.OnDestroy, sq.name + " " + sq.element.elementEvent);
		}
	}

	// Which squares a set-off took (x: element gone or going), top row first, rows joined by '/'.
	static string Hits()
	{
		StringBuilder sb = new StringBuilder();
		for (int r = LevelConfig.rows - 1; r >= 0; r--)
		{
			for (int c = 0; c < LevelConfig.columns; c++)
				sb.Append(Sq(c, r).element == null || Sq(c, r).element.elementEvent == ElementEvent.OnDestroy ? 'x' : 'o');
			sb.Append(r > 0 ? "/" : "");
		}
		return sb.ToString();
	}

	/// <summary>
	/// Splitting on the token gives one more part than its count: "a+Chocolate b+Chocolate" splits
	/// into 3 parts, so 2.
	/// </summary>
	static int Count(Play p, string token) => p.Show().Split(token).Length - 1;

	[Fact]
	public void MatchOfThree_ScoresTakesAMoveCountsTheColourAndRefills()
	{
		Play p = Start(Three, tasks: new[] { new[] { 2, 7, 0, 10 } });
		Assert.Equal("10", p.Label("Task1Lbl"));
		p.Do(Move, "wait 4");
		// At least the match of three at 25 each step; a cascade from the refill may add more, so
		// no exact value.
		Assert.True(p.Int("Score") >= 25);
		Assert.Equal(29, p.Int("Moves"));
		// Task 1 asks for 10 Purple; the three matched leave 7.
		Assert.Equal("7", p.Label("Task1Lbl"));
		Assert.Equal("Red", p.Cell(2, 0));
		AssertStill();
	}

	[Fact]
	public void SwapWithoutMatch_GoesBackAndKeepsTheMove()
	{
		Play p = Start(Three);
		string before = p.Show();
		p.Do("drag 3,3 4,3");
		// Mid-swap the two elements have already changed places, so the board differs before it
		// goes back.
		Assert.NotEqual(before, p.Show());
		p.Do("wait 1");
		Assert.Equal(before, p.Show());
		Assert.Equal(30, p.Int("Moves"));
		AssertStill();
	}

	// BestMatch: four in a row -> VerticalStripped, four in a column -> HorizontalStripped, five -> Bomb,
	// L of five -> Package, T of four -> LittleT, five in a column with two across -> BigT; the special is made
	// where the dragged element lands and falls with the rest.
	[Theory]
	[InlineData("0,0:P 1,0:P 2,0:R 3,0:P 2,1:P", "drag 2,1 2,0", "2,0", "VerticalStripped_Purple")]
	[InlineData("2,0:P 2,2:P 2,3:P 1,1:P 2,1:R", "drag 1,1 2,1", "2,0", "HorizontalStripped_Purple")]
	[InlineData("0,0:P 1,0:P 2,0:R 3,0:P 4,0:P 2,1:P", "drag 2,1 2,0", "2,0", "Bomb")]
	[InlineData("0,0:P 1,0:P 2,0:R 3,0:P 2,1:P 2,2:P", "drag 3,0 2,0", "2,0", "Package_Purple")]
	[InlineData("2,2:P 1,1:P 2,1:R 3,1:P 2,0:P", "drag 2,2 2,1", "2,0", "LittleT_Purple")]
	[InlineData("2,0:P 2,1:P 2,3:P 2,4:P 0,2:P 1,2:P 2,2:R 3,2:P", "drag 3,2 2,2", "2,0", "BigT")]
	// a cascade of four (the fall lines up Red at 1,1..4,1) makes one stripe, where it goes off from
	[InlineData("0,1:P 1,1:P 2,1:G 2,0:P 1,2:R 2,2:R 3,1:R 4,1:R", Move, "1,1", "VerticalStripped_Red")]
	public void Shape_MakesItsSpecial(string pieces, string drag, string cell, string sprite)
	{
		Play p = Start(pieces);
		p.Do(drag, "wait 4");
		Assert.Equal(sprite, At(p, cell));
		// Exactly one of that sprite: the special is made once, not for each matched element.
		Assert.Equal(1, Count(p, sprite));
	}

	// Each special's area, seen 1.5 s after the drag (matched elements gone, the area going, no refill yet):
	// set off in a match (stripes, Package, LittleT), swapped (BigT, Bomb with a colour) or swapped together.
	[Theory]
	[InlineData(Three + "1,1:Ph", Move, "ooooo/ooooo/ooooo/xxxxx/ooooo")]
	[InlineData(Three + "1,1:Ph 4,1:B+Marmalade", Move, "ooooo/ooooo/ooooo/xxxxx/ooooo")]
	[InlineData(Three + "1,1:Pv", Move, "oxooo/oxooo/oxooo/xxxoo/oxooo")]
	[InlineData(Three + "1,1:Pp", Move, "ooooo/ooooo/xxxoo/xxxoo/xxxoo")]
	[InlineData(Three + "1,1:Pt", Move, "ooooo/ooooo/oxooo/xxxoo/oxooo")]
	[InlineData("2,2:DT", "drag 2,2 3,2", "oooxo/oooxo/xxxxx/oooxo/oooxo")]
	[InlineData("2,2:Db 2,1:R 0,4:R 1,3:R 4,0:R", "drag 2,2 2,1", "xoooo/oxooo/ooxoo/ooxoo/oooox")]
	[InlineData("1,1:Ph 2,1:Rv", "drag 1,1 2,1", "oxooo/oxooo/oxooo/xxxxx/oxooo")]
	[InlineData("2,2:Pp 2,3:Rp", "drag 2,2 2,3", "xxxxxo/xxxxxo/xxxxxo/xxxxxo/xxxxxo/oooooo")]
	[InlineData("2,2:Ph 2,3:Rp 5,2:B+Marmalade", "drag 2,2 2,3", "oooooo/xxxxxx/xxxxxx/xxxxxx/oooooo/oooooo")]
	[InlineData("2,2:Db 3,2:Db", "drag 2,2 3,2", "xxxxx/xxxxx/xxxxx/xxxxx/xxxxx")]
	[InlineData("2,2:DT 3,2:DT", "drag 2,2 3,2", "xxxxx/xxxxx/xxxxx/xxxxx/xxxxx")]
	public void Special_ClearsItsArea(string pieces, string drag, string hits)
	{
		// The number of rows in the expectation sets a square board, rows by rows; the 6-row cases
		// need a sixth column for their pieces.
		int rows = hits.Split('/').Length;
		Play p = Start(pieces, rows, rows);
		p.Do(drag, "wait 1.5");
		Assert.Equal(hits, Hits());
		p.Do("wait 6");
		AssertStill();
		// Each x beyond the three matched adds at least 25: with 9 x the score is at least 150.
		Assert.True(LevelController.main.score >= 25 * (hits.Count(c => c == 'x') - 3), "each victim of a special scores");
	}

	// Obstacles under, on and next to the standard match; each expectation is "C,R=regex on the show token".
	// Jelly goes with its element; Marmalade and Clamp take the hit for theirs; Syrup also hits its neighbours' obstacles;
	// Marmalade, Zephyr, Chocolate, multilayers and BlackGrille next to a match take a hit, Clamp does not (and holds
	// its element: the square under it is filled diagonally); one on a square with no element scores its own points.
	[Theory]
	[InlineData("0,1:P~Jelly", "0,1=^[A-Za-z]+$")]
	[InlineData("0,1:P+Marmalade", "0,1=^Purple$")]
	[InlineData("3,1:G+Marmalade", "3,1=^Green$")]
	[InlineData("0,1:P+Clamp", "0,1=^Purple$")]
	[InlineData("1,2:O+Clamp", "1,2=^Orange\\+Clamp$")]
	[InlineData("0,1:P+Syrup 0,2:B+Clamp", "0,1=^Purple$ 0,2=^Blue$")]
	[InlineData("1,2:B+Zephyr", "1,2=^[A-Za-z]+$")]
	[InlineData("1,2:B+Chocolate", "1,2=^[A-Za-z]+$")]
	[InlineData("1,2:.+Zephyr", "1,2=^[A-Za-z]+$ Score=^60$")]
	[InlineData("3,1:K", "3,1=^Orange$")]
	public void Obstacle_TakesItsHit(string pieces, string expect)
	{
		Play p = Start(Three + pieces);
		p.Do(Move, "wait 4.5");
		foreach (string e in expect.Split(' '))
		{
			// Split into two parts only, so any later '=' stays in the regex.
			string[] a = e.Split('=', 2);
			// The key "Score" reads the score label instead of a cell.
			Assert.Matches(a[1], a[0] == "Score" ? p.Label("Score") : At(p, a[0]));
		}
		AssertStill();
	}

	// Multilayers have five layers and lose one a hit; the restoring kind gets one back after four turns untouched.
	// A Close top row stops the refill, so every turn here is the same whatever the seed; the four quiet turns are
	// column matches (X X Y X, the top X dragged down) in columns 4-7.
	[Fact]
	public void Multilayers_LoseALayerAHit_RestorerRegrowsAfterFourQuietTurns()
	{
		// Eight columns by seven rows; row 6 is all Close, so nothing refills and the four drags
		// below give the same turns on any seed.
		Play p = Start(Three + "0,2:B+MultilayerZephyr 1,2:B+MultilayerRestorZephyr 0,6:# 1,6:# 2,6:# 3,6:# 4,6:# 5,6:# 6,6:# 7,6:#"
			+ " 4,0:P 4,1:P 4,2:R 4,3:P 5,0:R 5,1:R 5,2:P 5,3:R 6,0:P 6,1:P 6,2:R 6,3:P 7,0:R 7,1:R 7,2:P 7,3:R", 8, 7);
		Obstacle mz = Sq(0, 2).obstacleTop, mrz = Sq(1, 2).obstacleTop;
		Assert.Equal(5, mz.hp);
		p.Do(Move, "wait 4");
		for (int c = 4; c < 8; c++)
		{
			// Both lost one layer to the first match; the quiet turns must not touch them.
			Assert.Equal(4, mz.hp);
			Assert.Equal(4, mrz.hp);
			p.Do("drag " + c + ",3 " + c + ",2", "wait 4");
			// Each drag costs one move: after the first match 29 are left, so the drag in column 4
			// leaves 28, that is 32 - 4.
			Assert.Equal(32 - c, p.Int("Moves"));
		}
		Assert.Equal(4, mz.hp);
		// Only the restoring kind regrows, after the four quiet turns.
		Assert.Equal(5, mrz.hp);
		Assert.Equal("-+MultilayerRestorZephyr", p.Cell(1, 2));
	}

	// Chocolate spreads to a neighbour on a turn that broke none (chocolateDelay 1), not on one that broke one.
	[Theory]
	[InlineData("4,4:B+Chocolate", 2)]
	[InlineData("4,4:B+Chocolate 1,2:B+Chocolate", 1)]
	public void Chocolate_SpreadsOnATurnThatBrokeNone(string pieces, int after)
	{
		Play p = Start(Three + pieces, tasks: new[] { new[] { 5, 0, 0, 9 } });
		p.Do(Move, "wait 4");
		// With 1,2 broken by the match only the 4,4 Chocolate is left and it does not spread;
		// otherwise it spreads to one neighbour.
		Assert.Equal(after, Count(p, "+Chocolate"));
		// Task 5 counts Chocolate broken: 9, or 8 when the one at 1,2 is hit.
		Assert.Equal(pieces.Contains("1,2") ? "8" : "9", p.Label("Task1Lbl"));
		AssertStill();
	}

	// Elements fall over an Empty square; the square under a Close one is filled diagonally; new ones come from the top.
	[Fact]
	public void Refill_FallsOverEmpty_FillsUnderCloseDiagonally()
	{
		Play p = Start(Three + "1,2:_ 2,3:#");
		p.Do(Move, "wait 4");
		Assert.Equal("Green", p.Cell(1, 1));
		Assert.Equal("_", p.Cell(1, 2));
		Assert.Equal("Blue", p.Cell(2, 1));
		Assert.Equal("X", p.Cell(2, 3));
		AssertStill();
	}

	// The fall lines up Red at 1,1 2,1 3,1: a cascade, worth twice the swap's match (match3multiplier 2), in the next wave;
	// once the board is still, the multiplier is back to 1 (a booster's turn starts from it).
	[Fact]
	public void Cascade_ScoresMoreThanTheFirstMatch()
	{
		Play p = Start("0,1:P 1,1:P 2,1:G 2,0:P 1,2:R 2,2:R 3,1:R");
		p.Do(Move, "wait 1.1");
		Assert.Equal(25, p.Int("Score"));
		p.Do("wait 1");
		// 25 for the swap's match, then 50 for the cascade's three (multiplier 2): 75.
		Assert.Equal(75, p.Int("Score"));
		p.Do("wait 5");
		AssertStill();
		Assert.Equal(1, LevelController.main.match3multiplier);
	}

	// The filler has no possible move: it is re-coloured (special elements kept) into a board with a move and no match.
	[Fact]
	public void NoPossibleMove_Shuffles()
	{
		Play p = Start("0,0:Ph");
		Assert.NotEmpty(LevelAi.main.tips);
		string[,] b = Board(p);
		Assert.Equal("HorizontalStripped_Purple", b[0, 0]);
		// r stops at 2 so r+2 stays inside the 5x5 board; the second check swaps the indices to
		// test rows.
		for (int c = 0; c < 5; c++)
			for (int r = 0; r < 3; r++)
			{
				Assert.False(b[c, r] == b[c, r + 1] && b[c, r] == b[c, r + 2], "column match at " + c + "," + r);
				Assert.False(b[r, c] == b[r + 1, c] && b[r, c] == b[r + 2, c], "row match at " + r + "," + c);
			}
	}

	// The only move is shown as a tip (its three elements pulsing) three seconds after the board is still; a drag hides
	// it; after a turn's cycle the timer starts again.
	[Fact]
	public void Tip_ShowsAfterThreeSeconds()
	{
		Play p = Start(Three);
		Assert.Single(LevelAi.main.tips);
		Assert.Empty(LevelAi.main.selectedTip.elements);
		p.Do("wait 2");
		Tip tip = LevelAi.main.selectedTip;
		Assert.Equal(new[] { "0,1", "1,1", "2,0" }, tip.elements.Select(e => e.square.column + "," + e.square.row).OrderBy(s => s));
		p.Do("wait 0.3");
		// A scale above 1 shows the tip pulsing.
		Assert.All(tip.elements, e => Assert.True(e.transform.localScale.x > 1.01f));
		p.Do("drag 3,3 4,3", "wait 0.05");
		Assert.All(tip.elements, e => Assert.Equal(1f, e.transform.localScale.x));
		// The drag without a match hides the tip and resets the scale; the matching move then
		// restarts the timer.
		p.Do("wait 1", Move, "wait 3");
		Assert.Equal(29, p.Int("Moves"));
		// Three seconds after the move the cycle is still in its wait, so the tip is not yet
		// replaced.
		Assert.Same(tip, LevelAi.main.selectedTip);
		p.Do("wait 3");
		Assert.NotSame(tip, LevelAi.main.selectedTip);
		Assert.NotEmpty(LevelAi.main.selectedTip.elements);
	}

	// One match counts each kind of task once per element: colour (each Purple), special (the stripe set off), Jelly.
	[Fact]
	public void Tasks_CountColourSpecialAndJelly()
	{
		Play p = Start(Three + "0,1:P~Jelly 1,1:Ph~Jelly 4,1:Y~Jelly",
			tasks: new[] { new[] { 2, 7, 0, 10 }, new[] { 3, 0, 3, 2 }, new[] { 4, 0, 0, 5 } });
		p.Do(Move, "wait 5");
		Assert.Equal("7", p.Label("Task1Lbl"));
		Assert.Equal("1", p.Label("Task2Lbl"));
		Assert.Equal("2", p.Label("Task3Lbl"));
	}

	// The areas set off are made unique: a null counts once and what follows it stays.
	[Fact]
	public void RemoveDuplicates_KeepsOneOfEach()
	{
		List<string> list = new List<string> { "a", null, "b", "a", null, "c" };
		Help.RemoveDuplicates(list);
		// The first of each value is kept, in order.
		Assert.Equal(new[] { "a", null, "b", "c" }, list);
	}
}
