/*
 * Shows the life count and the time until the next life, refreshed every frame from GlobalConfig.
 * When the count equals 5, the timer reads FULL and the add-life button is disabled.
 */
using UnityEngine;
using System;

public class LobbyLife : MonoBehaviour
{
	public UILabel lbl;
	public UILabel lblLife;
	public BoxCollider btnAddLife;

	public void Init (int l)
	{
			
		if (GlobalConfig.lifecount == 5) {
			lbl.text = "FULL";
			btnAddLife.enabled = false;
		} else {
			lbl.text = CalculateTime ();
			btnAddLife.enabled = true;
		}
		lblLife.text = "" + l;
	}

	public string CalculateTime()
	{
		// Formats lifetimer seconds as two-digit minutes and seconds, e.g. 125 gives 2 → "02" and
		// 5 → ":05", so "02:05".
		string s = string.Empty;
		int lostLifeTime = GlobalConfig.lifetimer;
		if (lostLifeTime / 60 < 10) {
			s = "0" + lostLifeTime / 60;
		} else
			s = "" + lostLifeTime / 60;

		if (lostLifeTime % 60 < 10) {
			s = s + ":0" + lostLifeTime % 60;
		} else {
			s = s + ":" + lostLifeTime % 60;
		}
		return s;
	}

	public void Update()
	{
		Init (GlobalConfig.lifecount);
		// Space removes a life and W adds one.
		if (Input.GetKeyDown (KeyCode.Space)) {
			GlobalConfig.MinusLife ();
		}
		if (Input.GetKeyDown (KeyCode.W)) {
			GlobalConfig.PlusLife ();
		}
	}


	public void MinusLife ()
	{
		// If lastlifedate has already passed, the wait restarts from now; otherwise timeforlife
		// more minutes are added to the pending date.
		if ((GlobalConfig.lastlifedate - DateTime.UtcNow).TotalSeconds < 0) {
			GlobalConfig.lastlifedate = System.DateTime.UtcNow.AddMinutes(GlobalConfig.timeforlife);
		} else {
			GlobalConfig.lastlifedate = GlobalConfig.lastlifedate.AddMinutes(GlobalConfig.timeforlife);
		}
	}

}
