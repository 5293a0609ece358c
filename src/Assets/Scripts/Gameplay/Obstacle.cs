/*
 * Turns hits on a board obstacle into hit points, visuals, score and level-task updates. Destr is
 * the single hit path: it lowers hp, or on the last hit plays the type's effect, reports a task,
 * resets the type to None and reruns Init so the sprite and layers follow the new state. Points
 * from a hit are parked on the cell's element, or on this obstacle when the cell has none, and a
 * short coroutine then shows and clears them. Release is the tongs booster entry, and
 * CheckMultilayerRestorZephyr is called once per turn to regrow restoring obstacles that were not
 * hit.
 */
using System.Collections;
using System.Collections.Generic;
using DevToDev;
using UnityEngine;

public class Obstacle : MonoBehaviour
{
	/// <summary>
	/// Shows the sprite only while a type is set, always asking Help for the first sprite variant,
	/// then rebuilds layer visibility from hp.
	/// </summary>
	public void Init()
	{
		if (this.obstacleType != ObstacleType.None)
		{
			this.spr.enabled = true;
			this.spr.spriteName = Help.ChangeObstacleSprite(this.obstacleType, 0);
		}
		else
		{
			this.spr.enabled = false;
		}
		this.MultilayerInit();
	}

	/// <summary>
	/// Layer i is shown while i &lt;= hp - 2, so hp 5 shows layers 0 to 3, hp 2 shows only layer 0,
	/// and hp 1 or 0 hides all. Layer 0 keeps its sprite; higher layers of the plain multilayer
	/// kind get a numbered name, so layer 2 becomes MultilayerZephyr_4.
	/// </summary>
	public void MultilayerInit()
	{
		for (int i = 0; i < this.layers.Count; i++)
		{
			if (i <= this.hp - 2)
			{
				if (i != 0)
				{
					this.layers[i].spriteName = ((this.obstacleType != ObstacleType.MultilayerRestorZephyr) ? ("MultilayerZephyr_" + (i + 2)) : "MultilayerRestorZephyr");
				}
				this.layers[i].gameObject.SetActive(true);
			}
			else
			{
				this.layers[i].gameObject.SetActive(false);
			}
		}
	}

	public void Release()
	{
		// Ignored while dragging is blocked; the tongs branch sets that block itself, so further
		// taps do nothing until it is cleared.
		if (LevelController.main.dragBlocked)
		{
			return;
		}
		if (LevelController.main.teeth)
		{
			CustomEventParams customEventParams = new CustomEventParams();
			customEventParams.AddParam("Booster_Name", "Tongs");
			// Flattens chapter and level at 15 levels per chapter: chapter 2, level 3 reports 18.
			customEventParams.AddParam("Level", (GlobalConfig.currentLevel.chapter - 1) * 15 + GlobalConfig.currentLevel.level);
			Analytics.CustomEvent("Booster_Used", customEventParams);
			GlobalConfig.booster(4, -1);
			LevelController.main.DragBlocked = true;
			BoosterController.main.Potholder(this.square.column, this.square.row);
			base.StartCoroutine(this.Potholder());
		}
	}

	/// <summary>
	/// Spaces the hit 0.87 s after the BoosterController call, then waits 0.34 s more before
	/// matching restarts.
	/// </summary>
	private IEnumerator Potholder()
	{
		yield return new WaitForSeconds(0.87f);
		this.Destr();
		yield return new WaitForSeconds(0.34f);
		LevelController.main.StartMatch(false);
		yield break;
	}

