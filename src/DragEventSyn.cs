using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Passes drags on to the parent ScrollRect so a nested child doesn't swallow them.
/// </summary>
public class DragEventSyn : MonoBehaviour, IEndDragHandler, IBeginDragHandler, IDragHandler
{
    public  ScrollRect parentScrollRect;
    void Start()
    {
        if (parentScrollRect == null)
        {
            // Searches from the parent upward, so a ScrollRect on this same object is passed over.
            parentScrollRect = transform.parent.GetComponentInParent<ScrollRect>();
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        parentScrollRect.OnEndDrag(eventData);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        parentScrollRect.OnBeginDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        parentScrollRect.OnDrag(eventData);
    }
}
