/*
 * Fills a modal dialog's title, message and button labels. An empty second label hides that
 * button. Either button only deactivates the dialog.
 */
using System.Collections;using System.Collections.Generic;using UnityEngine;public class LevelConstructorErrorPopUp : MonoBehaviour{	public UILabel btn1Lbl;	public UILabel btn2Lbl;	public UILabel windowsLbl;
	public UILabel textLbl;
	public void Init(string windowName, string text, string btn1Text, string btn2Text)
	{
		windowsLbl.text = windowName;
		textLbl.text = text;		btn1Lbl.text = btn1Text;		if(btn2Text == string.Empty)		{
			 // The label's parent is hidden, so the whole second button disappears.
			 btn2Lbl.transform.parent.gameObject.SetActive(false);		}        else		{
			btn2Lbl.transform.parent.gameObject.SetActive(true);			btn2Lbl.text = btn2Text;		}	}
	public void PressBtn1()	{		gameObject.SetActive(false);	}	public void PressBtn2()	{        gameObject.SetActive(false);	}}
