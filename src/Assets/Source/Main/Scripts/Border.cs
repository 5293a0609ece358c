/*
 * Draws the outline pieces around one board cell from the types of its eight neighbours. Init
 * shows the main sprite only on cells of type None, shows each of the four edge lines when this
 * cell is None and the neighbour on that side passes CheckSquare, then trims each line's width and
 * offset from the diagonals at its ends. Each corner then picks one of two sprites or hides. Init
 * and ShowMask switch mask and maskFX by the cell's type, and HideMask turns both off.
 */
using UnityEngine;
using System.Collections.Generic;

public class Border : MonoBehaviour
{
    public Square square;
    public UISprite main;
    public List<UISprite> lines;
    public List<UISprite> corner;
    public GameObject mask;
    public GameObject maskFX;

    public void Init()
    {
        // CheckSquare fails only for a None square, so the main sprite shows exactly when this
        // cell's type is None.
        if (!CheckSquare(square))
            main.gameObject.SetActive(true);
        else
            main.gameObject.SetActive(false);
        if (square.squareType == SquareType.Empty)
            mask.SetActive(true);
        else
            mask.SetActive(false);
        if (square.squareType != SquareType.None)
            maskFX.SetActive(true);
        else
            maskFX.SetActive(false);
        // Defaults are applied first on every call: width 84, centred 54 units out. lines[0..3]
        // are right, left, top and down. The later steps change these only when the diagonals call
        // for it.
        lines[0].width = 84;
        lines[1].width = 84;
        lines[2].width = 84;
        lines[3].width = 84;
        lines[0].transform.localPosition = new Vector2(54, 0);
        lines[1].transform.localPosition = new Vector2(-54, 0);
        lines[2].transform.localPosition = new Vector2(0, 54);
        lines[3].transform.localPosition = new Vector2(0, -54);
        
        // Example: a None cell with a non-None cell to its right shows lines[0]; a non-None cell
        // never shows any edge line.
        if (CheckSquare(square.GetNeighborRight()) && !CheckSquare(square))
            lines[0].gameObject.SetActive(true);
        else
            lines[0].gameObject.SetActive(false);

        if (CheckSquare(square.GetNeighborLeft()) && !CheckSquare(square))
            lines[1].gameObject.SetActive(true);
        else
            lines[1].gameObject.SetActive(false);

        if (CheckSquare(square.GetNeighborTop()) && !CheckSquare(square))
            lines[2].gameObject.SetActive(true);
        else
            lines[2].gameObject.SetActive(false);

        if (CheckSquare(square.GetNeighborDown()) && !CheckSquare(square))
            lines[3].gameObject.SetActive(true);
        else
            lines[3].gameObject.SetActive(false);

        // Width comes from the two diagonals at that side's ends. If both pass, the width is 100
        // at the default spot. If only one passes, the width is 92 and the line shifts 4 units
        // toward that diagonal (right-down alone moves lines[0] to (54, -4)). If neither passes,
        // the 84 default stays. This runs even when the line is hidden.
        if (CheckSquare(square.GetNeighborRightTop()) && CheckSquare(square.GetNeighborRightDown()))
            lines[0].width = 100;
        else if (!CheckSquare(square.GetNeighborRightTop()) && CheckSquare(square.GetNeighborRightDown()))
        {
            lines[0].width = 92;
            lines[0].transform.localPosition = new Vector2(54, -4);
        }
        else if (!CheckSquare(square.GetNeighborRightDown()) && CheckSquare(square.GetNeighborRightTop()))
        {
            lines[0].width = 92;
            lines[0].transform.localPosition = new Vector2(54, 4);
        }

        if (CheckSquare(square.GetNeighborLeftDown()) && CheckSquare(square.GetNeighborLeftTop()))
            lines[1].width = 100;
        else if (!CheckSquare(square.GetNeighborLeftDown()) && CheckSquare(square.GetNeighborLeftTop()))
        {
            lines[1].width = 92;
            lines[1].transform.localPosition = new Vector2(-54, 4);
        }
        else if (!CheckSquare(square.GetNeighborLeftTop()) && CheckSquare(square.GetNeighborLeftDown()))
        {
            lines[1].width = 92;
            lines[1].transform.localPosition = new Vector2(-54, -4);
        }

        if (CheckSquare(square.GetNeighborRightTop()) && CheckSquare(square.GetNeighborLeftTop()))
            lines[2].width = 100;
        else if (!CheckSquare(square.GetNeighborRightTop()) && CheckSquare(square.GetNeighborLeftTop()))
        {
            lines[2].width = 92;
            lines[2].transform.localPosition = new Vector2(-4,54);
        }
        else if (!CheckSquare(square.GetNeighborLeftTop()) && CheckSquare(square.GetNeighborRightTop()))
        {
            lines[2].width = 92;
            lines[2].transform.localPosition = new Vector2(4, 54);
        }

        if (CheckSquare(square.GetNeighborLeftDown()) && CheckSquare(square.GetNeighborRightDown()))
            lines[3].width = 100;
        else if (!CheckSquare(square.GetNeighborLeftDown()) && CheckSquare(square.GetNeighborRightDown()))
        {
            lines[3].width = 92;
            lines[3].transform.localPosition = new Vector2(4, -54);
        }
        else if (!CheckSquare(square.GetNeighborRightDown()) && CheckSquare(square.GetNeighborLeftDown()))
        {
            lines[3].width = 92;
            lines[3].transform.localPosition = new Vector2(-4, -54);
        }

        // corner[0..3] are right-top, left-top, right-down and left-down. tile_0 needs the
        // diagonal and both adjacent sides to pass and this cell to be None. tile_1 needs the
        // diagonal to pass and both adjacent sides to fail, with no check of this cell's own type.
        if (CheckSquare(square.GetNeighborRightTop()) && CheckSquare(square.GetNeighborRight()) && CheckSquare(square.GetNeighborTop()) && !CheckSquare(square))
        {
            corner[0].gameObject.SetActive(true);
            corner[0].spriteName = "tile_0";
        }
        else if (CheckSquare(square.GetNeighborRightTop()) && !CheckSquare(square.GetNeighborRight()) && !CheckSquare(square.GetNeighborTop()))
        {
            corner[0].gameObject.SetActive(true);
            corner[0].spriteName = "tile_1";
        }
        else
            corner[0].gameObject.SetActive(false);

        if (CheckSquare(square.GetNeighborLeftTop()) && CheckSquare(square.GetNeighborLeft()) && CheckSquare(square.GetNeighborTop()) && !CheckSquare(square))
        {
            corner[1].gameObject.SetActive(true);
            corner[1].spriteName = "tile_0";
        }
        else if(CheckSquare(square.GetNeighborLeftTop()) && !CheckSquare(square.GetNeighborLeft()) && !CheckSquare(square.GetNeighborTop()))
        {
            corner[1].gameObject.SetActive(true);
            corner[1].spriteName = "tile_1";
        }
        else
            corner[1].gameObject.SetActive(false);

        if (CheckSquare(square.GetNeighborRightDown()) && CheckSquare(square.GetNeighborRight()) && CheckSquare(square.GetNeighborDown()) && !CheckSquare(square))
        {
            corner[2].gameObject.SetActive(true);
            corner[2].spriteName = "tile_0";
        }
        else if(CheckSquare(square.GetNeighborRightDown()) && !CheckSquare(square.GetNeighborRight()) && !CheckSquare(square.GetNeighborDown()))
        {
            corner[2].gameObject.SetActive(true);
            corner[2].spriteName = "tile_1";
        }
        else
            corner[2].gameObject.SetActive(false);

        if (CheckSquare(square.GetNeighborLeftDown()) && CheckSquare(square.GetNeighborLeft()) && CheckSquare(square.GetNeighborDown()) && !CheckSquare(square))
        {
            corner[3].gameObject.SetActive(true);
            corner[3].spriteName = "tile_0";
        }
        else if (CheckSquare(square.GetNeighborLeftDown()) && !CheckSquare(square.GetNeighborLeft()) && !CheckSquare(square.GetNeighborDown()))
        {
            corner[3].gameObject.SetActive(true);
            corner[3].spriteName = "tile_1";
        }
        else
            corner[3].gameObject.SetActive(false);
    }

    /// <summary>
    /// Uses the same rules as Init: mask only for Empty cells, maskFX for every type except None.
    /// </summary>
    public void ShowMask()
    {
        if (square.squareType == SquareType.Empty)
            mask.SetActive(true);
        else
            mask.SetActive(false);
        if (square.squareType != SquareType.None)
            maskFX.SetActive(true);
        else
            maskFX.SetActive(false);
    }

    public void HideMask()
    {
        mask.SetActive(false);
        maskFX.SetActive(false);
    }

    /// <summary>
    /// A null square counts the same as any type other than None; only a None square returns false.
    /// </summary>
    public bool CheckSquare(Square sq)
    {
        if (sq == null)
            return true;
        if (sq.squareType != SquareType.None)
            return true;
        return false;
    }
}
