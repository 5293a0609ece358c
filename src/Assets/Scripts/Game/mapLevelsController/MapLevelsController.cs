/*
 * Holds the level icons and the scrolling panel. After a level is played, Init refreshes that icon
 * and the next one. If the next one is still unplayed, it scrolls the map to it. Fb re-checks
 * every icon.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapLevelsController : MonoBehaviour {
	public static MapLevelsController 	main;
	public List<MapLevel> 				mapLevels;
	public UIPanel						panel;
	public Transform					tran;
	public IconMovement					iconMovement;

	public void Start(){
		main = this;
		panel.baseClipRegion = new Vector4 (0, -tran.localPosition.y, 1080, tran.localPosition.y * -2);
	}

	public void Init(){
		mapLevels[GlobalConfig.lastLevelId].Init ();
		if (GlobalConfig.lastLevelId + 1 < mapLevels.Count) {
			mapLevels [GlobalConfig.lastLevelId + 1].Init ();
		}
		if (GlobalConfig.lastLevelId + 1 < mapLevels.Count) {
			if (PlayerPrefs.GetInt ("Level_" + (GlobalConfig.lastLevelId + 1), 0) == 0) {
				SetMapPossition (mapLevels[GlobalConfig.lastLevelId + 1].transform.localPosition.y);
			}
		}
	}

	public void SetMapPossition(float y){
		// The offset is clamped to the range from 0 to (19236 - 648) plus twice tran's y.
		y = tran.localPosition.y + y;
		y = Mathf.Max(0, y);
		y = Mathf.Min (y, (19236 - 648) + tran.localPosition.y * 2);
		// The clip offset and the panel position move by y with opposite signs.
		panel.clipOffset = new Vector2 (0, y);
		panel.transform.localPosition = new Vector3 (0, -y, 0);
	}

	public void Fb(){
		foreach (MapLevel l in mapLevels) {
			l.Check ();
		}
	}
}
