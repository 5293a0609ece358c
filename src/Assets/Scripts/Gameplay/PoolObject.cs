/*
 * Wraps a pooled board piece and its Element: Instatiate resets per-use state and shows it at a
 * position, Destr hides it for reuse, and the End methods are completion handlers whose names
 * Square passes to Element.Move.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PoolObject : MonoBehaviour
{
	public void Instatiate(Vector3 pos)
	{
		// Leftover iTween components are destroyed so tweens from the previous use stop moving the
		// reused object.
		foreach (iTween obj in base.GetComponentsInChildren<iTween>())
		{
			UnityEngine.Object.Destroy(obj);
		}
		base.gameObject.SetActive(true);
		base.gameObject.transform.localPosition = pos;
		this.element.elementColor = ElementColor.None;
		this.element.matchShape = MatchShape.None;
		this.element.controllerShape = MatchShape.None;
		this.element.comboType = ComboType.None;
		this.element.scoreforcombo = 0;
		this.element.hp = 0;
		this.element.obstacleScore = 0;
		this.element.list = new List<Element>();
		this.element.Scale(new Vector3(1f, 1f, 1f), 0f);
		this.element.scoreLabel.gameObject.SetActive(false);
		this.element.blastHit = 0;
	}

	public void Destr()
	{
		this.element.elementEvent = ElementEvent.OnSpawn;
		this.element.nextMatchShape = MatchShape.None;
		this.element.controllerShape = MatchShape.None;
		base.gameObject.SetActive(false);
	}

	public void EndMove()
	{
		// An element already marked for destruction is not reactivated by a late move callback.
		if (this.element.elementEvent == ElementEvent.OnDestroy)
		{
			return;
		}
		this.element.elementEvent = ElementEvent.OnActive;
		if (this.element.swap)
		{
			this.element.EndSwap();
		}
	}

	public void EndBackMove()
	{
		// After a back move the element is active again, dragging is unlocked and LevelAi's timer
		// restarts.
		this.element.elementEvent = ElementEvent.OnActive;
		LevelController.main.DragBlocked = false;
		LevelAi.main.StartTimer(false);
	}

	public void EndFallingAndRemove()
	{
		PoolObjects.main.RemovePoolObject(this);
	}

	public Element element;
}
