/*
 * Each frame sets a label to the life-recharge time from GlobalConfig.lifetimer, in minutes and
 * seconds. For example, 125 seconds gives "Recharge in: 02:05". When lifecount is 5 and the object
 * sits at its local origin, the popup is hidden once, and the show flag tracks this.
 */
using System.Collections;using System.Collections.Generic;using UnityEngine;public class MoreLifeMenu : MonoBehaviour{    public UILabel lbl;    public PopUp popup;    public bool show;    public void Init(int l)    {        if (GlobalConfig.lifecount == 5 && transform.localPosition == Vector3.zero)        {            if (show == true)            {                popup.Hide();                show = false;            }        }        else
        {            lbl.text = CalculateTime();            show = true;        }    }    public string CalculateTime()    {        string s = string.Empty;
        int time = GlobalConfig.lifetimer;
        if (time / 60 < 10)
            s = "Recharge in: 0" + time / 60;
        else
            s = "Recharge in: " + time / 60;
        if (time % 60 < 10)
            s = s + ":0" + time % 60;
        else
            s = s + ":" + time % 60;
        return s;    }    public void Update()    {        Init(GlobalConfig.lifecount);    }}
