/*
 * Opens and closes the menu through the animator's "Open" flag.
 */
using UnityEngine;

public class Menu : MonoBehaviour
{
    public Animator Anim;

    public void HideMenu()
    {
        Anim.SetBool("Open", false);
    }

    public void ShowMenu()
    {
        Anim.SetBool("Open", true);
    }
}
