/*
 * Draws a three-segment score bar with stars. Refresh empties the bars and places the first two
 * star marks along the bar, and Init fills each segment and lights stars for a given score. Init
 * only switches stars to full, so Refresh must run first to clear stars left from an earlier
 * score.
 */
using UnityEngine;

public class LevelStars : MonoBehaviour
{
	
	
	
	public float oneStarScore;
	public float twoStarsScore;
	public float threeStarsScore;
	public UIProgressBar oneStarLine;
	public UIProgressBar twoStarsLine;
	public UIProgressBar threeStarsLine;
	public UIProgressBar moreThanStarsLine;
	public UISprite oneStarSpr;
	public UISprite twoStarsSpr;
	public UISprite threeStarsSpr;
	public float currentScore;
	
	
	
	public void Refresh()
	{
		oneStarLine.value = 0;
		twoStarsLine.value = 0;
		threeStarsLine.value = 0;
		moreThanStarsLine.value = 0;
		
		// Each star sits at its threshold's share of threeStarsScore across a span of 234 units
		// starting at -137, plus 3. For example, 1000 of 4000 gives -137 + 58.5 + 3 = -75.5. The
		// third star is not moved.
		oneStarSpr.transform.localPosition = new Vector3(-137 + oneStarScore/threeStarsScore * 234 + 3,20,0);
		twoStarsSpr.transform.localPosition = new Vector3(-137 + twoStarsScore/threeStarsScore * 234 + 3 ,20,0);
		
		oneStarSpr.spriteName = "star_empty"	;
		twoStarsSpr.spriteName = "star_empty";
		threeStarsSpr.spriteName = "star_empty";
	}
	
	
	/// <summary>
	/// Each segment fills to the smaller of score and its threshold, as a share of threeStarsScore,
	/// and a star turns full only when score is strictly above its threshold. Above three stars,
	/// the extra bar gets score/threeStarsScore times 0.82; 5000 of 4000 gives 1.025.
	/// </summary>
	public void Init(float score)
	{
		if (score <= oneStarScore) 
		{
			oneStarLine.value = score / threeStarsScore;
		} else 
		{
			oneStarLine.value = oneStarScore / threeStarsScore;
			oneStarSpr.spriteName = "star_full";
		}
		
		if (score <= twoStarsScore) 
		{
			twoStarsLine.value = score / threeStarsScore;
		} else 
		{
			twoStarsLine.value = twoStarsScore / threeStarsScore;
			twoStarsSpr.spriteName = "star_full";
		}
		
		if (score <= threeStarsScore) 
		{
			threeStarsLine.value = score / threeStarsScore;
		} else 
		{
			threeStarsLine.value = 1;
			threeStarsSpr.spriteName = "star_full";
		}
		
		if (score > threeStarsScore)
		{
			moreThanStarsLine.value = score / threeStarsScore * 0.82f;
		}
	}
	
}
