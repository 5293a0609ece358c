/*
 * Sets the animator's happy and sad bools. Init clears both, while Happy and Sad only set theirs
 * to true, so Init is what resets them.
 */
using UnityEngine;

public class BoyController : MonoBehaviour
{
    public Animator animator;
    // Use this for initialization
    public void Init()
    {
        animator.SetBool("happy", false);
        animator.SetBool("sad", false);
    }

    public void Happy()
    {
        animator.SetBool("happy", true);
    }

    public void Sad()
    {
        animator.SetBool("sad", true);
    }
}
