/*
 * At start, replaces this object's Text with the translation of Parameter; without a Text it does
 * nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class TranslationLabel : MonoBehaviour
{
    public string Parameter;

    private void Start()
    {
        if (GetComponent<Text>())
        {
            GetComponent<Text>().text = TranslationManager.Instance.GetTranslation(Parameter);
        }
    }
}
