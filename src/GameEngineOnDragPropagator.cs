/*
 * Forwards drag begin, drag and end events to every component in targets, but only once the
 * pointer has moved past the set thresholds from where it was pressed. The begin event is sent
 * late, on the first drag that passes the thresholds, so targets always get a begin before any
 * drag or end.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Each target must implement all three handler interfaces, or the cast throws InvalidCastException
/// when an event is forwarded.
/// </summary>
public class GameEngineOnDragPropagator : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler {

	public Component[] targets;
	public float threshold = 0;
	public float thresholdHorizonal = 0;
	public float thresholdVertical = 0;

	bool beginCalled = false;

	/// <summary>
	/// Each threshold above zero must be met, so with thresholdHorizonal 10, a press at x 100 and
	/// the pointer at x 105 gives 5 &lt; 10 and returns false.
	/// </summary>
	private bool IsThresholdReached(PointerEventData eventData) {
		if (thresholdHorizonal > 0) {
			if (System.Math.Abs(eventData.pressPosition.x - eventData.position.x) < thresholdHorizonal) return false; 
		}
		if (thresholdVertical > 0) {
			if (System.Math.Abs(eventData.pressPosition.y - eventData.position.y) < thresholdVertical) return false; 
		}
		if (threshold > 0) {
			if (Vector3.Distance(eventData.pressPosition, eventData.position) < threshold) return false;
		}
		return true;
	}

	public void OnBeginDrag (PointerEventData	eventData) {
		if (!IsThresholdReached(eventData)) return;
		beginCalled = true;
		foreach (Component target in targets) {
			((IBeginDragHandler)target).OnBeginDrag(eventData);
		}
	}

	public void OnEndDrag (PointerEventData	eventData) {
		// End is forwarded only if begin was, so a drag that never passed the thresholds stays
		// hidden from targets.
		if (beginCalled) {
			foreach (Component target in targets) {
				((IEndDragHandler)target).OnEndDrag(eventData);
			}
		}
		beginCalled = false; 

	}

	public void OnDrag (PointerEventData	eventData) {
		if (!IsThresholdReached(eventData)) return;
		if (!beginCalled) this.OnBeginDrag(eventData);
		foreach (Component target in targets) {
			((IDragHandler)target).OnDrag(eventData);
		}
	}

}
