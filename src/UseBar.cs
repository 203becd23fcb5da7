/*
 * Registers itself with CanvasElements and hides itself on start, then swaps filler and icon
 * sprites between the normal pair and the h pair on Normal or Special.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UseBar : MonoBehaviour
{
    public Image filler;
    public Image icon;

    public Sprite normal_filler, h_filler;
    public Sprite normal_icon, h_icon;

    void Start()
    {
        CanvasElements.Instance.UseBar = this;
        gameObject.SetActive(false);
    }

    public void Normal()
    {
        filler.sprite = normal_filler;
        icon.sprite = normal_icon;
    }

    public void Special()
    {
        filler.sprite = h_filler;
        icon.sprite = h_icon;
    }
}
