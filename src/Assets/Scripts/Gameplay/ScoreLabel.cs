/*
 * Shows a floating score popup: Init adds the score to the level total and, when it is nonzero,
 * grows the label to 1.5 scale over 0.51 s, shrinks it to 0.7, and hides it once iTween calls
 * EndScale.
 */
using System.Collections;
using UnityEngine;

public class ScoreLabel : MonoBehaviour
{
	public void Init(int score, Color32 color)
	{
		LevelController.main.UpdateScore(score);
		// Zero still reaches UpdateScore but shows nothing; endScale is set so no popup waits.
		if (score == 0)
		{
			this.endScale = true;
		}
		else
		{
			this.endScale = false;
			base.gameObject.SetActive(true);
			this.lbl.text = string.Empty + score;
			this.lbl.color = color;
			base.StartCoroutine(this.ScoreAnim());
		}
	}

	public void Scale(Vector3 to, float time, string func = "Test")
	{
		iTween.ScaleTo(base.gameObject, iTween.Hash("scale", to, "islocal", true, "time", time, "easetype", iTween.EaseType.linear, "oncomplete", func));
	}

	private IEnumerator ScoreAnim()
	{
		this.Scale(new Vector3(1.5f, 1.5f, 1f), 0.51f, "Test");
		yield return new WaitForSeconds(0.51f);
		this.Scale(new Vector3(0.7f, 0.7f, 0.7f), 0.17f, "EndScale");
		// Polls every 0.05 s until the shrink tween's oncomplete sets endScale.
		while (!this.endScale)
		{
			yield return new WaitForSeconds(0.05f);
		}
		base.gameObject.SetActive(false);
		yield break;
	}

	public void EndScale()
	{
		this.endScale = true;
	}

	public UILabel lbl;

	public bool endScale;
}
