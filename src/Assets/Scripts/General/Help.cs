/*
 * Static helpers for the match board: grid-to-position and index math, sprite names built from
 * enum names, score tables, color picking and list or scene cleanup. Several helpers read
 * LevelConfig for the board size and enabled colors. getNextMatchScore and getRandomColor also
 * change state on LevelController.main, so calling them has side effects beyond the returned
 * value. The class derives from MonoBehaviour so the static code can call Destroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Help : MonoBehaviour {
	/// <summary>
	/// Centers the grid on the origin, e.g. 8 columns of width 1 put column 0 at -3.5 and column 7
	/// at 3.5.
	/// </summary>
	public static Vector3 getLocalPosition(int x, int y){
		return new Vector3(){x = -LevelConfig.columns* LevelConfig.squareSize.x / 2 + LevelConfig.squareSize.x * x + LevelConfig.squareSize.x / 2,
			y = -LevelConfig.rows* LevelConfig.squareSize.y / 2 + LevelConfig.squareSize.y * y + LevelConfig.squareSize.y / 2}; 
	}

	public static string ChangeElementSprite(ElementColor elementColor, MatchShape matchShape, ComboType comboType = ComboType.None){
		// Combo types take priority and ignore shape; for a plain match, Three or None gives just
		// the color, Bomb and BigT give just the shape, and other shapes give "Shape_Color", e.g.
		// "HorizontalStripped_Red".
		if(comboType == ComboType.Package){
			return "PackageCombo_"+elementColor;
		} else if(comboType == ComboType.PackageVsLittleT){
			return "Combo_2";
		} else if(comboType == ComboType.PackageVsHorizontalStripped){
			return "Combo_1";
		} else if(comboType == ComboType.PackageVsVerticalStripped){
			return "Combo_1";
		} else if(comboType == ComboType.BigTVsBigT){
			return "SuperEgg";
		}

		string spriteSrc = matchShape.ToString();

		if(matchShape == MatchShape.Three || matchShape == MatchShape.None){
			spriteSrc = elementColor.ToString();
		} else if(matchShape != MatchShape.Bomb && matchShape != MatchShape.BigT){
			spriteSrc = spriteSrc + "_" + elementColor.ToString();
		}

		return spriteSrc;
	}

	public static string ChangeObstacleSprite(ObstacleType obstacleType, int hp = 0){
		string obstacleImg = obstacleType.ToString();
		// An unlayered restoring zephyr shares the plain MultilayerZephyr sprite; any nonzero hp
		// appends a layer suffix, e.g. "Jelly_2".
		if(obstacleType == ObstacleType.MultilayerRestorZephyr && hp == 0){
			obstacleImg = "MultilayerZephyr";
		}
		if(hp != 0){
			obstacleImg = obstacleImg + "_" + hp;
		}
		return obstacleImg;
	}

	/// <summary>
	/// Rules not listed here return an empty string; both stripped shapes share one "Stripped"
	/// icon.
	/// </summary>
	public static string ChangeTaskSprite(Task task){
		string spriteSrc = string.Empty;
		if(task.winRule == WinRule.Score){
			spriteSrc = "Star";
		}
		if(task.winRule == WinRule.Chocolate || task.winRule == WinRule.Jelly || task.winRule == WinRule.Zephyr){
			spriteSrc = task.winRule.ToString();
		}
		if(task.winRule == WinRule.MultilayerRestorZephyr || task.winRule == WinRule.MultilayerZephyr){
			spriteSrc = task.winRule.ToString();
		}
		if(task.winRule == WinRule.Color){
			spriteSrc = task.elementColor.ToString();
		}
		if(task.winRule == WinRule.SpecialElement){
			if(task.matchShape == MatchShape.HorizontalStripped || task.matchShape == MatchShape.VerticalStripped){
				spriteSrc = "Stripped";
			} else {
				spriteSrc = task.matchShape.ToString();
			}
		}
		return spriteSrc;
	}

	/// <summary>
	/// Removes duplicates in place and keeps the first occurrence, treating two nulls as equal,
	/// e.g. [a, b, a, null, null] becomes [a, b, null].
	/// </summary>
	public static  void RemoveDuplicates<T> (IList<T> list) {
		if (list == null) {
			return;
		}
		
		int i = 1;
		while (i < list.Count) {
			int j = 0;
			bool isDuplicated = false;
			while (j < i && ! isDuplicated) {
				if (list[i] != null && list[j] != null) {
					if (list[i].Equals(list[j])) {
						isDuplicated = true;
					}
				}
				else if (list[i] == null && list[j] == null) {
					isDuplicated = true;
				}
				j++;
			}
			if (isDuplicated) {
				// RemoveAt shifts the next item into slot i, so i only advances when nothing was
				// removed.
				list.RemoveAt(i);
			}
			else {
				i++;
			}
		}
	}

	/// <summary>
	/// True if some pair across the lists has the same color and sits on the same square or an
	/// orthogonally adjacent one (Manhattan distance 0 or 1).
	/// </summary>
	public static bool findSameElement(List<Element> a, List<Element> b){
		foreach(Element itemA in a){
			foreach(Element itemB in b){
				int dx = Mathf.Abs(itemA.square.column-itemB.square.column);
				int dy = Mathf.Abs(itemA.square.row-itemB.square.row);
				if(dx+dy<2 && itemA.elementColor == itemB.elementColor){
					return true;
				}
			}
		}
		return false;
	}

	public static int getXY(int x, int y){
		// Row-major index, e.g. with 8 columns (3, 2) maps to 19.
		return x + y*LevelConfig.columns;
	}

	public static Color32 getScoreColor(ElementColor elementcolor){
		switch(elementcolor){
		case  ElementColor.Red:
			return Color.red;
		case  ElementColor.Orange:
			return new Color32(255,165,0,255);
		case  ElementColor.Yellow:
			return Color.yellow;
		case  ElementColor.Green:
			return Color.green;
		case  ElementColor.Blue:
			return Color.blue;
		case  ElementColor.Purple:
			return new Color32(128,0,128,255);
		}
		// Colors not listed fall back to white.
		return new Color32(255,255,255,255);
	}

 	public static int getMatchScore(MatchShape ms){
		if(ms == MatchShape.LittleT) {
			return 50;
		}
		if(ms == MatchShape.HorizontalStripped || ms == MatchShape.VerticalStripped){
			return 100;
		}
		if(ms == MatchShape.Package) {
			return 100;
		}
		if(ms == MatchShape.Bomb) {
			return 200;
		}
		if(ms == MatchShape.BigT) {
			return 400;
		}
		return 0;
	 }
	 
	/// <summary>
	/// Side effect: a Three outside a swap, such as a cascade, raises the shared match3multiplier,
	/// while a swap resets it to 1, e.g. multiplier 1 with no swap becomes 2 and scores 50.
	/// </summary>
	public static int getNextMatchScore(MatchShape ms){
		if(ms == MatchShape.Three){
			if(!LevelController.main.swap){
				LevelController.main.match3multiplier++;
			} else {
				LevelController.main.match3multiplier = 1;
			}
			return 25*LevelController.main.match3multiplier;
		}
		if(ms == MatchShape.LittleT) {
			return 100;
		}
		if(ms == MatchShape.HorizontalStripped || ms == MatchShape.VerticalStripped){
			return 125;
		}
		if(ms == MatchShape.Package) {
			return 175;
		}
		if(ms == MatchShape.Bomb) {
			return 250;
		}
		if(ms == MatchShape.BigT) {
			return 350;
		}
		return 0;
	}

	public static int getObstacleScore(ObstacleType ot, int hp){
		if(ot == ObstacleType.Chocolate){
			return 35;
		}
		if(ot == ObstacleType.Clamp){
			return 70;
		}
		if(ot == ObstacleType.Jelly){
			return 105;
		}
		if(ot == ObstacleType.Marmalade){
			return 35;
		}
		// Multilayer zephyrs score 35 per layer hit and a larger bonus when the last layer goes
		// (hp 0).
		if(ot == ObstacleType.MultilayerRestorZephyr && hp != 0){
			return 35;
		}
		if(ot == ObstacleType.MultilayerRestorZephyr && hp == 0){
			return 200;
		}
		if(ot == ObstacleType.MultilayerZephyr && hp != 0){
			return 35;
		}
		if(ot == ObstacleType.MultilayerZephyr && hp == 0){
			return 100;
		}
		if(ot == ObstacleType.Zephyr){
			return 35;
		}
		return 0;
	}

	public static int getMultiplier(MatchShape ms, ComboType ct){
		// Stripped shapes are checked first, so they return 1 even within a Package combo.
		if(ms == MatchShape.HorizontalStripped || ms == MatchShape.VerticalStripped){
			return 1;
		}
		if(ct == ComboType.Package || ms == MatchShape.LittleT){
			return 2;
		}
		if(ms == MatchShape.Bomb){
			return 3;
		}
		if(ms == MatchShape.BigT){
			return 4;
		}
		return 0;
	}

	public static ElementColor getRandomColor(ElementColor ec){            
		// colorsForBomb is a pool of color ids; a requested color still in the pool is consumed
		// and returned, otherwise a random pooled color is consumed.
		if(LevelController.main.colorsForBomb.Count > 0){
			foreach(int i in LevelController.main.colorsForBomb){
				if(i == (int)ec) { 
					// Returning right after Remove leaves the foreach before it can go on over the
					// changed list.
					LevelController.main.colorsForBomb.Remove(i);
					return ec;
				}
			}
			ElementColor r =(ElementColor) LevelController.main.colorsForBomb[UnityEngine.Random.Range(0,LevelController.main.colorsForBomb.Count)];
			LevelController.main.colorsForBomb.Remove((int)r);
			return r;
		}
		// With an empty pool, a color is drawn from Red up to but not including enableColors,
		// since integer Random.Range excludes its maximum.
		return (ElementColor)UnityEngine.Random.Range((int)ElementColor.Red, LevelConfig.enableColors);
	}

	public static void CleanGameField(Transform trans){
		// Children are gathered before destroying them so the Transform's child enumeration is not
		// disturbed; Destroy itself takes effect at the end of the frame.
		List<GameObject> cloneList = new List<GameObject>();
		foreach(Transform t in trans.transform){
			if(t != trans.transform) {
				cloneList.Add(t.gameObject);
			}
		}
		foreach(GameObject go in cloneList){
			Destroy(go);
		}
	}
}
