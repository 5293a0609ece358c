/*
 * Edits one grid cell's element in the level editor and also serves as a palette entry. Clicked
 * stores this element's color and shape as the editor's current selection and clears the square
 * and obstacle selections. Changer applies the current selection to this element and its owning
 * square. Its checks are separate ifs, so one call can change the square type, the element and
 * both obstacle layers in turn. It ends with Init, which refreshes the sprite through
 * Help.ChangeElementSprite and re-inits the square.
 */
using System.Collections;using System.Collections.Generic;using UnityEngine;public class LevelConstructorElement : MonoBehaviour{	public LevelConstructor levelConstructor;	public LevelConstructorSquare levelConstructorSquare;		public ElementColor elementColor;	public MatchShape matchShape;	public UISprite spr;		public void Init()	{
		spr.spriteName = Help.ChangeElementSprite(elementColor,matchShape);
		levelConstructorSquare.Init();	}	public void Clicked()	{		levelConstructor.selectedElementColor = elementColor;		levelConstructor.selectedMatchShape = matchShape;		levelConstructor.selectedSquareType = SquareType.None;		levelConstructor.selectedDownObstacleType = ObstacleType.None;		levelConstructor.selectedTopObstacleType = ObstacleType.None;	}
	public void Changer()
	{
		if(levelConstructor.selectedSquareType != SquareType.None)
		{
			// A selected square type takes over the cell: both obstacles are reset to None and the
			// element is emptied.
			levelConstructorSquare.squareType = levelConstructor.selectedSquareType;			levelConstructorSquare.obstacleTop.obstacleType = ObstacleType.None;			levelConstructorSquare.obstacleTop.Init();			levelConstructorSquare.obstacleDown.obstacleType = ObstacleType.None;			levelConstructorSquare.obstacleDown.Init();			elementColor = ElementColor.None;			matchShape = MatchShape.None;		}        else
		if(levelConstructorSquare.squareType != SquareType.None)		{
			// With no square type selected, a cell that had one loses it and gets a Random element
			// back.
			levelConstructorSquare.squareType = SquareType.None;			elementColor = ElementColor.Random;		}        		if(levelConstructor.selectedElementColor != ElementColor.None && levelConstructor.selectedElementColor != ElementColor.BlackGrille)
		{
			// Square type is copied from the selection, which Clicked on an element always leaves
			// at None.
			levelConstructorSquare.squareType = levelConstructor.selectedSquareType;			elementColor = levelConstructor.selectedElementColor;			matchShape = levelConstructor.selectedMatchShape;		}
		if(levelConstructor.selectedElementColor == ElementColor.BlackGrille)
		{
			// BlackGrille also applies the selected top obstacle, which is None when the grille
			// was picked through Clicked.
			levelConstructorSquare.squareType = levelConstructor.selectedSquareType;			elementColor = levelConstructor.selectedElementColor;			matchShape = levelConstructor.selectedMatchShape;			levelConstructorSquare.obstacleTop.obstacleType = levelConstructor.selectedTopObstacleType;			levelConstructorSquare.obstacleTop.Init();		}
		// A Random brush also enters here, and Clicked leaves its obstacle selections at None.
		// Painting Random therefore clears both obstacle layers.
		if(levelConstructor.selectedDownObstacleType != ObstacleType.None || levelConstructor.selectedElementColor == ElementColor.Random)
		{
			levelConstructorSquare.obstacleDown.obstacleType = levelConstructor.selectedDownObstacleType;			levelConstructorSquare.obstacleDown.Init();		}
		if(levelConstructor.selectedTopObstacleType != ObstacleType.None || levelConstructor.selectedElementColor == ElementColor.Random)
		{			
			levelConstructorSquare.obstacleTop.obstacleType = levelConstructor.selectedTopObstacleType;
			// Multilayer top obstacles start at hp 5 and all others at 0. Obstacle Init passes hp
			// to Help.ChangeObstacleSprite.
			if(levelConstructorSquare.obstacleTop.obstacleType == ObstacleType.MultilayerZephyr || levelConstructorSquare.obstacleTop.obstacleType == ObstacleType.MultilayerRestorZephyr)
			{
				levelConstructorSquare.obstacleTop.hp = 5;
			}			else
			{				levelConstructorSquare.obstacleTop.hp = 0;			}			levelConstructorSquare.obstacleTop.Init();
			if(elementColor == ElementColor.BlackGrille)
			{
				levelConstructorSquare.squareType = levelConstructor.selectedSquareType;
				// Placing a top obstacle on a BlackGrille cell replaces the grille with a Random
				// element.
				elementColor = ElementColor.Random;
				matchShape = levelConstructor.selectedMatchShape;
			}
		}
		Init();	}}
