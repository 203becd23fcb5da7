/*
 * Passes a button press on to the linked AidDetection.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class TakeAid : MonoBehaviour
{

    public AidDetection aid;

    public void Action()
    {
        aid.Action();
    }
}
