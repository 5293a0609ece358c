/*
 * Builds and tears down the board for a level. Init moves squares from the idle pool into
 * activeSquares row by row and publishes them as LevelController.main.squares. Only after that
 * does it run each Square.Init, because neighbor lookups index that list. RandomElements then
 * fills the cells still marked Random, and Clear returns every square to the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SquaresController : MonoBehaviour
{
	public void Init()
	{
		// Reset before the squares initialize, because Square.Init registers restoring obstacles
		// here.
		LevelController.main.multilayerRestorZephyr = new List<Obstacle>();
		for (int i = 0; i < LevelConfig.rows; i++)
		{
			for (int j = 0; j < LevelConfig.columns; j++)
			{
				// Takes from the front of the idle pool, which must hold at least rows times
				// columns squares.
				Square square = this.squares[0];
				this.squares.Remove(square);
				this.activeSquares.Add(square);
				square.gameObject.SetActive(true);
				square.transform.localPosition = Help.getLocalPosition(j, i);
				square.column = j;
				square.row = i;
				square.name = j + "," + i;
				square.squareType = (SquareType)Enum.Parse(typeof(SquareType), LevelConfig.squareTypes[square.column + square.row * LevelConfig.columns]);
				// Checkerboard backdrop: only even-sum cells of type None keep their sprite, so
				// (0,0) is shown and (1,0) hidden.
				if ((j + i) % 2 == 1 || square.squareType != SquareType.None)
				{
					square.spr.enabled = false;
				}
				else
				{
					square.spr.enabled = true;
				}
			}
		}
		LevelController.main.squares = new List<Square>();
		LevelController.main.squares.AddRange(this.activeSquares);
		foreach (Square square2 in this.activeSquares)
		{
			square2.Init();
		}
		this.RandomElements();
		Debug.Log("EndInit");
		this.borderController.Init();
	}

	/// <summary>
	/// Gives each cell still holding Random a color from Red up to enableColors, exclusive. The
	/// nested do-while loops redraw while two same-color cells lie left, right, below or above, or
	/// one lies on each side across or along. Any failing test redraws and reruns every inner test,
	/// so the final color passes all six at once.
	/// </summary>
	public void RandomElements()
	{
		for (int i = 0; i < LevelConfig.columns; i++)
		{
			for (int j = 0; j < LevelConfig.rows; j++)
			{
				int color = (int)ElementColor.Random;
				if (this.activeSquares[Help.getXY(i, j)].getColor() == (int)ElementColor.Random)
				{
					do
					{
						do
						{
							do
							{
								do
								{
									do
									{
										do
										{
											color = UnityEngine.Random.Range((int)ElementColor.Red, LevelConfig.enableColors);
										}
										while (i >= 2 && this.activeSquares[Help.getXY(i - 1, j)].getColor() == color && this.activeSquares[Help.getXY(i - 2, j)].getColor() == color);
									}
									while (i >= 1 && i < LevelConfig.columns - 1 && this.activeSquares[Help.getXY(i + 1, j)].getColor() == color && this.activeSquares[Help.getXY(i - 1, j)].getColor() == color);
								}
								while (i < LevelConfig.columns - 2 && this.activeSquares[Help.getXY(i + 1, j)].getColor() == color && this.activeSquares[Help.getXY(i + 2, j)].getColor() == color);
							}
							while (j >= 2 && this.activeSquares[Help.getXY(i, j - 1)].getColor() == color && this.activeSquares[Help.getXY(i, j - 2)].getColor() == color);
						}
						while (j >= 1 && j < LevelConfig.rows - 1 && this.activeSquares[Help.getXY(i, j - 1)].getColor() == color && this.activeSquares[Help.getXY(i, j + 1)].getColor() == color);
					}
					while (j < LevelConfig.rows - 2 && this.activeSquares[Help.getXY(i, j + 1)].getColor() == color && this.activeSquares[Help.getXY(i, j + 2)].getColor() == color);
					this.activeSquares[Help.getXY(i, j)].element.elementColor = (ElementColor)color;
					this.activeSquares[Help.getXY(i, j)].element.Init(false);
				}
			}
		}
		Debug.Log("Random");
	}

	/// <summary>
	/// Detaches the elements and returns every active square to the idle pool, then hides the
	/// borders.
	/// </summary>
	public void Clear()
	{
		foreach (Square square in this.activeSquares)
		{
			square.element = null;
			square.gameObject.SetActive(false);
		}
		this.squares.AddRange(this.activeSquares);
		this.activeSquares = new List<Square>();
		this.borderController.Hide(true);
	}

	public List<Square> squares;

	public List<Square> activeSquares;

	public BorderController borderController;
}
