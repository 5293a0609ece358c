/*
 * Drives one level icon on the map. At Start it finds its Level in PreLoader.levels by chapter and
 * level number and reads its best score from PlayerPrefs key "Level_"+id. If it is the furthest
 * cleared level, it scrolls the map there and places the marker. Init shows the stars and locks
 * the icon; Click opens the play popup; Check re-reads the score.
 */
using UnityEngine;

public class MapLevel : MonoBehaviour {
	public Level 			level;
	public int 				id;
	public int 				chapter;
	public int 				levelN;
	public int	 			bestScore;
	public GameObject 		starsGO;				
	public UISprite 		spr;				
	public GameObject 		oneStar;				
	public GameObject 		twoStar;				
	public GameObject 		threeStar;				
	public BoxCollider		bc;
	public MapLevelsController mapLevelsController;

	public void Start (){
		if (PreLoader.levels != null) {
			foreach (Level l in PreLoader.levels) {
				if (l.chapter == chapter && l.level == levelN) {
					level = l;
				}
			}
		}
		bestScore = PlayerPrefs.GetInt ("Level_" + id, 0);
		// A nonzero score with none saved for id+1 marks this as the furthest cleared level; the
		// marker goes to the next level, or stays here on the last one.
		if (PlayerPrefs.GetInt ("Level_" + (id+1), 0) == 0 && bestScore != 0) {
			mapLevelsController.SetMapPossition (transform.localPosition.y);
			if (id != GlobalConfig.maxlevel - 1) {
				mapLevelsController.iconMovement.StartPossition (id + 1);
			} else {
				mapLevelsController.iconMovement.StartPossition (id);
			}
		}
		Init();
	}

	public void Click(){
		GlobalConfig.currentLevel = level;
		GlobalConfig.lastLevelId = id;
		PlayLevelPopUp.main.Init ();
	}

	public void Init(){
		if (bestScore == 0) {
			starsGO.SetActive (false);
		} else {
			starsGO.SetActive (true);
		}

		// Checked from the highest threshold down, so only one star object stays on; a score below
		// oneStarScore hides all three.
		if (bestScore >= level.data.threeStarsScore) {
			threeStar.SetActive (true);
			twoStar.SetActive (false);
			oneStar.SetActive (false);
		} else if (bestScore >= level.data.twoStarsScore) {
			threeStar.SetActive (false);
			twoStar.SetActive (true);
			oneStar.SetActive (false);
		} else if (bestScore >= level.data.oneStarScore) {
			threeStar.SetActive (false);
			twoStar.SetActive (false);
			oneStar.SetActive (true);
		} else {
			threeStar.SetActive (false);
			twoStar.SetActive (false);
			oneStar.SetActive (false);
		}

		// Level 0 is never locked; any other level unlocks once the previous level has a nonzero
		// saved score.
		if (id == 0) {	
			return;
		}
		if (PlayerPrefs.GetInt ("Level_" + (id - 1), 0) == 0) {
			bc.enabled = false;
			spr.color = new Color32 (94, 94, 94, 255);
		} else {
			bc.enabled = true;
			spr.color = new Color32 (255, 255, 255, 255);
		}
	}

	public void Check(){
		bestScore = PlayerPrefs.GetInt ("Level_" + id, 0);
		// Same furthest-cleared test as Start, but the marker is not moved.
		if (PlayerPrefs.GetInt ("Level_" + (id+1), 0) == 0 && bestScore != 0) {
			mapLevelsController.SetMapPossition (transform.localPosition.y);
		}
		Init ();
	}
}
