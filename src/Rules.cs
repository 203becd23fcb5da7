/*
 * Fills a label once, at start, with rules text chosen by system language and by whether the local
 * player is the hunter.
 */
using UnityEngine;
using UnityEngine.UI;

public class Rules : MonoBehaviour
{

    public Text Label;
    /// <summary>
    /// Rus and Eng only hold the chosen text, each set just before it is shown.
    /// </summary>
    string Rus;
    string Eng;
    // Use this for initialization
    void Start()
    {
        // Only a Russian system language gets Russian text; every other language falls through to
        // English.
        if (Application.systemLanguage == SystemLanguage.Russian)
        {
            // The role is read from GameManager, so its Instance must already exist when this
            // Start runs.
            if (GameManager.Instance.PlayerIsHunter)
            {
                Rus = "Ваша роль: Слендер. \n Задача: Поймать всех студентов до того как они найдут все куклы. Найденная кукла - минус жизнь Слендера. Куклы находятся в ящиках. \n\n нажмите для продолжения";
            }
            else
            {
                Rus = "Ваша роль: Студент. \n Задача: Найти и уничтожить 5 кукол Слендера. Куклы находятся в ящиках. \n\n нажмите для продолжения";
            }
            Label.text = Rus;
        }
         else
            {
            if (GameManager.Instance.PlayerIsHunter)
            {
                Eng = "You are Slender. \n Your task is to find and eliminate all the students before they can find all the dolls. Each doll found reduces your life by 1. Dolls are found in chests. \n\n tap to continue";

            }
            else
            {
                Eng = "You are a Student. \n Your task is to find and destroy 5 Slender dolls. Dolls are found in chests.\n\n tap to continue";
            }
            Label.text = Eng;
        }
        
    }
}
