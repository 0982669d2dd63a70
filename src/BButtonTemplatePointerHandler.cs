/*
 * Forwards Unity's pointer exit, down and up events to EventTrigger callbacks set in the
 * inspector. A button's reactions to pressing, releasing and leaving can then be wired in the
 * editor without code.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BButtonTemplatePointerHandler : MonoBehaviour, IPointerExitHandler, IPointerUpHandler, IPointerDownHandler
{
    [SerializeField] private EventTrigger.TriggerEvent pointerExit;
    [SerializeField] private EventTrigger.TriggerEvent pointerDown;
    [SerializeField] private EventTrigger.TriggerEvent pointerUp;

    public void OnPointerExit(PointerEventData eventData)
    {
        // The null checks mean an unassigned serialized event is skipped rather than invoked.
        if (pointerExit != null)
        {
            pointerExit.Invoke(eventData);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (pointerUp != null)
        {
            pointerUp.Invoke(eventData);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (pointerDown != null)
        {
            pointerDown.Invoke(eventData);
        }
    }
}
