/*
 * Counts a collected doll in GameManager, then passes the action to the linked DollDetection.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

//Нажатие на ящик в центре
public class TakeDoll:MonoBehaviour
{
    public DollDetection doll;

    public void Action()
    {
        GameManager.Instance.CollectedDoll++;
        doll.Action();
    }
}
