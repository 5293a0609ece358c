/*
 * Lays out a pool of Border objects over the board and places four fx border transforms around it.
 * Init pairs borders[i] with LevelController.main.squares[i], initialises and positions each one,
 * and hides the surplus, so the pool needs at least as many entries as there are squares.
 * ShowMasks toggles each border's masks and either places the fx borders or parks them. Hide parks
 * every fx border at x 2000 and, if asked, hides all borders.
 */
using UnityEngine;
using System.Collections.Generic;

public class BorderController : MonoBehaviour
{
    public List<Border> borders;
    public List<Transform> fxborders;
    public Transform ts;
    // Use this for initialization
    public void Init()
    {
        // ts is optional; when it is set, its scale is copied onto this object.
        if (ts != null)
            transform.localScale = ts.localScale;
        for (int i = 0; i < LevelController.main.squares.Count; i++)
        {
            borders[i].square = LevelController.main.squares[i];
            borders[i].gameObject.SetActive(true);
            borders[i].Init();
            borders[i].transform.localPosition = LevelController.main.squares[i].transform.localPosition;
        }
        for (int i = LevelController.main.squares.Count; i < borders.Count; i++)
            borders[i].gameObject.SetActive(false);
        // Each fx border sits 1000 plus 50 per column or row out from the centre. For example, 8
        // columns puts fxborders[0] at x 1400 and fxborders[1] at x -1400.
        fxborders[0].localPosition = new Vector3(1000 + LevelConfig.columns * 50, 0, 50);
        fxborders[1].localPosition = new Vector3(-1000 - LevelConfig.columns * 50, 0, 50);
        fxborders[2].localPosition = new Vector3(0, 1000 + LevelConfig.rows * 50, 50);
        fxborders[3].localPosition = new Vector3(0, -1000 - LevelConfig.rows * 50, 50);
    }

    public void ShowMasks(bool t)
    {
        if (t)
        {
            fxborders[0].localPosition = new Vector3(1000 + LevelConfig.columns * 50, 0, 50);
            fxborders[1].localPosition = new Vector3(-1000 - LevelConfig.columns * 50, 0, 50);
            fxborders[2].localPosition = new Vector3(0, 1000 + LevelConfig.rows * 50, 50);
            fxborders[3].localPosition = new Vector3(0, -1000 - LevelConfig.rows * 50, 50);
        }
        else
            Hide();
        // Only the first squares.Count borders are touched, matching those paired in Init.
        for (int i = 0; i < LevelController.main.squares.Count; i++)
            if(t)
                borders[i].ShowMask();
            else
                borders[i].HideMask();
    }
    public void HideBorder()
    {
        foreach (Border bd in borders)
            bd.gameObject.SetActive(false);
    }

    public void Hide(bool t = false)
    {
        foreach (Transform fxbd in fxborders)
            fxbd.localPosition = new Vector3(2000, 0, 50);
        if(t)
            HideBorder();
    }
}
