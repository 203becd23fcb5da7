/*
 * At start, shows the Russian sprite on this object's own Image for a Russian system language,
 * otherwise the English one.
 */
using UnityEngine;
using UnityEngine.UI;

public class TranslateLabelImage : MonoBehaviour
{
    public Image LabelImage;
    public Sprite Rus;
    public Sprite Eng;

    private void Start()
    {
        LabelImage = GetComponent<Image>();
        if (Application.systemLanguage == SystemLanguage.Russian)
        {
            LabelImage.sprite = Rus;
        }
        else
        {
            LabelImage.sprite = Eng;
        }
    }
}
