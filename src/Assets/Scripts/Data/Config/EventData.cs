/*
 * Serializable event record: an integer type plus its properties as one string.
 */
using System;
using UnityEngine;

[System.Serializable]

public class EventData  {
	public int type;
	public string props;
}
