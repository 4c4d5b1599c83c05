/*
 * Lets the player drag from one object to another. A press records the pointer in canvas
 * coordinates. Dragging stretches an arrow on the canvas and picks its sprite by whether the model
 * accepts the target under the pointer. Release hides the arrow and hands source and target to the
 * model. TargetOnly objects and the model's template never act as the source.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Draggable : MonoBehaviour {
	private PlanetModel model;
	private GameObject arrow;
	private Vector3 start;
	private Canvas canvas;

	public bool TargetOnly;

	// Use this for initialization
	void Start () {
		// Finds scene objects by name, so objects with these names must exist when Start runs.
		model = GameObject.Find ("Planet Model").GetComponent<PlanetModel> ();
		canvas = GameObject.Find ("Canvas").GetComponent<Canvas>();
		arrow = GameObject.Find ("Arrow");
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnMouseDown () {
		if (!TargetOnly && this.gameObject != model.PlanetTemplate) {
			Vector3 v3 = canvas.worldCamera.ScreenToViewportPoint(Input.mousePosition);
			start = GetCanvasPoint(v3);
		}
	}

	void OnMouseUp () {
		if (!TargetOnly && this.gameObject != model.PlanetTemplate) {
			// Moving the arrow far off the canvas hides it.
			arrow.GetComponent<RectTransform>().transform.localPosition = new Vector3 (0, 1000, 0);
			Draggable target = GetDropTarget ();

			if (target != null && target != this) {
				model.Drag (this, target);
			}
		}
	}

	void OnMouseDrag () {
		if (!TargetOnly && this.gameObject != model.PlanetTemplate) {
			Vector3 v3 = canvas.worldCamera.ScreenToViewportPoint(Input.mousePosition);
			Vector3 end = GetCanvasPoint(v3);

			// The arrow appears only after 50 canvas units of travel. It sits at the midpoint and
			// is rotated 180 degrees from the start-to-end direction, so a drag straight to the
			// right gives 180.
			if ((end-start).magnitude > 50) {
				arrow.GetComponent<RectTransform>().transform.localPosition = Vector3.Lerp(end, start, 0.5f);
    			float angle = Mathf.Atan2(end.y-start.y, end.x-start.x) * 180 / Mathf.PI + 180;
				arrow.GetComponent<RectTransform>().transform.localRotation = Quaternion.Euler(0, 0, angle);
				// scale the arrow
				arrow.GetComponent<SpriteRenderer> ().size = new Vector2 ((end - start).magnitude / 100, 0.8f);
			}
		}

		Draggable target = GetDropTarget ();

		if (target != null && target != this && model.AcceptDrag (this, target)) {
			arrow.GetComponent<SpriteRenderer> ().sprite = model.Arrows [0];
		} else {
			arrow.GetComponent<SpriteRenderer> ().sprite = model.Arrows [1];
		}
	}

	Vector3 GetPoint (GameObject g) {
		Vector3 v3 = canvas.worldCamera.WorldToViewportPoint (g.transform.position);
		return GetCanvasPoint (v3);
	}

	Vector3 GetCanvasPoint (Vector3 v) {
		RectTransform r = canvas.GetComponent<RectTransform> ();
		// Maps viewport coordinates (0 to 1) to canvas-local ones centred on the canvas; with an
		// 800×600 canvas, (1, 1) becomes (400, 300).
		return new Vector3 (v.x * r.sizeDelta.x - r.sizeDelta.x * 0.5f, v.y * r.sizeDelta.y - r.sizeDelta.y * 0.5f, 0);
	}

	Draggable GetDropTarget () {
		Draggable target = null;

		RaycastHit hit;
		Ray ray = canvas.worldCamera.ScreenPointToRay (Input.mousePosition);
		// A physics hit decides the result even when its object has no Draggable; UI elements are
		// tested only when the ray hits no collider.
		if (Physics.Raycast (ray, out hit)) {
			if (hit.collider != null) {
				target = hit.collider.gameObject.GetComponent<Draggable>();
			}
		} else {
			var m_Raycaster = canvas.gameObject.GetComponent<GraphicRaycaster>();
			EventSystem m_EventSystem = EventSystem.current;
			PointerEventData m_PointerEventData = new PointerEventData(m_EventSystem);
			m_PointerEventData.position = Input.mousePosition;
			List<RaycastResult> results = new List<RaycastResult>();
			m_Raycaster.Raycast(m_PointerEventData, results);
			foreach (RaycastResult result in results) {
				target = result.gameObject.GetComponent<Draggable> ();
				if (target != null) {
					break;
				}
			}
		}

		return target;
	}
}
