/*
 * Static store of the current level's settings: board size, colours, moves, star scores, per-cell
 * lists and tasks. The host reads its columns and rows.
 */
using UnityEngine;
using System.Collections.Generic;

public static class LevelConfig
{
	public static int columns;
	public static int rows;
	public static Vector2 squareSize;
	public static int enableColors;
	public static int turns;
	public static int oneStarScore;
	public static int twoStarsScore;
	public static int threeStarsScore;
	public static List<string> elementColors;
	public static List<string> matchShapes;
	public static List<string> squareTypes;
	public static List<string> obstacleTypesDown;
	public static List<string> obstacleTypesTop;
	public static List<Task> tasks;
}
