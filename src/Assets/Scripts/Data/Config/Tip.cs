/*
 * Serializable record of a list of elements with an integer index.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Tip{
	public List<Element> elements;
	public int index;
	
	public Tip(){
		elements = new List<Element>();
	}
}
