using UnityEngine;
using UnityEngine.EventSystems;

//Just used to receive IDragHandler and IEndDragHandler events and forward them to the rest of the gameObject with SendMessage()
public class BDragEventHandler : MonoBehaviour, IDragHandler, IEndDragHandler {

	/// <summary>
	/// Forwards to this object and its parents only. If there is no receiver, nothing happens.
	/// </summary>
	public void OnDrag (PointerEventData eventData) {
		SendMessageUpwards ("onDrag", SendMessageOptions.DontRequireReceiver);
	}

	public void OnEndDrag (PointerEventData eventData) {
		SendMessageUpwards ("onDragEnded", SendMessageOptions.DontRequireReceiver);
	}
}
