/*
 * Shows one obstacle layer of a cell and also acts as a palette brush. Init shows the sprite
 * chosen by Help.ChangeObstacleSprite from type and hp, or hides it for None. Clicked makes this
 * obstacle the top or down selection and clears every other selection.
 */
using System.Collections;using System.Collections.Generic;using UnityEngine;public class LevelConstructorObstacle : MonoBehaviour{	public LevelConstructor levelConstructor;	public ObstacleType obstacleType;	public bool obstacleTop;	public int hp;	public UISprite spr;	public void Init()	{		if(obstacleType != ObstacleType.None)		{	        spr.enabled = true;	        spr.spriteName = Help.ChangeObstacleSprite(obstacleType, hp);		}		else		{			spr.enabled = false;		}	}
	public void Clicked()	{		levelConstructor.selectedElementColor = ElementColor.None;		levelConstructor.selectedMatchShape = MatchShape.None;		levelConstructor.selectedSquareType = SquareType.None;
		if(obstacleTop)
		{
			levelConstructor.selectedDownObstacleType = ObstacleType.None;
			levelConstructor.selectedTopObstacleType = obstacleType;
		}
		else
		{				levelConstructor.selectedDownObstacleType = obstacleType;			levelConstructor.selectedTopObstacleType = ObstacleType.None;
		}
	}
}
