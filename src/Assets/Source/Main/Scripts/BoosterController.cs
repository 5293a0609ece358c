/*
 * Plays the three one-shot Spine booster animations, reached through the static main reference set
 * in Start. Lollipop and Potholder move the animation's parent to a board cell via
 * Help.getLocalPosition and mirror it when the cell is in the right half; Dryer plays in place.
 * Update fires each animation from the A, S and D keys.
 */
using UnityEngine;
using Spine.Unity;

public class BoosterController : MonoBehaviour
{
    public static BoosterController main;
    public SkeletonAnimation lollipopAnim;
    public SkeletonAnimation dryerAnim;
    public SkeletonAnimation potholderAnim;
    // Use this for initialization
    public void Start()
    {
        // main keeps its default null until Start runs, so calls made earlier find no instance.
        main = this;
    }

    public void Lollipop(int x, int y)
    {
        lollipopAnim.transform.parent.localPosition = Help.getLocalPosition(x, y);
        lollipopAnim.state.SetAnimation(0, "animation", false);
        // With 9 columns, integer division gives 4, so x 0–3 plays unflipped and x 4–8 is mirrored
        // by the negative X scale.
        if (x < LevelConfig.columns / 2)
        {
            lollipopAnim.transform.parent.localScale = new Vector3(1f, 1f, 1f);
        }
        else
        {
            lollipopAnim.transform.parent.localScale = new Vector3(-1f, 1f, 1f);
        }
    }

    public void Dryer()
    {
        dryerAnim.state.SetAnimation(0, "animation", false);
    }

    public void Potholder(int x, int y)
    {
        potholderAnim.transform.parent.localPosition = Help.getLocalPosition(x, y);
        potholderAnim.state.SetAnimation(0, "animation", false);
        if (x < LevelConfig.columns / 2)
        {
            potholderAnim.transform.parent.localScale = new Vector3(1f, 1f, 1f);
        }
        else
        {
            potholderAnim.transform.parent.localScale = new Vector3(-1f, 1f, 1f);
        }
    }

    public void Update()
    {
        if(Input.GetKeyDown(KeyCode.A))
        {
            Lollipop(4,4);
        }
        if (Input.GetKeyDown(KeyCode.S))
        {
            Dryer();
        }
        if (Input.GetKeyDown(KeyCode.D))
        {
            Potholder(4, 4);
        }
    }
}
