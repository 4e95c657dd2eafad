/*
 * Declares a hover callback that the event system can dispatch with pointer event data.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public interface IGvrPointerHoverHandler : IEventSystemHandler
{
    void OnGvrPointerHover(PointerEventData eventData);
}
