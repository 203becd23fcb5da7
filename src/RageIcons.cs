/*
 * Swaps one Image's sprite between a normal and a rage picture when Change is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class RageIcons : MonoBehaviour
{
    public Image Image;
    public Sprite Normal;
    public Sprite Rage;

    public void Change(bool rage)
    {
        Image.sprite = rage ? Rage : Normal;
    }
}
