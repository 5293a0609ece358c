/*
 * Puts the map icon at a level's position. StartPossition jumps there, clamping the id to the last
 * level, and MoveIcon tweens there linearly at the configured speed.
 */
using UnityEngine;

public class IconMovement : MonoBehaviour
{
	public MapLevelsController mapLevelsController;

	public void StartPossition(int id)
	{
		transform.localPosition = mapLevelsController.mapLevels[Mathf.Min(id, mapLevelsController.mapLevels.Count - 1)].transform.localPosition;
	}

	public void MoveIcon(int id)
	{
		iTween.MoveTo(gameObject, iTween.Hash("position", mapLevelsController.mapLevels[id].transform.localPosition, "islocal", true, "time", GlobalConfig.iconspeed, "easetype", iTween.EaseType.linear));
	}
}