	public void Destr()
	{
		if (this.obstacleType == ObstacleType.None)
		{
			return;
		}
		// Marks the hit so the next CheckMultilayerRestorZephyr resets the regrowth counter
		// instead of counting this turn.
		if (this.obstacleType == ObstacleType.MultilayerRestorZephyr)
		{
			this.hitThisTurn = true;
		}
		if (this.obstacleType == ObstacleType.Chocolate)
		{
			LevelAi.main.lastDestroyChocolate = -1;
		}
		// Square.Init gives multilayer types hp 5 and other types hp 0, so in this branch a
		// multilayer obstacle loses one layer per hit.
		if (this.hp > 1)
		{
			SoundController.main.Init(8);
			LevelController.main.fxController.Spawn(17, this.square.column, this.square.row, Help.getScoreColor(ElementColor.BlackGrille), null, 0, 0, 0, 0);
			this.hp--;
			// The element's pending score is used when an element sits on the cell, otherwise this
			// obstacle's own score; Score displays whichever was filled.
			if (this.square.element != null)
			{
				this.square.element.obstacleScore += Help.getObstacleScore(this.obstacleType, this.hp);
			}
			else
			{
				this.score += Help.getObstacleScore(this.obstacleType, this.hp);
			}
			this.Init();
			base.StartCoroutine(this.Score());
		}
		else
		{
			this.hp = 0;
			// obstacleType is reset to None below, so the destroyed type is kept here.
			this.lastObstacleType = this.obstacleType;
			if (this.square.element != null)
			{
				this.square.element.obstacleScore += Help.getObstacleScore(this.obstacleType, this.hp);
			}
			else
			{
				this.score += Help.getObstacleScore(this.obstacleType, this.hp);
			}
			// Each type plays its own sound and effect; Jelly, Chocolate, Zephyr and both
			// multilayer kinds also count down a level task.
			if (this.obstacleType == ObstacleType.Jelly)
			{
				SoundController.main.Init(7);
				LevelController.main.fxController.Spawn(15, this.square.column, this.square.row, Help.getScoreColor(ElementColor.BlackGrille), null, 0, 0, 0, 0);
				LevelController.main.TasksMinus(13, 0);
			}
			if (this.obstacleType == ObstacleType.Marmalade)
			{
				SoundController.main.Init(10);
				LevelController.main.fxController.Spawn(13, this.square.column, this.square.row, Help.getScoreColor(ElementColor.BlackGrille), null, 0, 0, 0, 0);
			}
			if (this.obstacleType == ObstacleType.Clamp)
			{
				SoundController.main.Init(11);
				LevelController.main.fxController.Spawn(14, this.square.column, this.square.row, Help.getScoreColor(ElementColor.BlackGrille), null, 0, 0, 0, 0);
			}
			if (this.obstacleType == ObstacleType.Chocolate)
			{
				LevelController.main.fxController.Spawn(12, this.square.column, this.square.row, Help.getScoreColor(ElementColor.BlackGrille), null, 0, 0, 0, 0);
				LevelController.main.TasksMinus(14, 0);
			}
			if (this.obstacleType == ObstacleType.Zephyr)
			{
				SoundController.main.Init(8);
				LevelController.main.fxController.Spawn(16, this.square.column, this.square.row, Help.getScoreColor(ElementColor.BlackGrille), null, 0, 0, 0, 0);
				LevelController.main.TasksMinus(15, 0);
			}
			if (this.obstacleType == ObstacleType.MultilayerZephyr && this.hp == 0)
			{
				SoundController.main.Init(8);
				LevelController.main.fxController.Spawn(17, this.square.column, this.square.row, Help.getScoreColor(ElementColor.BlackGrille), null, 0, 0, 0, 0);
				LevelController.main.TasksMinus(16, 0);
			}
			if (this.obstacleType == ObstacleType.MultilayerRestorZephyr && this.hp == 0)
			{
				SoundController.main.Init(8);
				LevelController.main.fxController.Spawn(17, this.square.column, this.square.row, Help.getScoreColor(ElementColor.BlackGrille), null, 0, 0, 0, 0);
				LevelController.main.TasksMinus(17, 0);
				// A destroyed restoring obstacle leaves the per-turn list, so it can no longer
				// regrow.
				LevelController.main.multilayerRestorZephyr.Remove(this);
			}
			// With the type None and hp 0, Init hides the sprite and every layer.
			this.obstacleType = ObstacleType.None;
			this.Init();
			base.StartCoroutine(this.Score());
		}
	}

	/// <summary>
	/// After 0.17 s shows the pooled points on the element's label in its color, or on this
	/// obstacle's label in white, then zeroes them. An element already being destroyed is skipped
	/// and its obstacleScore is left as it is.
	/// </summary>
	private IEnumerator Score()
	{
		yield return new WaitForSeconds(0.17f);
		if (this.square.element != null)
		{
			if (this.square.element.elementEvent != ElementEvent.OnDestroy)
			{
				this.square.element.scoreLabel.Init(this.square.element.obstacleScore, Help.getScoreColor(this.square.element.elementColor));
				this.square.element.obstacleScore = 0;
			}
		}
		else
		{
			this.scoreLabel.Init(this.score, Color.white);
			this.score = 0;
		}
		yield break;
	}

	/// <summary>
	/// True only for an ordinary playable cell: square type None, an element present, no obstacle
	/// of its own, and with hardcheck an element that is neither Bomb nor BigT.
	/// </summary>
	public bool CheckObstacleNone(bool hardcheck = false)
	{
		if (this.square.squareType != SquareType.None)
		{
			return false;
		}
		if (this.square.element == null)
		{
			return false;
		}
		if (hardcheck && (this.square.element.matchShape == MatchShape.Bomb || this.square.element.matchShape == MatchShape.BigT))
		{
			return false;
		}
		if (this.obstacleType == ObstacleType.None)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// A hit turn resets the counter; the fourth unhit turn in a row adds one hp, up to 5, and
	/// refreshes the visuals, so hp 3 left alone for four turns becomes hp 4 and shows layers 0 to
	/// 2.
	/// </summary>
	public void CheckMultilayerRestorZephyr()
	{
		if (this.hitThisTurn)
		{
			this.turnsWithoutHit = 0;
			this.hitThisTurn = false;
			return;
		}
		this.turnsWithoutHit++;
		if (this.turnsWithoutHit == 4)
		{
			this.turnsWithoutHit = 0;
			if (this.hp != 5)
			{
				this.hp++;
			}
			this.Init();
		}
	}

	public ObstacleType obstacleType;

	public ObstacleType lastObstacleType;

	public Square square;

	public ScoreLabel scoreLabel;

	public int score;

	/// <summary>
	/// Remaining hits; for multilayer types, visible layers are hp - 1.
	/// </summary>
	public int hp;

	public UISprite spr;

	public List<UISprite> layers;

	public int turnsWithoutHit;

	public bool hitThisTurn;
}
