/*
 * Shows an unlock message for a recipe. When it is closed, it returns from the game view to the
 * menu and clears the board and pooled objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class ReciepeUnlockPopUp : PopUp
{
    public GameObject game;
    public GameObject menu;
    public UISprite image;
    public UILabel description;

    public List<string> reciepesName;
    public List<string> reciepesNameDesc;

    public void Init(int n)
    {
        // n is one-based: 1 selects the first entry of both lists, which must line up by index.
        n--;
        Show();
        image.spriteName = reciepesName[n];
        description.text = "You unloked " + reciepesNameDesc[n] + " reciepe!";
        image.width = image.GetAtlasSprite().width;
        image.height = image.GetAtlasSprite().height;
    }

    public void Close()
    {
        Hide();
        menu.SetActive(true);
        game.SetActive(false);
        LevelController.main.turorController.Show(9915, 0.7f);
        LevelController.main.squaresController.Clear();
        PoolObjects.main.Clear();
    }

    public void Claim()
    {

    }
}
