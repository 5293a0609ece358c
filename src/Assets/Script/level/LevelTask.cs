/*
 * Shows one level goal as a sprite with either a remaining count or a tick box, and plays a burst
 * and punch animation on request.
 */
using UnityEngine;

public class LevelTask : MonoBehaviour {

	public UISprite spr;
	public UILabel lbl;
	public GameObject checkBox;
	public Task task;
	public int index;
	public bool winrule;
	/// <summary>
	/// Starts false and is set true only by SetAnimT, which iTween calls by name when the punch
	/// ends, so a new TaskAnim waits for the previous one.
	/// </summary>
	private bool canAnim;


	public void Init()
	{

		spr.spriteName = "Task"+Help.ChangeTaskSprite(task);
		// A count of zero marks the goal as met: winrule is set and the tick box replaces the
		// number.
		if(task.count == 0){
			winrule = true;
			lbl.gameObject.SetActive(false);
			checkBox.SetActive(true);
		}else{
			winrule = false;
			lbl.gameObject.SetActive(true);
			lbl.text = task.count.ToString();
			checkBox.SetActive(false);
		}
	}

	public void SetFalse()
	{
		lbl.gameObject.SetActive(false);
		checkBox.SetActive(false);
	}

	public void TaskAnim()
	{	
		if(canAnim)
		{
			canAnim = false;
			PlayBurst.main.Play(gameObject.transform.position);
			iTween.PunchScale (gameObject, iTween.Hash ("amount",new Vector3 (0.3f, 0.3f,0), "time", 1f,"islocal", true,"easetype",iTween.EaseType.linear,"oncomplete","SetAnimT"));
		}
	}

	public void SetAnimT(){
		canAnim = true;
	}
}
