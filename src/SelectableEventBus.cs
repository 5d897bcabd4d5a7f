/*
 * Relays each pointer-down to a UnityEvent and to a callback given this object's Selectable.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SelectableEventBus : MonoBehaviour, IPointerDownHandler
{
	public UnityEvent PointerDownEvent;
	/// <summary>
	/// Starts as a no-op, so invoking it needs no subscriber.
	/// </summary>
	public System.Action<Selectable> PointerDownAction = (Selectable a) => { };

	public void OnPointerDown(PointerEventData eventData)
	{
		PointerDownEvent.Invoke();
		PointerDownAction.Invoke(GetComponent<Selectable>());
	}
}
