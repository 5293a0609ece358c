/*
 * Represents one board cell with its coordinates, neighbors, the element it holds and two
 * obstacles: obstacleDown beneath the element and obstacleTop above it. Init reads this cell's
 * level config and needs LevelController.main.squares filled first, because neighbor lookups index
 * that list. FallOut, CheckFalling and the diagonal Move methods hand elements between squares
 * before animating them; CanGen and AddElementWeight count same-color runs to judge a color; Destr
 * and the neighbor helpers route each hit to the top obstacle, the element and the obstacles next
 * to a match.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Square : MonoBehaviour
{
	public void Init()
	{
		this.squareNeighbor.left = this.GetNeighborLeft();
		this.squareNeighbor.right = this.GetNeighborRight();
		this.squareNeighbor.top = this.GetNeighborTop();
		this.squareNeighbor.down = this.GetNeighborDown();
		this.squareNeighbor.lefttop = this.GetNeighborLeftTop();
		this.squareNeighbor.righttop = this.GetNeighborRightTop();
		this.obstacleTop.score = 0;
		this.obstacleTop.lastObstacleType = ObstacleType.None;
		this.obstacleTop.scoreLabel.gameObject.SetActive(false);
		this.obstacleTop.scoreLabel.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
		// Config arrays are row-major: cell (2,1) on an 8-column board reads index 2 + 1*8 = 10.
		this.obstacleDown.obstacleType = (ObstacleType)Enum.Parse(typeof(ObstacleType), LevelConfig.obstacleTypesDown[this.column + this.row * LevelConfig.columns]);
		this.obstacleDown.Init();
		this.obstacleTop.obstacleType = (ObstacleType)Enum.Parse(typeof(ObstacleType), LevelConfig.obstacleTypesTop[this.column + this.row * LevelConfig.columns]);
		// Multilayer types start with five hits and every other type with 0, which sends them
		// straight to the final-hit branch of Obstacle.Destr.
		if (this.obstacleTop.obstacleType == ObstacleType.MultilayerZephyr || this.obstacleTop.obstacleType == ObstacleType.MultilayerRestorZephyr)
		{
			this.obstacleTop.hp = 5;
		}
		else
		{
			this.obstacleTop.hp = 0;
		}
		this.obstacleTop.Init();
		// Restoring obstacles join the per-turn list with a fresh counter.
		if (this.obstacleTop.obstacleType == ObstacleType.MultilayerRestorZephyr)
		{
			this.obstacleTop.turnsWithoutHit = 0;
			this.obstacleTop.hitThisTurn = false;
			LevelController.main.multilayerRestorZephyr.Add(this.obstacleTop);
		}
		// Only spawnable cells get an element; color and shape come from config, and a color of
		// Random is replaced later by SquaresController.RandomElements.
		if (!this.CantSpawn())
		{
			PoolObject poolObject = PoolObjects.main.GetPoolObject();
			poolObject.Instatiate(Help.getLocalPosition(this.column, this.row));
			this.element = poolObject.element;
			this.element.elementColor = (ElementColor)Enum.Parse(typeof(ElementColor), LevelConfig.elementColors[Help.getXY(this.column, this.row)]);
			this.element.matchShape = (MatchShape)Enum.Parse(typeof(MatchShape), LevelConfig.matchShapes[Help.getXY(this.column, this.row)]);
			this.element.square = this;
			this.element.Move(base.transform.localPosition, 0, 0, "EndMove", false);
			this.element.Init(false);
		}
	}

	/// <summary>
	/// Takes a pooled element and picks its start. A falling element starts startspawn rows above
	/// the board top in this column, so 9 rows and startspawn 2 give row 11. A non-falling element
	/// with startspawn 0 sits in place and is already active. Any other element starts startspawn
	/// rows above this cell.
	/// </summary>
	public Element GenElement(bool falling = true, int startspawn = 0)
	{
		PoolObject poolObject = PoolObjects.main.GetPoolObject();
		poolObject.Instatiate(Help.getLocalPosition(this.column, this.row));
		this.element = poolObject.element;
		this.element.square = this;
		if (falling)
		{
			this.element.poolObject.transform.localPosition = Help.getLocalPosition(this.column, LevelConfig.rows + startspawn);
		}
		else if (startspawn == 0)
		{
			this.element.poolObject.transform.localPosition = Help.getLocalPosition(this.column, this.row);
			this.element.elementEvent = ElementEvent.OnActive;
		}
		else
		{
			this.element.poolObject.transform.localPosition = Help.getLocalPosition(this.column, this.row + startspawn);
		}
		return this.element;
	}

	public void FallOut()
	{
		// Scans upward from this row and asks the first element found to consider falling here. A
		// blocked square not of type Empty stops the scan, while Empty squares are passed over, so
		// elements drop through those holes.
		if (this.element == null && !this.CantMove())
		{
			for (int i = this.row; i < LevelConfig.rows; i++)
			{
				if (LevelController.main.squares[Help.getXY(this.column, i)].CantMove() && !LevelController.main.squares[Help.getXY(this.column, i)].IsEmpty())
				{
					break;
				}
				if (LevelController.main.squares[Help.getXY(this.column, i)].element != null)
				{
					LevelController.main.squares[Help.getXY(this.column, i)].element.CheckNeedToFall(this);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Animates this element falling past Empty holes up to t rows above. Each hole gets a
	/// temporary copy with the element's look and current position, which falls into the hole and
	/// is then removed, while the real element jumps to that hole. The loop runs downward, so the
	/// element ends at the lowest hole and then falls from there into this cell.
	/// </summary>
	public void CheckFalling(int t)
	{
		int n = -1;
		int delay = 0;
		for (int i = this.row + t; i > this.row; i--)
		{
			if (i < LevelConfig.rows)
			{
				Square square = LevelController.main.squares[Help.getXY(this.column, i)];
				if (square.IsEmpty())
				{
					square.GenElement(false, 0);
					square.element.poolObject.transform.localPosition = this.element.poolObject.transform.localPosition;
					square.element.elementColor = this.element.elementColor;
					square.element.matchShape = this.element.matchShape;
					square.element.comboType = this.element.comboType;
					square.element.Init(false);
					this.element.poolObject.transform.localPosition = square.transform.localPosition;
					// Converts local y to a row index, taking rows as centred on zero, then
					// subtracts the target row to get rows to fall: with 9 rows of height 1, y 2
					// gives (2 + 4.5 - 0.5) / 1 = row 6, so a hole at row 4 gets n = 2.
					n = (int)((square.element.poolObject.transform.localPosition.y + LevelConfig.rows * LevelConfig.squareSize.y / 2f - LevelConfig.squareSize.y / 2f) / LevelConfig.squareSize.y - square.row);
					square.element.Move(square.transform.localPosition, n, delay, "EndFallingAndRemove", false);
					// Each later copy waits for the earlier ones, adding its fall distance less
					// one to the delay.
					delay += (int)((square.element.poolObject.transform.localPosition.y + LevelConfig.rows * LevelConfig.squareSize.y / 2f - LevelConfig.squareSize.y / 2f) / LevelConfig.squareSize.y - square.row) - 1;
					square.element = null;
				}
			}
		}
		n = (int)((this.element.poolObject.transform.localPosition.y + LevelConfig.rows * LevelConfig.squareSize.y / 2f - LevelConfig.squareSize.y / 2f) / LevelConfig.squareSize.y - this.element.square.row);
		this.element.Move(this.element.square.transform.localPosition, n, delay, "EndMove", false);
	}

	/// <summary>
	/// Tries a color on this square's element and rejects it when a run weight is too high, either
	/// along its own row or column or crossing through a run partner. The tried color stays on the
	/// element even when false is returned.
	/// </summary>
	public bool CanGen(int elcolor)
	{
		this.element.elementColor = (ElementColor)elcolor;
		this.AddElementWeight();
		if (this.element.elementWeight.weightHorizontal > 4)
		{
			return false;
		}
		foreach (Element element in this.element.elementWeight.getHorizontal)
		{
			element.square.AddElementWeight();
			if (element.elementWeight.weightVertical > 1)
			{
				return false;
			}
		}
		if (this.element.elementWeight.weightVertical > 4)
		{
			return false;
		}
		foreach (Element element2 in this.element.elementWeight.getVertical)
		{
			element2.square.AddElementWeight();
			if (element2.elementWeight.weightHorizontal > 1)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Rebuilds the weight from scratch, collecting the unbroken runs of same-color elements in
	/// four directions and stopping at the first different value; DontMatch and BlackGrille
	/// elements get empty runs. For example, red at column 2, red at 3 and 4, and green at 5 puts
	/// two elements on the right.
	/// </summary>
	public void AddElementWeight()
	{
		this.element.elementWeight = new ElementWeight();
		if (this.element.elementColor == ElementColor.DontMatch || this.element.elementColor == ElementColor.BlackGrille)
		{
			return;
		}
		for (int i = this.column + 1; i < LevelConfig.columns; i++)
		{
			if (LevelController.main.squares[Help.getXY(i, this.row)].getColor() == this.element.square.getColor())
			{
				this.element.elementWeight.right.Add(LevelController.main.squares[Help.getXY(i, this.row)].element);
			}
			else
			{
				break;
			}
		}
		for (int j = this.column - 1; j >= 0; j--)
		{
			if (LevelController.main.squares[Help.getXY(j, this.row)].getColor() == this.element.square.getColor())
			{
				this.element.elementWeight.left.Add(LevelController.main.squares[Help.getXY(j, this.row)].element);
			}
			else
			{
				break;
			}
		}
		for (int k = this.row + 1; k < LevelConfig.rows; k++)
		{
			if (LevelController.main.squares[Help.getXY(this.column, k)].getColor() == this.element.square.getColor())
			{
				this.element.elementWeight.top.Add(LevelController.main.squares[Help.getXY(this.column, k)].element);
			}
			else
			{
				break;
			}
		}
		for (int l = this.row - 1; l >= 0; l--)
		{
			if (LevelController.main.squares[Help.getXY(this.column, l)].getColor() == this.element.square.getColor())
			{
				this.element.elementWeight.down.Add(LevelController.main.squares[Help.getXY(this.column, l)].element);
			}
			else
			{
				break;
			}
		}
	}

	/// <summary>
	/// Takes the upper-left element if it exists and is not moving, and if both cells are movable;
	/// it is handed to this square, moved down one row, and the source is cleared. Otherwise
	/// returns false with no changes.
	/// </summary>
	public bool MoveFromLeftTop()
	{
		if (this.squareNeighbor.lefttop.element == null)
		{
			return false;
		}
		if (this.squareNeighbor.lefttop.element.elementEvent == ElementEvent.OnMovement)
		{
			return false;
		}
		if (this.squareNeighbor.lefttop.CantMove() || this.CantMove())
		{
			return false;
		}
		this.element = this.squareNeighbor.lefttop.element;
		this.element.square = this;
		this.element.Move(base.transform.localPosition, 1, 0, "EndMove", true);
		this.squareNeighbor.lefttop.element = null;
		return true;
	}

	public bool MoveFromRightTop()
	{
		if (this.squareNeighbor.righttop.element == null)
		{
			return false;
		}
		if (this.squareNeighbor.righttop.element.elementEvent == ElementEvent.OnMovement)
		{
			return false;
		}
		if (this.squareNeighbor.righttop.CantMove() || this.CantMove())
		{
			return false;
		}
		this.element = this.squareNeighbor.righttop.element;
		this.element.square = this;
		this.element.Move(base.transform.localPosition, 1, 0, "EndMove", true);
		this.squareNeighbor.righttop.element = null;
		return true;
	}

	/// <summary>
	/// Hits this cell; obstacle true limits the hit to obstacles. Returns true only when a plain,
	/// non-combo element that is not BlackGrille is destroyed.
	/// </summary>
	public bool Destr(bool obstacle = false, bool task = true)
	{
		// A queued striped element is consumed from the list and, on a full hit, costs the top
		// obstacle one extra hit: hp 5 drops to 3, while a one-hit obstacle is removed by the
		// first hit, so the element is destroyed in the same call.
		if (this.element != null && LevelController.main.stripedElementsDestr.Count != 0 && LevelController.main.stripedElementsDestr.Contains(this.element))
		{
			if (!obstacle)
			{
				this.obstacleTop.Destr();
			}
			LevelController.main.stripedElementsDestr.Remove(this.element);
		}
		// A remaining top obstacle shields the element, and only the obstacle is hit.
		if (this.obstacleTop.obstacleType != ObstacleType.None)
		{
			this.obstacleTop.Destr();
		}
		else if (!obstacle && this.element != null && this.element.elementEvent != ElementEvent.OnDestroy)
		{
			if (this.element.elementColor != ElementColor.BlackGrille)
			{
				this.obstacleDown.Destr();
			}
			this.element.elementEvent = ElementEvent.OnDestroy;
			this.element.Destr(task);
			if (this.element.comboType == ComboType.None && this.element.elementColor != ElementColor.BlackGrille)
			{
				return true;
			}
		}
		return false;
	}

	public void DestrChocolate()
	{
		this.CheckChocolate(this.squareNeighbor.left);
		this.CheckChocolate(this.squareNeighbor.right);
		this.CheckChocolate(this.squareNeighbor.down);
		this.CheckChocolate(this.squareNeighbor.top);
	}

	public void CheckChocolate(Square sq)
	{
		if (sq != null && sq.obstacleTop.obstacleType == ObstacleType.Chocolate)
		{
			sq.obstacleTop.Destr();
		}
	}

	/// <summary>
	/// Collects the orthogonal neighbors that are not in s; at the board edge the missing neighbor
	/// is null and is still added unless s holds null.
	/// </summary>
	public List<Square> PrepareMatchObstacle(List<Square> s)
	{
		List<Square> list = new List<Square>();
		if (!s.Contains(this.squareNeighbor.left))
		{
			list.Add(this.squareNeighbor.left);
		}
		if (!s.Contains(this.squareNeighbor.right))
		{
			list.Add(this.squareNeighbor.right);
		}
		if (!s.Contains(this.squareNeighbor.down))
		{
			list.Add(this.squareNeighbor.down);
		}
		if (!s.Contains(this.squareNeighbor.top))
		{
			list.Add(this.squareNeighbor.top);
		}
		return list;
	}

	/// <summary>
	/// Uses the same selection as PrepareMatchObstacle and also hits each chosen neighbor through
	/// CheckNearObstacle.
	/// </summary>
	public List<Square> DestrMatchObstacle(List<Element> elements, List<Square> s)
	{
		List<Square> list = new List<Square>();
		if (!s.Contains(this.squareNeighbor.left))
		{
			list.Add(this.squareNeighbor.left);
			this.CheckNearObstacle(this.squareNeighbor.left, elements);
		}
		if (!s.Contains(this.squareNeighbor.right))
		{
			list.Add(this.squareNeighbor.right);
			this.CheckNearObstacle(this.squareNeighbor.right, elements);
		}
		if (!s.Contains(this.squareNeighbor.down))
		{
			list.Add(this.squareNeighbor.down);
			this.CheckNearObstacle(this.squareNeighbor.down, elements);
		}
		if (!s.Contains(this.squareNeighbor.top))
		{
			list.Add(this.squareNeighbor.top);
			this.CheckNearObstacle(this.squareNeighbor.top, elements);
		}
		return list;
	}

	/// <summary>
	/// A neighbor with a near-hittable top obstacle takes an obstacle-only hit unless its element
	/// is in the match; a neighbor holding a BlackGrille element is then destroyed outright.
	/// </summary>
	public void CheckNearObstacle(Square sq, List<Element> elements)
	{
		if (sq != null)
		{
			if (sq.CanNearTake())
			{
				if (sq.element != null)
				{
					if (!elements.Contains(sq.element))
					{
						sq.Destr(true, true);
					}
				}
				else
				{
					sq.Destr(true, true);
				}
			}
			if (sq.element != null && sq.element.elementColor == ElementColor.BlackGrille)
			{
				sq.Destr(false, true);
			}
		}
	}

	/// <summary>
	/// Returns 9 for a cell with no element or a BigT element, so such cells compare equal; as a
	/// side effect it also renames the element's object to column,row.
	/// </summary>
	public int getColor()
	{
		if (this.element == null)
		{
			return 9;
		}
		if (this.element.matchShape == MatchShape.BigT)
		{
			return 9;
		}
		this.element.name = this.column + "," + this.row;
		return (int)this.element.elementColor;
	}

	/// <summary>
	/// Diagonal and orthogonal neighbor lookups return null past any board edge.
	/// </summary>
	public Square GetNeighborLeftTop()
	{
		if (this.column == 0 || this.row + 1 >= LevelConfig.rows)
		{
			return null;
		}
		return LevelController.main.squares[Help.getXY(this.column - 1, this.row + 1)];
	}

	public Square GetNeighborRightTop()
	{
		if (this.column + 1 >= LevelConfig.columns || this.row + 1 >= LevelConfig.rows)
		{
			return null;
		}
		return LevelController.main.squares[Help.getXY(this.column + 1, this.row + 1)];
	}

	public Square GetNeighborLeftDown()
	{
		if (this.column == 0 || this.row == 0)
		{
			return null;
		}
		return LevelController.main.squares[Help.getXY(this.column - 1, this.row - 1)];
	}

	public Square GetNeighborRightDown()
	{
		if (this.column + 1 >= LevelConfig.columns || this.row == 0)
		{
			return null;
		}
		return LevelController.main.squares[Help.getXY(this.column + 1, this.row - 1)];
	}

	public Square GetNeighborLeft()
	{
		if (this.column == 0)
		{
			return null;
		}
		return LevelController.main.squares[Help.getXY(this.column - 1, this.row)];
	}

	public Square GetNeighborRight()
	{
		if (this.column >= LevelConfig.columns - 1)
		{
			return null;
		}
		return LevelController.main.squares[Help.getXY(this.column + 1, this.row)];
	}

	public Square GetNeighborDown()
	{
		if (this.row == 0)
		{
			return null;
		}
		return LevelController.main.squares[Help.getXY(this.column, this.row - 1)];
	}

	public Square GetNeighborTop()
	{
		if (this.row >= LevelConfig.rows - 1)
		{
			return null;
		}
		return LevelController.main.squares[Help.getXY(this.column, this.row + 1)];
	}

	public bool IsEmpty()
	{
		return this.squareType == SquareType.Empty;
	}

	public bool CantMove()
	{
		// Any top obstacle or a square type other than None pins the cell.
		return this.obstacleTop.obstacleType != ObstacleType.None || this.squareType != SquareType.None;
	}

	public bool CantSpawn()
	{
		// A top obstacle outside the zephyr kinds and Chocolate still allows a spawned element.
		return this.squareType != SquareType.None || this.obstacleTop.obstacleType == ObstacleType.Zephyr || this.obstacleTop.obstacleType == ObstacleType.Chocolate || this.obstacleTop.obstacleType == ObstacleType.MultilayerZephyr || this.obstacleTop.obstacleType == ObstacleType.MultilayerRestorZephyr;
	}

	public bool CanNearTake()
	{
		// Types that a match next to the cell can hit; Jelly and Clamp are not among them.
		return this.obstacleTop.obstacleType == ObstacleType.Marmalade || this.obstacleTop.obstacleType == ObstacleType.Zephyr || this.obstacleTop.obstacleType == ObstacleType.Chocolate || this.obstacleTop.obstacleType == ObstacleType.MultilayerZephyr || this.obstacleTop.obstacleType == ObstacleType.MultilayerRestorZephyr;
	}

	public bool CheckNearChocolate()
	{
		if (this.squareNeighbor.left != null && this.squareNeighbor.left.obstacleTop.obstacleType == ObstacleType.Chocolate)
		{
			return true;
		}
		if (this.squareNeighbor.right != null && this.squareNeighbor.right.obstacleTop.obstacleType == ObstacleType.Chocolate)
		{
			return true;
		}
		if (this.squareNeighbor.down != null && this.squareNeighbor.down.obstacleTop.obstacleType == ObstacleType.Chocolate)
		{
			return true;
		}
		return this.squareNeighbor.top != null && this.squareNeighbor.top.obstacleTop.obstacleType == ObstacleType.Chocolate;
	}

	public int column;

	public int row;

	public SquareNeighbor squareNeighbor;

	public UISprite spr;

	public Obstacle obstacleDown;

	public Obstacle obstacleTop;

	public Element element;

	public SquareType squareType;

	public ScoreLabel scoreLabel;
}
