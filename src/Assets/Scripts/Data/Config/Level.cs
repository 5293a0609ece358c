/*
 * Serializable level configuration. Level holds identity and flags and wraps a Data object. Data
 * holds board size, turn limit, star score thresholds, string lists per layer and the Task goals.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Level  {
	public string name;
	public int level;
	public int chapter;
	public Data data;
	public bool isRemoved;
	public bool isSandbox;
	public int id;
}

[System.Serializable]
public class Data  {
	public int turns;
	public int rows;
	public int columns;
	public int enableColors;
	public Vector2 squareSize;

	public List<string> elementColors;
	public List<string> matchShapes;
	public List<string> squareTypes;
	public List<string> obstacleTypesDown;
	public List<string> obstacleTypesTop;

	public List<Task> tasks;

	public int oneStarScore;
	public int twoStarsScore;
	public int threeStarsScore;

	public bool withIngridient;

	/// <summary>
	/// Every list starts empty, so a new Data has no colors, shapes, squares, obstacles or tasks,
	/// and its lists are not null.
	/// </summary>
	public Data(){
		elementColors = new List<string>();
		matchShapes = new List<string>();
		squareTypes = new List<string>();
		obstacleTypesDown = new List<string>();
		obstacleTypesTop = new List<string>();

		tasks = new List<Task>();
	}
}

[System.Serializable]
public class Task{
	public WinRule winRule;
	public ElementColor elementColor;
	public MatchShape matchShape;
	public int count;
}
