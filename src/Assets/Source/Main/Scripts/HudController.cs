/*
 * Drives the level's booster buttons. On enable it waits one second, then offers the first
 * unlocked booster not yet offered, and refreshes the buttons once that booster's stock changes or
 * its popup leaves the queue. UseBooster does nothing while dragging is blocked or a booster mode
 * is armed, and opens the shop when stock is zero. It arms a LevelController flag for ids 0, 1 and
 * 4, and acts at once for the shuffle (2) and the dryer (3).
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HudController : MonoBehaviour
{
	public List<Booster> boosters;
	public BoosterShopIngamePopUp boosterShopIngamePopUp;
	public FreeBoosterPopUp freeBoosterPopUp;

	public static string[] boosterNames = { "Swap", "Spatula", "Fan", "Dryer", "Tongs" };
	public static string[] boosterTexts = { "Swap any two neighbours.", "Take away one element.", "Shuffle the board.", "Melt all the chocolate.", "Take away one obstacle or grille." };

	public void OnEnable()
	{
		StartCoroutine(OfferFreeBooster());
	}

	private IEnumerator OfferFreeBooster()
	{
		yield return new WaitForSeconds(1f);
		foreach (Booster b in boosters)
		{
			if (!b.close && PlayerPrefs.GetInt("FreeBooster_" + b.boosterId, 0) == 0)
			{
				// The flag is written before the popup shows, so the offer is not repeated even if
				// the popup is closed without taking it.
				PlayerPrefs.SetInt("FreeBooster_" + b.boosterId, 1);
				freeBoosterPopUp.Init(boosterNames[b.boosterId], boosterTexts[b.boosterId], b.boosterId);
				int count = GlobalConfig.booster(b.boosterId, 0);
				freeBoosterPopUp.Show();
				while (GlobalConfig.booster(b.boosterId, 0) == count && freeBoosterPopUp.popUpQueue.popupQueue.Contains(freeBoosterPopUp))
					yield return null;
				RefreshBooster();
				yield break;
			}
		}
	}

	public void Init()
	{
		foreach (Booster b in boosters)
		{
			b.Init(false);
			b.Refresh();
		}
	}

	public void RefreshBooster()
	{
		foreach (Booster b in boosters)
		{
			b.Refresh();
		}
	}

	public void UseBooster(int id)
	{
		LevelController lc = LevelController.main;
		if (lc.DragBlocked || lc.superhand || lc.lollipop || lc.teeth)
			return;
		if (GlobalConfig.booster(id, 0) == 0)
		{
			boosterShopIngamePopUp.Init(boosterNames[id], boosterTexts[id], id);
			return;
		}
		switch (id)
		{
		case 0:
			lc.superhand = true;
			break;
		case 1:
			lc.lollipop = true;
			break;
		case 4:
			lc.teeth = true;
			break;
		case 2:
			GlobalConfig.booster(2, -1);
			lc.DragBlocked = true;
			lc.StartShuffle();
			lc.DragBlocked = false;
			RefreshBooster();
			return;
		case 3:
			GlobalConfig.booster(3, -1);
			lc.DragBlocked = true;
			BoosterController.main.Dryer();
			foreach (Square sq in lc.squares)
			{
				if (sq.obstacleTop.obstacleType == ObstacleType.Chocolate)
					sq.obstacleTop.Destr();
			}
			// Passing false lets the melted chocolate start a cascade without spending a move, and
			// Matching reopens dragging when it finishes.
			lc.StartMatch(false);
			return;
		}
		// Indexes boosters directly by id, so the list must be in id order.
		boosters[id].Init(true);
	}
}
