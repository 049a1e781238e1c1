/*
 * Lets code listen for the pointer going down on a UI object: AddEventListener gets the object's
 * listener, adding one when it has none, and its OnPointDown runs with the object when pressed.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EventListener : MonoBehaviour, IPointerDownHandler
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate OnPointDown;

    public static EventListener AddEventListener(GameObject go)
    {
        EventListener listener = go.GetComponent<EventListener>();
        if (listener == null)
        {
            listener = go.AddComponent<EventListener>();
        }
        return listener;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (OnPointDown != null)
        {
            OnPointDown(gameObject);
        }
    }
}
