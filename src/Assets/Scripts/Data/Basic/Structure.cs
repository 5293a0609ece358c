/*
 * Serializable data holders for the board. ElementWeight sorts elements into four direction lists
 * and derives counts and merged copies from them. SquareNeighbor, DestrEvent, Match and Colors
 * only hold references or lists and have no logic.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ElementWeight{
	public List<Element> right;
	public List<Element> left;
	public List<Element> top;
	public List<Element> down;

	public ElementWeight(){
		right = new List<Element>();
		left = new List<Element>();
		top = new List<Element>();
		down = new List<Element>();
	}

	/// <summary>
	/// Sum of all four list counts. The horizontal and vertical properties split it into right+left
	/// and top+down.
	/// </summary>
	public int weight{
		get{
			return right.Count + left.Count + top.Count + down.Count;
		}
	}

	public int weightHorizontal{
		get{
			return right.Count + left.Count;
		}
	}

	public int weightVertical{
		get{
			return top.Count + down.Count;
		}
	}

	public List<Element> getHorizontal{
		get{
			List<Element> res = new List<Element>();
			res.AddRange(right);
			res.AddRange(left);
			return res;
		}
	}

	public List<Element> getVertical{
		get{
			List<Element> res = new List<Element>();
			res.AddRange(top);
			res.AddRange(down);
			return res;
		}
	}

	/// <summary>
	/// Each call builds a new list in the order right, left, top, down, so changing the result
	/// leaves the direction lists untouched.
	/// </summary>
	public List<Element> getall{
		get{
			List<Element> res = new List<Element>();
			res.AddRange(right);
			res.AddRange(left);
			res.AddRange(top);
			res.AddRange(down);
			return res;
		}
	}

	/// <summary>
	/// If el is at index 0 of a direction list, that whole list is replaced with an empty one;
	/// otherwise only its first occurrence is removed, e.g. [a, el] becomes [a] but [el, a] becomes
	/// [].
	/// </summary>
	public void RemoveEl(Element el){
		if(right.Count != 0 && right[0] == el) { right = new List<Element>();}
		right.Remove(el);
		
		if(left.Count != 0 && left[0] == el) { left = new List<Element>();}
		left.Remove(el);
		
		if(top.Count != 0 && top[0] == el) { top = new List<Element>();}
		top.Remove(el);
		
		if(down.Count != 0 && down[0] == el) { down = new List<Element>();}
		down.Remove(el);
	}
}

[System.Serializable]
public class SquareNeighbor{
	public Square left;
	public Square right;
	public Square down;
	public Square top;
	
	public Square lefttop;
	public Square righttop;
}

[System.Serializable]
public class DestrEvent{
	public Element main;
	public Element second;
	public MatchShape firstMatch;
	public MatchShape secondMatch;
}

[System.Serializable]
public class Match{
	public List<Element> elements;
	public int weight;

	public Match(){
		elements = new List<Element>();
	}

}

[System.Serializable]
public class Colors{
	public List<Element> els;
	
	public Colors(){
		els = new List<Element>();
	}
}
