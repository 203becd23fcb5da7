/*
 * Starts the movement stick in TouchInput with the pointer's id when a pointer enters this
 * element; leaving it does nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Stick:MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
        TouchInput.instance.StickBegin(eventData.pointerId);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
    }
}
