/*
 * Runs a level's turn cycle through one scene instance exposed as main. Init rebuilds the board,
 * tasks, stars and HUD from LevelConfig. A move or the dryer booster calls StartMatch, which
 * blocks dragging and starts the Matching coroutine. Matching sets off queued special-element
 * events, clears matched elements and obstacles, refills the board and looks for cascade matches,
 * and repeats until a pass finds nothing. It then ends in Win, OutOfMoves or reopened dragging.
 * The destruction queues are public lists that are swapped for new ones before being processed, so
 * entries added meanwhile wait for the next pass.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelController : MonoBehaviour
{
	public static LevelController main;

	public List<Square> squares;
	public List<Colors> colors;
	public FxController fxController;
	public SquaresController squaresController;
	public TutorialController turorController;

	public int score;
	public int moves;
	public int match3multiplier;
	public bool swap;
	public bool dragBlocked;
	public bool lollipop;
	public bool teeth;
	public bool superhand;
	public Element switchElement;
	public Element draggedElement;

	public List<DestrEvent> destrEvents;
	public List<Element> elementsForDestr;
	public List<Square> obstacleForDestr;
	public List<Element> stripedElementsDestr;
	public List<Obstacle> multilayerRestorZephyr;
	public List<int> colorsForBomb;
	public List<Task> tasks;

	public UILabel scoreLbl;
	public UILabel movesLbl;
	public LevelStars levelStars;
	public List<LevelTask> levelTasks;
	public LevelBG levelBG;
	public HudController hud;
	public BoyController boyController;
	public CongratulationSprite congratulationSprite;
	public OutOfMovesPopUp outOfMovesPopUp;
	public PopUp winPopUp;
	public ReciepeUnlockPopUp reciepeUnlockPopUp;

	/// <summary>
	/// Holds the score at the start of the current turn; Matching passes score minus this value,
	/// the turn's gain, to the congratulation check.
	/// </summary>
	private int turnScore;

	/// <summary>
	/// Setting this to true also hides the AI tips, so every blocked phase clears hints. The end of
	/// Matching and the shuffle booster set it back to false.
	/// </summary>
	public bool DragBlocked
	{
		get { return dragBlocked; }
		set
		{
			dragBlocked = value;
			if (value)
				LevelAi.main.HideTips();
		}
	}

	public void Awake()
	{
		main = this;
		ResetLists();
	}

	/// <summary>
	/// colors gets ten buckets indexed by the ElementColor value, which runs from 0 to 9
	/// (BlackGrille), so every colour has a bucket. ShapeArea reads the Red to Purple buckets for
	/// bombs.
	/// </summary>
	private void ResetLists()
	{
		squares = new List<Square>();
		colors = new List<Colors>();
		for (int i = 0; i < 10; i++)
			colors.Add(new Colors());
		destrEvents = new List<DestrEvent>();
		elementsForDestr = new List<Element>();
		obstacleForDestr = new List<Square>();
		stripedElementsDestr = new List<Element>();
		multilayerRestorZephyr = new List<Obstacle>();
		colorsForBomb = new List<int>();
	}

	/// <summary>
	/// Counts 15 levels per chapter: chapter 2, level 3 gives (2 - 1) * 15 + 3 = 18. With no
	/// current level the result is 0.
	/// </summary>
	private static int LevelNumber()
	{
		return GlobalConfig.currentLevel == null ? 0 : (GlobalConfig.currentLevel.chapter - 1) * 15 + GlobalConfig.currentLevel.level;
	}

	public void Init()
	{
		StopAllCoroutines();
		DragBlocked = true;
		squaresController.Clear();
		PoolObjects.main.Clear();
		ResetLists();
		lollipop = teeth = superhand = false;
		switchElement = null;
		moves = LevelConfig.turns;
		UpdateMove();
		levelStars.oneStarScore = LevelConfig.oneStarScore;
		levelStars.twoStarsScore = LevelConfig.twoStarsScore;
		levelStars.threeStarsScore = LevelConfig.threeStarsScore;
		levelStars.Refresh();
		tasks = new List<Task>();
		// Walks the on-screen task slots rather than the config. Slot i shows config task i when
		// that task exists and has a rule; otherwise the slot is hidden. Config tasks past the
		// last slot get no slot.
		for (int i = 0; i < levelTasks.Count; i++)
		{
			if (i < LevelConfig.tasks.Count && LevelConfig.tasks[i].winRule != WinRule.None)
			{
				Task t = LevelConfig.tasks[i];
				tasks.Add(new Task { winRule = t.winRule, elementColor = t.elementColor, matchShape = t.matchShape, count = t.count });
				levelTasks[i].gameObject.SetActive(true);
				levelTasks[i].index = i;
				levelTasks[i].task = tasks[tasks.Count - 1];
				levelTasks[i].Init();
				levelTasks[i].SetAnimT();
			}
			else
			{
				levelTasks[i].gameObject.SetActive(false);
			}
		}
		squaresController.Init();
		levelBG.Refresh(GlobalConfig.currentLevel == null ? 1 : GlobalConfig.currentLevel.chapter);
		hud.Init();
		boyController.Init();
		congratulationSprite.setCongratulationToFalse();
		outOfMovesPopUp.adsused = false;
		SoundController.main.StartGame();
		turorController.Show(LevelNumber(), 0.5f);
		LevelAi.main.StartTimer();
	}

	public void UpdateScore(int score = 0)
	{
		this.score += score;
		scoreLbl.text = this.score.ToString();
		levelStars.Init(this.score);
	}

	public void UpdateMove()
	{
		movesLbl.text = moves.ToString();
	}

	/// <summary>
	/// Maps an item id onto a task. Ids 0 to 6 are colours at id + 1, so id 1 gives 2 (Red). Ids 7
	/// to 12 are shapes at id - 5; SetOff sends (int)shape + 5, so HorizontalStripped 3 becomes 8
	/// and maps back to 3. Higher ids are win rules at id - 9, so 13 gives 4 (Jelly).
	/// </summary>
	private bool Counts(Task t, int id)
	{
		if (id <= 6)
			return t.winRule == WinRule.Color && (int)t.elementColor == id + 1;
		if (id <= 12)
			return t.winRule == WinRule.SpecialElement && (int)t.matchShape == id - 5;
		return (int)t.winRule == id - 9;
	}

	/// <summary>
	/// Takes one off every visible slot whose task matches and still has a count above zero, then
	/// redraws that slot, so a count stops at zero.
	/// </summary>
	public void TasksMinus(int id, int n)
	{
		foreach (LevelTask lt in levelTasks)
		{
			if (lt.gameObject.activeSelf && lt.task.count > 0 && Counts(lt.task, id))
			{
				lt.task.count--;
				lt.Init();
			}
		}
	}

	public void TaskMinusAnim(int id, Vector3 position, string sprite)
	{
		foreach (LevelTask lt in levelTasks)
		{
			if (lt.gameObject.activeSelf && lt.task.count > 0 && Counts(lt.task, id))
				lt.TaskAnim();
		}
	}

	/// <summary>
	/// A Score task is met once the total score reaches its count; every other task is met once its
	/// count is down to zero. An empty task list counts as won.
	/// </summary>
	private bool Won()
	{
		foreach (Task t in tasks)
		{
			if (t.winRule == WinRule.Score ? score < t.count : t.count > 0)
				return false;
		}
		return true;
	}

	/// <summary>
	/// turn is false for the dryer booster, so no move is spent. Because coroutines are restarted
	/// here, a second call drops any Matching that is still running.
	/// </summary>
	public void StartMatch(bool turn)
	{
		if (turn)
		{
			moves--;
			UpdateMove();
		}
		turorController.Hide();
		turnScore = score;
		DragBlocked = true;
		StopAllCoroutines();
		StartCoroutine(Matching());
	}

	private IEnumerator Matching()
	{
		bool again = true;
		while (again)
		{
			yield return new WaitForSeconds(0.9f);
			// Events queued while a batch is being set off land in the new list. They are handled
			// in the next round, after a 0.9 s wait, until a round leaves none.
			while (destrEvents.Count != 0)
			{
				List<DestrEvent> events = destrEvents;
				destrEvents = new List<DestrEvent>();
				foreach (DestrEvent de in events)
					SetOff(de);
				yield return new WaitForSeconds(0.9f);
			}
			// The matched elements are swapped out first. DestrMatchObstacle receives the whole
			// batch and the squares hit so far, and the squares it returns are added to that list.
			List<Element> destroyed = elementsForDestr;
			List<Square> hit = new List<Square>();
			elementsForDestr = new List<Element>();
			foreach (Element e in destroyed)
				hit.AddRange(e.square.DestrMatchObstacle(destroyed, hit));
			foreach (Square sq in obstacleForDestr)
			{
				if (sq != null)
					sq.Destr(true);
			}
			// The wait depends on what the obstacle step left: 0.9 s if elements were queued
			// again, 0.2 s if only squares or obstacles were hit, and no wait otherwise.
			if (elementsForDestr.Count != 0)
				yield return new WaitForSeconds(0.9f);
			else if (hit.Count != 0 || obstacleForDestr.Count != 0)
				yield return new WaitForSeconds(0.2f);
			elementsForDestr = new List<Element>();
			obstacleForDestr = new List<Square>();
			yield return StartCoroutine(Refill());
			again = Cascade() || destrEvents.Count != 0;
		}
		foreach (Obstacle o in multilayerRestorZephyr.ToArray())
			o.CheckMultilayerRestorZephyr();
		foreach (Square sq in squares)
		{
			if (sq.obstacleTop.obstacleType == ObstacleType.Chocolate)
			{
				LevelAi.main.CalculateChocolate();
				break;
			}
		}
		congratulationSprite.CheckForCongratulation(score - turnScore);
		lollipop = teeth = superhand = false;
		match3multiplier = 1;
		stripedElementsDestr = new List<Element>();
		hud.Init();
		// Winning is checked before moves, so meeting the tasks on the last move still wins.
		if (Won())
			Win();
		else if (moves <= 0)
			OutOfMoves();
		else
		{
			DragBlocked = false;
			LevelAi.main.StartTimer(false);
		}
	}

	/// <summary>
	/// Uses two passes so that bigger shapes claim elements first. The first pass finds each live
	/// element's best match and sorts the candidates by MatchShape descending (BigT 7 before Three
	/// 1). The second pass re-evaluates them in that order, because an earlier match may already
	/// have taken part of a later one; elements already marked for destruction are skipped.
	/// </summary>
	private bool Cascade()
	{
		swap = false;
		List<Element> found = new List<Element>();
		foreach (Square sq in squares)
		{
			if (sq.element != null && sq.element.elementEvent != ElementEvent.OnDestroy)
			{
				sq.AddElementWeight();
				sq.element.nextMatchShape = sq.element.BestMatch();
				if (sq.element.nextMatchShape != MatchShape.None)
					found.Add(sq.element);
			}
		}
		found.Sort((a, b) => b.nextMatchShape.CompareTo(a.nextMatchShape));
		foreach (Element e in found)
			e.nextMatchShape = MatchShape.None;
		bool matched = false;
		foreach (Element e in found)
		{
			if (e.elementEvent == ElementEvent.OnDestroy)
				continue;
			e.square.AddElementWeight();
			e.nextMatchShape = e.BestMatch();
			if (e.nextMatchShape != MatchShape.None)
			{
				e.MatchElementDestr();
				matched = true;
			}
		}
		return matched;
	}

	private bool Blocked(Square sq)
	{
		return sq.CantMove() && !sq.IsEmpty();
	}

	/// <summary>
	/// Repeats passes until a pass moves nothing. In each column, an empty movable square takes an
	/// element through FallOut. If nothing arrives and no blocked square lies at a higher row index
	/// in that column, a new element with a random colour is spawned there. Diagonal moves into
	/// squares that are still empty follow. The coroutine then waits frame by frame until no
	/// element is OnMovement.
	/// </summary>
	private IEnumerator Refill()
	{
		bool moved = true;
		while (moved)
		{
			moved = false;
			List<Element> falling = new List<Element>();
			for (int c = 0; c < LevelConfig.columns; c++)
			{
				int spawned = 0;
				for (int r = 0; r < LevelConfig.rows; r++)
				{
					Square sq = squares[Help.getXY(c, r)];
					if (sq.element != null || sq.CantMove())
						continue;
					sq.FallOut();
					if (sq.element == null)
					{
						bool open = true;
						for (int i = r + 1; i < LevelConfig.rows && open; i++)
							open = !Blocked(squares[Help.getXY(c, i)]);
						if (!open)
							continue;
						Element el = sq.GenElement(true, spawned++);
						el.elementColor = Help.getRandomColor(ElementColor.None);
						el.Init();
					}
					falling.Add(sq.element);
				}
			}
			foreach (Square sq in squares)
			{
				if (sq.element == null && !sq.CantMove()
					&& ((sq.squareNeighbor.lefttop != null && sq.MoveFromLeftTop()) || (sq.squareNeighbor.righttop != null && sq.MoveFromRightTop())))
					moved = true;
			}
			foreach (Element e in falling)
			{
				// The fall length is the vertical gap between the pooled object and its square,
				// measured in square heights and rounded: a gap of 2.1 with a height of 1 gives 2.
				e.StartFalling(Mathf.RoundToInt((e.poolObject.transform.localPosition.y - e.square.transform.localPosition.y) / LevelConfig.squareSize.y));
				moved = true;
			}
			bool moving = true;
			while (moving)
			{
				yield return null;
				moving = false;
				foreach (Square sq in squares)
				{
					if (sq.element != null && sq.element.elementEvent == ElementEvent.OnMovement)
						moving = true;
				}
			}
		}
	}

	/// <summary>
	/// Collects every square within dx columns and dy rows of center, including center itself. (1,
	/// 1) gives a 3 by 3 block, and a span of 100 is used for a whole row or column.
	/// </summary>
	private List<Square> Area(Square center, int dx, int dy)
	{
		List<Square> area = new List<Square>();
		foreach (Square sq in squares)
		{
			if (Mathf.Abs(sq.column - center.column) <= dx && Mathf.Abs(sq.row - center.row) <= dy)
				area.Add(sq);
		}
		return area;
	}

	/// <summary>
	/// LittleT joins a three-square row and column, and BigT joins a full row and column; both
	/// contain the center twice until SetOff removes duplicates. A Bomb whose colour is outside Red
	/// to Purple picks a random colour still on the board. If no such colour is left, it hits
	/// nothing.
	/// </summary>
	private List<Square> ShapeArea(Element el, MatchShape shape, ElementColor bombColor)
	{
		Square sq = el.square;
		List<Square> area = new List<Square>();
		switch (shape)
		{
		case MatchShape.HorizontalStripped:
			return Area(sq, 100, 0);
		case MatchShape.VerticalStripped:
			return Area(sq, 0, 100);
		case MatchShape.Package:
			return Area(sq, 1, 1);
		case MatchShape.LittleT:
			area = Area(sq, 1, 0);
			area.AddRange(Area(sq, 0, 1));
			return area;
		case MatchShape.BigT:
			area = Area(sq, 100, 0);
			area.AddRange(Area(sq, 0, 100));
			return area;
		case MatchShape.Bomb:
			if (bombColor < ElementColor.Red || bombColor > ElementColor.Purple)
			{
				List<int> present = new List<int>();
				for (int i = (int)ElementColor.Red; i <= (int)ElementColor.Purple; i++)
				{
					if (colors[i].els.Count != 0)
						present.Add(i);
				}
				if (present.Count == 0)
					return area;
				bombColor = (ElementColor)present[Random.Range(0, present.Count)];
			}
			List<Element> els = new List<Element>(colors[(int)bombColor].els);
			foreach (Element e in els)
				area.Add(e.square);
			fxController.Spawn(4, sq.column, sq.row, Help.getScoreColor(bombColor), els);
			return area;
		}
		return area;
	}

	/// <summary>
	/// The trailing numbers are the squares between the element and each board edge: column 2 of 9
	/// columns gives 6 to one side and 2 to the other.
	/// </summary>
	private void Spawn(MatchShape shape, Element el)
	{
		int c = el.square.column;
		int r = el.square.row;
		Color32 color = Help.getScoreColor(el.listedColor);
		if (shape == MatchShape.HorizontalStripped)
			fxController.Spawn(2, c, r, color, null, LevelConfig.columns - 1 - c, c, 0, 0);
		if (shape == MatchShape.VerticalStripped)
			fxController.Spawn(7, c, r, color, null, 0, 0, LevelConfig.rows - 1 - r, r);
		if (shape == MatchShape.Package)
			fxController.Spawn(1, c, r, color);
		if (shape == MatchShape.LittleT)
			fxController.Spawn(3, c, r, color);
		if (shape == MatchShape.BigT)
			fxController.Spawn(8, c, r, color, null, LevelConfig.columns - 1 - c, c, LevelConfig.rows - 1 - r, r);
	}

	private static bool Stripe(MatchShape shape)
	{
		return shape == MatchShape.HorizontalStripped || shape == MatchShape.VerticalStripped;
	}

	/// <summary>
	/// A lone special element hits its shape's area, minus its own square. A pair is resolved by
	/// the higher shape with the lower one as partner. Two bombs or two BigT hit the whole board.
	/// Package with Package or LittleT hits a 5 by 5 block, and Package with a stripe hits three
	/// rows or columns. Any other pair hits both shapes' own areas, with a bomb taking its
	/// partner's colour. Hit elements get scoreforcombo 200 for Bomb, 400 for BigT, and 1
	/// otherwise.
	/// </summary>
	private void SetOff(DestrEvent de)
	{
		List<Square> area = new List<Square>();
		List<Square> striped = new List<Square>();
		MatchShape shape = de.firstMatch;
		Element el = de.main;
		int scoreforcombo = 1;
		if (de.second == null)
		{
			TasksMinus((int)shape + 5, 0);
			Spawn(shape, el);
			area = ShapeArea(el, shape, ElementColor.None);
			area.RemoveAll(sq => sq == el.square);
			if (Stripe(shape))
				striped.AddRange(area);
		}
		else
		{
			// In the general branch, mainShape (taken from secondMatch) is applied to de.main, and
			// secondShape (from firstMatch) is applied to de.second.
			MatchShape mainShape = de.secondMatch;
			MatchShape secondShape = de.firstMatch;
			shape = mainShape > secondShape ? mainShape : secondShape;
			MatchShape other = mainShape > secondShape ? secondShape : mainShape;
			if (mainShape != MatchShape.None)
				TasksMinus((int)mainShape + 5, 0);
			if (secondShape != MatchShape.None)
				TasksMinus((int)secondShape + 5, 0);
			if (shape == MatchShape.Bomb && other == MatchShape.Bomb)
				area.AddRange(squares);
			else if (shape == MatchShape.Package && (other == MatchShape.Package || other == MatchShape.LittleT))
			{
				el.comboType = other == MatchShape.Package ? ComboType.Package : ComboType.PackageVsLittleT;
				area = Area(el.square, 2, 2);
				fxController.Spawn(5, el.square.column, el.square.row, Help.getScoreColor(el.listedColor));
			}
			else if (shape == MatchShape.Package && (other == MatchShape.HorizontalStripped || other == MatchShape.VerticalStripped))
			{
				bool horizontal = other == MatchShape.HorizontalStripped;
				el.comboType = horizontal ? ComboType.PackageVsHorizontalStripped : ComboType.PackageVsVerticalStripped;
				area = horizontal ? Area(el.square, 100, 1) : Area(el.square, 1, 100);
				striped.AddRange(area);
				fxController.Spawn(horizontal ? 9 : 10, el.square.column, el.square.row, Help.getScoreColor(el.listedColor), null, LevelConfig.columns, LevelConfig.columns, LevelConfig.rows, LevelConfig.rows);
			}
			else if (shape == MatchShape.BigT && other == MatchShape.BigT)
			{
				el.comboType = ComboType.BigTVsBigT;
				area.AddRange(squares);
			}
			else
			{
				Element second = de.second;
				area = ShapeArea(el, mainShape, second.listedColor);
				if (Stripe(mainShape))
					striped.AddRange(area);
				List<Square> secondArea = ShapeArea(second, secondShape, el.listedColor);
				if (Stripe(secondShape))
					striped.AddRange(secondArea);
				area.AddRange(secondArea);
				Spawn(mainShape, el);
				Spawn(secondShape, second);
			}
			if (el.comboType != ComboType.None)
				el.Init(true);
			area.Add(el.square);
		}
		if (shape == MatchShape.Bomb)
			scoreforcombo = 200;
		if (shape == MatchShape.BigT)
			scoreforcombo = 400;
		// Overlapping areas would otherwise call Destr twice on the same square and record a
		// striped element twice.
		Help.RemoveDuplicates(area);
		Help.RemoveDuplicates(striped);
		foreach (Square sq in striped)
		{
			if (sq.element != null)
				stripedElementsDestr.Add(sq.element);
		}
		foreach (Square sq in area)
		{
			if (sq.element != null && sq.element.elementEvent != ElementEvent.OnDestroy)
			{
				sq.element.scoreforcombo = scoreforcombo;
				sq.element.blastHit = 1;
			}
			sq.Destr();
		}
	}

	/// <summary>
	/// Makes up to 100 attempts. Each attempt recolours the plain playable elements, and the first
	/// layout with a possible match restarts the tip timer. If every attempt fails, the last layout
	/// stays and the timer is not restarted.
	/// </summary>
	public void StartShuffle()
	{
		for (int i = 0; i < 100; i++)
		{
			foreach (Square sq in squares)
			{
				if (sq.element != null && sq.element.matchShape == MatchShape.None && sq.element.elementColor >= ElementColor.Red && sq.element.elementColor <= ElementColor.Purple)
					sq.element.elementColor = ElementColor.Random;
			}
			squaresController.RandomElements();
			LevelAi.main.FindAllPosibleMatches();
			if (LevelAi.main.tips.Count != 0)
			{
				LevelAi.main.StartTimer();
				return;
			}
		}
	}

	/// <summary>
	/// The best score is stored in PlayerPrefs under "Level_" plus the level id, and it is only
	/// ever raised. The next level's map icon moves only if that level has no best score yet. When
	/// no best score was stored before, winning a chapter's level 15 shows the recipe popup instead
	/// of the win popup.
	/// </summary>
	private void Win()
	{
		DragBlocked = true;
		bool recipe = false;
		if (MapLevelsController.main != null)
		{
			int id = GlobalConfig.lastLevelId;
			int best = PlayerPrefs.GetInt("Level_" + id, 0);
			if (score > best)
				PlayerPrefs.SetInt("Level_" + id, score);
			MapLevelsController.main.mapLevels[id].bestScore = PlayerPrefs.GetInt("Level_" + id, 0);
			MapLevelsController.main.Init();
			if (id + 1 < MapLevelsController.main.mapLevels.Count && MapLevelsController.main.mapLevels[id + 1].bestScore == 0)
				MapLevelsController.main.iconMovement.MoveIcon(id + 1);
			recipe = best == 0 && GlobalConfig.currentLevel.level == 15;
		}
		boyController.Happy();
		if (recipe)
			reciepeUnlockPopUp.Init(GlobalConfig.currentLevel.chapter);
		else
			winPopUp.Show();
	}

	private void OutOfMoves()
	{
		boyController.Sad();
		outOfMovesPopUp.ShowScreen();
	}
}
