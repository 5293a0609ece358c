/*
 * Finds swaps on the board that would make a match and keeps them as tips. After a delay it pulses
 * one of them, or asks the level to shuffle when there are none, and it also spreads chocolate
 * over time. StartTimer runs a coroutine that rebuilds tips through FindAllPosibleMatches, which
 * tests each cell against fixed patterns and records hits with AddTip or AddSpecialTip. ShowTips
 * and HideTips share selectedTip, and HideTips also stops the pending coroutine.
 * CalculateChocolate counts calls against chocolateDelay, and once the count reaches it,
 * CreateNewChocolate covers one square next to chocolate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;



public class LevelAi : MonoBehaviour {

	/// <summary>
	/// Set in Awake, so other scripts can reach the component through it only after this object has
	/// awoken.
	/// </summary>
	public static LevelAi main;

	public Tip selectedTip;
	public List<Tip> tips;

	/// <summary>
	/// Number of CalculateChocolate calls needed before chocolate spreads.
	/// </summary>
	public int chocolateDelay;
	/// <summary>
	/// Counts CalculateChocolate calls since the last spread; CreateNewChocolate resets it to zero.
	/// </summary>
	public int lastDestroyChocolate;
	
	/// <summary>
	/// Rebuilt on every CreateNewChocolate call; holds the candidate squares that tied for the
	/// lowest shape value.
	/// </summary>
	public List<Square> posibleChocolate;
	
	
	public void Awake()
	{
		main = this;
	}

	public void StartTimer(bool notips = false)
	{
		StartCoroutine(CheckPossibleMatch(notips));
	}

	/// <summary>
	/// Tips are rebuilt first, so an empty list means no swap exists and the board is shuffled at
	/// once without waiting. Otherwise a random tip appears three seconds later unless notips is
	/// set, and a HideTips call during that wait cancels it.
	/// </summary>
	private IEnumerator CheckPossibleMatch(bool notips)
	{
		FindAllPosibleMatches();
		if (tips.Count != 0) 
		{
			yield return new WaitForSeconds (3f);
			Debug.Log (notips);
			if (!notips)
				ShowTips (UnityEngine.Random.Range (0, tips.Count));
		}
		else 
		{
			LevelController.main.StartShuffle ();
		}


	}


	/// <summary>
	/// Columns are i and rows j. For each usable cell it tries sixteen three-in-a-row shapes. In
	/// each, the element moves one step into a neighbouring square whose top obstacle must pass
	/// CheckObstacleNone(true), and two same-coloured elements must already sit in line with that
	/// square. Hits are appended in the order they are tested, and a special swap can be recorded
	/// from both of its cells.
	/// </summary>
	public void FindAllPosibleMatches()
	{
		int x = LevelConfig.columns;
		int y = LevelConfig.rows;
		tips = new List<Tip>();
		
		for (int i = 0; i < x; i++)
		{
			
			for (int j = 0; j < y; j++)
			{
				Element el = GetElement(i,j);
				if (el == null) continue;
				if (el.elementColor == ElementColor.BlackGrille) continue;
				// Cells whose square carries a top obstacle never start a tip.
				if (el.square.obstacleTop.obstacleType != ObstacleType.None) continue;
				
				// Example: el at (3,2) with matching elements at (2,3) and (1,3). Moving el into
				// (3,3) completes the row (1,3)-(2,3)-(3,3). The bounds test keeps i-2 and j+1 on
				// the board.
				if (i>1 && j<y-1 && CheckSquareElement(GetElement(i-1,j+1),GetElement(i-2,j+1),el.elementColor) && LevelController.main.squares[Help.getXY(i,j+1)].obstacleTop.CheckObstacleNone(true)) 
				{
					AddTip (el,GetElement(i-1,j+1),GetElement(i-2,j+1));
				}
				if (i>1 && j>0 && CheckSquareElement(GetElement(i-1,j-1),GetElement(i-2,j-1),el.elementColor) && LevelController.main.squares[Help.getXY(i,j-1)].obstacleTop.CheckObstacleNone(true)) 
				{
					AddTip (el,GetElement(i-1,j-1),GetElement(i-2,j-1));
				}
				
				if (i<x-2 && j<y-1 && CheckSquareElement(GetElement(i+1,j+1),GetElement(i+2,j+1),el.elementColor) && LevelController.main.squares[Help.getXY(i,j+1)].obstacleTop.CheckObstacleNone(true))
				{
					AddTip (el,GetElement(i+1,j+1),GetElement(i+2,j+1));
				}
				if (i<x-2 && j>0 && CheckSquareElement(GetElement(i+1,j-1),GetElement(i+2,j-1),el.elementColor) && LevelController.main.squares[Help.getXY(i,j-1)].obstacleTop.CheckObstacleNone(true))
				{
					AddTip (el,GetElement(i+1,j-1),GetElement(i+2,j-1));
				}
				
				// Vertical versions: el steps sideways into column i±1 and joins two matching
				// elements directly above or below that target square.
				if (i<x-1 && j<y-2 && CheckSquareElement(GetElement(i+1,j+1),GetElement(i+1,j+2),el.elementColor) && LevelController.main.squares[Help.getXY(i+1,j)].obstacleTop.CheckObstacleNone(true))
				{
					AddTip (el,GetElement(i+1,j+1),GetElement(i+1,j+2));
				}
				if (i>0 && j<y-2 && CheckSquareElement(GetElement(i-1,j+1),GetElement(i-1,j+2),el.elementColor) && LevelController.main.squares[Help.getXY(i-1,j)].obstacleTop.CheckObstacleNone(true))
				{
					AddTip (el,GetElement(i-1,j+1),GetElement(i-1,j+2));
				}
				
				if (i<x-1 && j>1 && CheckSquareElement(GetElement(i+1,j-1),GetElement(i+1,j-2),el.elementColor) && LevelController.main.squares[Help.getXY(i+1,j)].obstacleTop.CheckObstacleNone(true))
				{
					AddTip (el,GetElement(i+1,j-1),GetElement(i+1,j-2));
				}
				if (i>0 && j>1 && CheckSquareElement(GetElement(i-1,j-1),GetElement(i-1,j-2),el.elementColor) && LevelController.main.squares[Help.getXY(i-1,j)].obstacleTop.CheckObstacleNone(true))
				{
					AddTip (el,GetElement(i-1,j-1),GetElement(i-1,j-2));
				}
				
				// Straight gaps: el moves one cell along its own column or row and lines up with
				// the two elements beyond it. For example, el at (i,0) moves to (i,1), with
				// partners at (i,2) and (i,3).
				if (j<y-3 && CheckSquareElement(GetElement(i,j+2),GetElement(i,j+3),el.elementColor) && LevelController.main.squares[Help.getXY(i,j+1)].obstacleTop.CheckObstacleNone(true))
				{
					AddTip (el,GetElement(i,j+2),GetElement(i,j+3));
				}
				if (j>2 && CheckSquareElement(GetElement(i,j-2),GetElement(i,j-3),el.elementColor) && LevelController.main.squares[Help.getXY(i,j-1)].obstacleTop.CheckObstacleNone(true))
				{
					AddTip (el,GetElement(i,j-2),GetElement(i,j-3));
				}
				
				if (i<x-3 && CheckSquareElement(GetElement(i+2,j),GetElement(i+3,j),el.elementColor) && LevelController.main.squares[Help.getXY(i+1,j)].obstacleTop.CheckObstacleNone(true))
				{
					AddTip (el,GetElement(i+2,j),GetElement(i+3,j));
				}
				if (i>2 && CheckSquareElement(GetElement(i-2,j),GetElement(i-3,j),el.elementColor) && LevelController.main.squares[Help.getXY(i-1,j)].obstacleTop.CheckObstacleNone(true))
				{
					AddTip (el,GetElement(i-2,j),GetElement(i-3,j));
				}
				
				
				// Middle cases: el fills the centre of a line, with one partner on each side of
				// the target square.
				if (i<x-1 && j>0 && j<y-1 && CheckSquareElement(GetElement(i+1,j-1),GetElement(i+1,j+1),el.elementColor) && LevelController.main.squares[Help.getXY(i+1,j)].obstacleTop.CheckObstacleNone(true))
				{
					AddTip (el,GetElement(i+1,j-1),GetElement(i+1,j+1));
				}
				if (i>0 && j>0 && j<y-1 && CheckSquareElement(GetElement(i-1,j-1),GetElement(i-1,j+1),el.elementColor) && LevelController.main.squares[Help.getXY(i-1,j)].obstacleTop.CheckObstacleNone(true))
				{
					AddTip (el,GetElement(i-1,j-1),GetElement(i-1,j+1));
				}
				
				if (i>0 && i<x-1 && j<y-1 && CheckSquareElement(GetElement(i-1,j+1),GetElement(i+1,j+1),el.elementColor) && LevelController.main.squares[Help.getXY(i,j+1)].obstacleTop.CheckObstacleNone(true))
				{
					AddTip (el,GetElement(i-1,j+1),GetElement(i+1,j+1));
				}
				if (i>0 && i<x-1 && j>0 && CheckSquareElement(GetElement(i-1,j-1),GetElement(i+1,j-1),el.elementColor) && LevelController.main.squares[Help.getXY(i,j-1)].obstacleTop.CheckObstacleNone(true))
				{
					AddTip (el,GetElement(i-1,j-1),GetElement(i+1,j-1));
				}


				// Swaps with a direct neighbour that CheckSquareSpecialElement accepts. These use
				// CheckObstacleNone(false) on the neighbour's square rather than true.
				if (i>0 && CheckSquareSpecialElement(el,GetElement(i-1,j)) && LevelController.main.squares[Help.getXY(i-1,j)].obstacleTop.CheckObstacleNone(false) ) 
				{
					AddSpecialTip(el,GetElement(i-1,j));
				}
				
				if (i<x-1 && CheckSquareSpecialElement(el,GetElement(i+1,j)) && LevelController.main.squares[Help.getXY(i+1,j)].obstacleTop.CheckObstacleNone(false) ) 
				{
					AddSpecialTip(el,GetElement(i+1,j));
				}
				
				if (j>0 && CheckSquareSpecialElement(el,GetElement(i,j-1)) && LevelController.main.squares[Help.getXY(i,j-1)].obstacleTop.CheckObstacleNone(false) ) 
				{
					AddSpecialTip(el,GetElement(i,j-1));
				}
				
				if (j<y-1 && CheckSquareSpecialElement(el,GetElement(i,j+1)) && LevelController.main.squares[Help.getXY(i,j+1)].obstacleTop.CheckObstacleNone(false) ) 
				{
					AddSpecialTip(el,GetElement(i,j+1));
				}

			}
		}
	}
	
	/// <summary>
	/// True only when both elements exist, share the given colour and neither is a Bomb or BigT;
	/// the moving element itself is not checked here.
	/// </summary>
	public bool CheckSquareElement(Element element1,Element element2,ElementColor color)
	{
		if (  element1 != null && 
		      element2 != null &&
		      element1.elementColor == color &&
		      element1.matchShape != MatchShape.Bomb &&
		      element1.matchShape != MatchShape.BigT && 
		      element2.elementColor == color &&
		      element2.matchShape != MatchShape.Bomb && 
		      element2.matchShape != MatchShape.BigT
		    )
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// Accepts a pair when both have a shape other than None, or when either one is a Bomb or BigT,
	/// unless element2 is a black grille. Colours are not compared.
	/// </summary>
	public bool CheckSquareSpecialElement(Element element1,Element element2)
	{
		if (element1 != null && element2 != null)
		{
			if (element2.elementColor == ElementColor.BlackGrille) return false;
			if (element1.matchShape != MatchShape.None && element2.matchShape != MatchShape.None) return true;
			if (element1.matchShape == MatchShape.Bomb || element2.matchShape == MatchShape.Bomb || element1.matchShape == MatchShape.BigT || element2.matchShape == MatchShape.BigT)
				return true;
			else
				return false;
		}
		else return false;
	}
	
	/// <summary>
	/// The moving element is stored first, followed by its two partners; index takes the moving
	/// element's shape as an integer.
	/// </summary>
	public void AddTip(Element el, Element el1, Element el2)
	{
		Tip tip = new Tip();
		tip.elements.Add(el);
		tip.elements.Add(el1);
		tip.elements.Add(el2);
		tip.index = (int)el.matchShape;
		tips.Add(tip);
	}
	
	/// <summary>
	/// index is the product of the two shapes' integer values.
	/// </summary>
	public void AddSpecialTip(Element el1, Element el2)
	{
		Tip tip = new Tip();
		tip.elements.Add(el1);
		tip.elements.Add(el2);
		tip.index = (int)el1.matchShape * (int)el2.matchShape;
		tips.Add(tip);
	}
	
	/// <summary>
	/// Help.getXY turns the coordinates into an index in LevelController.main.squares; the element
	/// there can be null.
	/// </summary>
	private Element GetElement(int x,int y)
	{
		return LevelController.main.squares[Help.getXY(x,y)].element;
	}
	
	/// <summary>
	/// n must be a valid index into tips. Each element pulses to 1.2 on x and y in a ping-pong loop
	/// until HideTips resets it.
	/// </summary>
	public void ShowTips(int n)
	{
		selectedTip = tips[n];
		foreach (Element el in tips[n].elements)
		{
			iTween.ScaleTo(el.gameObject, iTween.Hash ("scale",new Vector3(1.2f,1.2f,1f),"islocal",true,"time",0.51f,"easetype",iTween.EaseType.linear,"loopType",iTween.LoopType.pingPong));
		}
	}
	
	public void HideTips()
	{
		// Stopping coroutines first keeps a pending CheckPossibleMatch from showing a tip after
		// this call. selectedTip stays set, so a repeat call resets the same elements again.
		StopAllCoroutines ();
		if (selectedTip != null)
		{
			foreach (Element el in selectedTip.elements)
			{
				iTween.ScaleTo(el.gameObject, iTween.Hash ("scale",new Vector3(1f,1f,1f),"islocal",true,"time",0,"easetype",iTween.EaseType.linear));
			}
		}
	}




	public void CalculateChocolate()
	{	
		// Example: with chocolateDelay 3, the third call creates chocolate and the counter
		// restarts from zero.
		lastDestroyChocolate++;
		if (chocolateDelay <= lastDestroyChocolate)
		{
			CreateNewChocolate();
		}
	}

	/// <summary>
	/// Candidates are squares of type None with no top obstacle, next to chocolate as
	/// CheckNearChocolate reports, and holding a non-grille element. Only those with the lowest
	/// integer shape value are kept, and index starts at 100 as the upper bound for that minimum.
	/// The counter is reset even when no square qualifies.
	/// </summary>
	public void CreateNewChocolate()
	{	
		lastDestroyChocolate = 0;
		List<Square> far = new List<Square>();
		int index = 100;
		foreach (Square sq in LevelController.main.squares) 
		{
			if (sq.squareType == SquareType.None && sq.obstacleTop.obstacleType == ObstacleType.None && sq.CheckNearChocolate() && sq.element != null && sq.element.elementColor != ElementColor.BlackGrille){						
				far.Add(sq);
				if (sq.element.matchShape < (MatchShape)index)
				{
					index = (int)sq.element.matchShape;
				}
			}
		}
		
		posibleChocolate = new List<Square>();
		foreach (Square sq in far)
		{	
			if(sq.element.matchShape == (MatchShape)index)
			{
				posibleChocolate.Add(sq);
			}
		}
		if (posibleChocolate.Count == 0) 
			return;
		// One candidate is picked at random and given a chocolate top obstacle. Its element goes
		// back to the pool and its colour is kept in listedColor before being cleared. The element
		// reference is dropped last because the earlier steps still read it.
		int n = UnityEngine.Random.Range(0 , posibleChocolate.Count);
		posibleChocolate[n].obstacleTop.obstacleType = ObstacleType.Chocolate;
		posibleChocolate[n].obstacleTop.Init();
		PoolObjects.main.RemovePoolObject(posibleChocolate[n].element.poolObject);
		posibleChocolate[n].element.listedColor = posibleChocolate[n].element.elementColor;
		posibleChocolate[n].element.ElementColorRemove();
		posibleChocolate[n].element = null;
	}
}
