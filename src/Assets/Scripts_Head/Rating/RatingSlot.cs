/*
 * Fills one leaderboard row with a name, score and place. A row named "Me" shows the me object in
 * place of the icon texture.
 */
using UnityEngine;

public class RatingSlot : MonoBehaviour
{
    public GameObject me;
    public UITexture iconTexture;
    public UILabel nameLbl;
    public UILabel scoreLbl;
    public UILabel placeLbl;

    public void Init(Texture tex, string name, string score, string place)
    {
        // The match is exact and case-sensitive, so only the literal name "Me" gets the me marker.
        if(name != "Me")
        {
            iconTexture.gameObject.SetActive(true);
            me.SetActive(false);

            iconTexture.mainTexture = tex;
        }
        else
        {
            iconTexture.gameObject.SetActive(false);
            me.SetActive(true);
        }

        nameLbl.text = name;
        scoreLbl.text = score;
        placeLbl.text = place;
    }
}
