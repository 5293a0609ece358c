/*
 * Runs a prize wheel. On enable it picks a slot by weighted chance and starts spinning; Stop
 * computes a braking rate so the wheel comes to rest at that slot, and Collect grants the prize.
 * Two flags mark the phases: both true means spinning or idle, checkForRotate false means braking,
 * and checkForStop false means halted and waiting for Collect.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MagicWheelRotate : MonoBehaviour
{
	public float rotateSpeed;

	public GameObject magicWheelBtn;
	public GameObject stopBtn;
	public GameObject collectBtn;
	public int giftId = 0;
	private int giftDegrees = 0;

	private float stopSpeed;

	private float buffRotateSpeed = 0f;

	private bool checkForStop = true;
	private bool checkForRotate = true;

	public List<float> giftProbability;
	
	private void OnEnable()
	{
		// The reset runs only when no spin is in progress or awaiting collection.
		if(checkForStop && checkForRotate)
		{
			giftId = 0;
			giftDegrees = 0;
			stopBtn.SetActive(true);
			collectBtn.SetActive(false);
			stopBtn.GetComponentInChildren<BoxCollider>().enabled = false;
			stopBtn.GetComponentInChildren<UISprite>().color = new Color32(78,78,78,255);
			collectBtn.GetComponentInChildren<BoxCollider>().enabled = false;
			collectBtn.GetComponentInChildren<UISprite>().color = new Color32(78,78,78,255);
			buffRotateSpeed = 0f;
			checkForGift();
		}
	}

	private void FixedUpdate()
	{
		if(checkForRotate && checkForStop)
		{
			if(buffRotateSpeed >= rotateSpeed)
			{
				// Speed starts at 0 and drops by 0.1 per fixed step until it is below rotateSpeed;
				// from then on the stop button is clickable.
				buffRotateSpeed -= 0.1f;
			}
			else
			{
				stopBtn.GetComponentInChildren<BoxCollider>().enabled = true;
				stopBtn.GetComponentInChildren<UISprite>().color = new Color32(255,255,255,255);
			}
			gameObject.transform.Rotate(0, 0, buffRotateSpeed);
		}
		else
		{
			// Braking adds stopSpeed to the negative speed each step until it reaches zero, and
			// then the collect button is enabled.
			if(buffRotateSpeed < 0f)
			{
				buffRotateSpeed += stopSpeed;
				gameObject.transform.Rotate(0, 0, buffRotateSpeed);
			}
			else
			{
				checkForStop = false;
				collectBtn.GetComponentInChildren<BoxCollider>().enabled = true;
				collectBtn.GetComponentInChildren<UISprite>().color = new Color32(255,255,255,255);
			}
		}
	}

	public void StopRotate()
	{
		// degree works out to -360 - z + giftDegrees, e.g. z = 90 and giftDegrees = -90 give -540.
		float degree = -720f - (-360f + gameObject.transform.rotation.eulerAngles.z) + giftDegrees;
		// The speed rises by a constant step and reaches zero after about 2*degree/speed + 1
		// steps, covering roughly degree in total. For example, speed -10 and degree -700 give 141
		// steps and stopSpeed 10/141 ≈ 0.071.
		stopSpeed = ((-1) * buffRotateSpeed) / ((2 * degree / buffRotateSpeed) + 1);
	}

	public void Stop()
	{
		StopRotate();
		checkForRotate = false;
		stopBtn.SetActive(false);
		collectBtn.SetActive(true);
	}

	public void Collect()
	{
		if(!checkForRotate)
		{
			magicWheelBtn.SetActive(false);
			checkForStop = true;
			checkForRotate = true;
			// Prize cases are one-based, so slot 0 maps to case 1.
			Prize(giftId  + 1);
		}
	}

	public void checkForGift()
	{
		// rand runs from 0.0 to 99.9 in steps of 0.1. The first entry at or above rand picks its
		// slot, so the entries act as cumulative percentages. Slot 5 is never chosen, because the
		// scan always passes it. Each skipped slot moves the target 45 degrees, e.g. rand 25 with
		// entries 10, 30 ends on slot 1 at -45.
		double rand = UnityEngine.Random.Range(0,1000) / 10.0;
		foreach (float probability in giftProbability) 
		{
			if(rand <= probability && giftId !=5)
			{
				return;
			}
			giftId = giftId + 1;
			giftDegrees = -45 * (giftId);
		}
	}

	private void Prize(int i)
	{
		// Stores the local day of the month under Bonus_day.
		PlayerPrefs.SetInt("Bonus_day",DateTime.Now.Day);
		switch(i)
		{
		case 1:
			GlobalConfig.booster(0,1);
			break;
		case 2:
			GlobalConfig.booster(4,1);
			break;
		case 3:
			GlobalConfig.gold =  GlobalConfig.gold + 625;
			// Gold grants also queue a GOLD event carrying the amount and the UTC date as JSON.
			EventSender.main.AddEvent((int)EventType.GOLD,
			                          "{\"amount\": "+625+
			                          ", \"date\": \""+DateTime.UtcNow.ToString("yyyy-MM-dd")+
			                          "\"}");
			break;
		case 4:
			GlobalConfig.booster(3,1);
			break;
		case 5:
			GlobalConfig.booster(2,1);
			break;
		case 6:
			break;
		case 7:
			GlobalConfig.gold =  GlobalConfig.gold + 10;
			EventSender.main.AddEvent((int)EventType.GOLD,
			                          "{\"amount\": "+10+
			                          ", \"date\": \""+DateTime.UtcNow.ToString("yyyy-MM-dd")+
			                          "\"}");
			break;
		case 8:
			GlobalConfig.booster(1,1);
			break;
		}
	}
}
