/*
 * Plays a Spine praise animation and a matching sound when one turn's score reaches a band. Each
 * band fires at most once until setCongratulationToFalse clears the flags.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;


public class CongratulationSprite : MonoBehaviour {
	public SkeletonAnimation congratulationSprite;
	private bool[] bCongratulation = new bool [4]; 
	public bool endScale;
	private int soundId;


	/// <summary>
	/// Bands are 1250-2749 good, 2750-3799 nice, 3800-4249 wow and 4250 or more amazing; a band
	/// whose flag is set does nothing. For example, 3000 plays nice and also flags good, so a later
	/// 1500 stays silent.
	/// </summary>
	public void CheckForCongratulation(int scorePerOneTurn){
		if (scorePerOneTurn >= 1250 && scorePerOneTurn < 2750 && !bCongratulation [0]) {
			setCongratulationToTrue (0);
			congratulationSprite.AnimationState.SetAnimation(0, "good", false);
			soundId = 18;
		} else if (scorePerOneTurn >= 2750 && scorePerOneTurn < 3800 && !bCongratulation [1]) {
			setCongratulationToTrue (1);
			congratulationSprite.AnimationState.SetAnimation(0, "nice", false);
			soundId = 19;
		} else if (scorePerOneTurn >= 3800 && scorePerOneTurn < 4250 && !bCongratulation [2]) {
			setCongratulationToTrue (2);
			congratulationSprite.AnimationState.SetAnimation(0, "wow", false);
			soundId = 20;
		} else if (scorePerOneTurn >= 4250 && !bCongratulation [3]) {
			setCongratulationToTrue (3);
			congratulationSprite.AnimationState.SetAnimation(0, "amazing", false);
			soundId = 21;
		}else{
			return;
		}

		endScale = false;
		this.gameObject.SetActive (true);
		SoundController.main.Init (soundId);
	}

	public void setCongratulationToFalse(){
		for (int i=0; i<=3; i++) {
			bCongratulation[i] = false;
		}
	}

	/// <summary>
	/// Flags this band and every lower one.
	/// </summary>
	private void setCongratulationToTrue(int id){
		for (int i=0; i<=id; i++) {
			bCongratulation[i] = true;
		}
	}

	public void Scale(Vector3 to, float time, string func = "Test"){
		iTween.ScaleTo (gameObject, iTween.Hash ("scale", to, "islocal", true,
			"time", time, "easetype", iTween.EaseType.easeInOutSine, "oncomplete",func));
	}

	private IEnumerator CongratulationAnim(){
		Scale (new Vector3 (1.5f, 1.5f, 1.5f), 0.5f);
		SoundController.main.Init (soundId);
		yield return new WaitForSeconds (2);
		Scale (new Vector3 (.7f, .7f, 0.7f), 0.2f,"EndScale");
		while (!endScale) {
			yield return new WaitForSeconds (0.05f);
		}
		this.gameObject.SetActive (false);
	}

	/// <summary>
	/// Named as the oncomplete method of the shrink tween in CongratulationAnim; hides the object
	/// and clears endScale.
	/// </summary>
	public void EndScale(){
		gameObject.SetActive (false);
		endScale = false;
	}
}
