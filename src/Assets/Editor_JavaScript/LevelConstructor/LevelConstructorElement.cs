using System.Collections;using System.Collections.Generic;using UnityEngine;public class LevelConstructorElement : MonoBehaviour{	public LevelConstructor levelConstructor;	public LevelConstructorSquare levelConstructorSquare;		public ElementColor elementColor;	public MatchShape matchShape;	public UISprite spr;		public void Init()	{
		spr.spriteName = Help.ChangeElementSprite(elementColor,matchShape);
		levelConstructorSquare.Init();	}	public void Clicked()	{		levelConstructor.selectedElementColor = elementColor;		levelConstructor.selectedMatchShape = matchShape;		levelConstructor.selecredSquareType = SquareType.None;		levelConstructor.selecredDownObstacleType = ObstacleType.None;		levelConstructor.selecredTopObstacleType = ObstacleType.None;	}
	public void Changer()
	{
		if(levelConstructor.selecredSquareType != SquareType.None)
		{
			levelConstructorSquare.squareType = levelConstructor.selecredSquareType;			levelConstructorSquare.obstacleTop.obstacleType = ObstacleType.None;			levelConstructorSquare.obstacleTop.Init();			levelConstructorSquare.obstacleDown.obstacleType = ObstacleType.None;			levelConstructorSquare.obstacleDown.Init();			elementColor = ElementColor.None;			matchShape = MatchShape.None;		}        else
		if(levelConstructorSquare.squareType != SquareType.None)		{
			levelConstructorSquare.squareType = SquareType.None;			elementColor = ElementColor.Random;		}        		if(levelConstructor.selectedElementColor != ElementColor.None && levelConstructor.selectedElementColor != ElementColor.BlackGrille)
		{
			levelConstructorSquare.squareType = levelConstructor.selecredSquareType;			elementColor = levelConstructor.selectedElementColor;			matchShape = levelConstructor.selectedMatchShape;		}
		if(levelConstructor.selectedElementColor == ElementColor.BlackGrille)
		{
			levelConstructorSquare.squareType = levelConstructor.selecredSquareType;			elementColor = levelConstructor.selectedElementColor;			matchShape = levelConstructor.selectedMatchShape;			levelConstructorSquare.obstacleTop.obstacleType = levelConstructor.selecredTopObstacleType;			levelConstructorSquare.obstacleTop.Init();		}
		if(levelConstructor.selecredDownObstacleType != ObstacleType.None || levelConstructor.selectedElementColor == ElementColor.Random)
		{
			levelConstructorSquare.obstacleDown.obstacleType = levelConstructor.selecredDownObstacleType;			levelConstructorSquare.obstacleDown.Init();		}
		if(levelConstructor.selecredTopObstacleType != ObstacleType.None || levelConstructor.selectedElementColor == ElementColor.Random)
		{			
			levelConstructorSquare.obstacleTop.obstacleType = levelConstructor.selecredTopObstacleType;
			if(levelConstructorSquare.obstacleTop.obstacleType == ObstacleType.MultilayerZephyr || levelConstructorSquare.obstacleTop.obstacleType == ObstacleType.MultilayerRestorZephyr)
			{
				levelConstructorSquare.obstacleTop.hp = 5;
			}			else
			{				levelConstructorSquare.obstacleTop.hp = 0;			}			levelConstructorSquare.obstacleTop.Init();
			if(elementColor == ElementColor.BlackGrille)
			{
				levelConstructorSquare.squareType = levelConstructor.selecredSquareType;
				elementColor = ElementColor.Random;
				matchShape = levelConstructor.selectedMatchShape;
			}
		}
		Init();	}}
