/*
 * Passes pointer events through a hole in a modal blocker to the UI element underneath. Each
 * handler raycasts all UI at the pointer and sorts the hits by depth. It then hands the event to
 * the nearest matching handler on the third hit or its parents, skipping itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SimpleUI
{
	public class ModalBlockerHole : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, ISubmitHandler
	{
		List<RaycastResult> _results = new List<RaycastResult>();

		public void OnPointerClick(PointerEventData eventData)
		{
			SortedRaycast(eventData, _results);
			// Fewer than three hits means nothing lies under the two topmost ones, so the event
			// goes nowhere.
			if (_results.Count >= 3)
			{
				var comp = _results[2].gameObject.GetComponentInParent<IPointerClickHandler>();

				if (comp != null && comp != (IPointerClickHandler)this)
				{
					comp.OnPointerClick(eventData);
				}
			}
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			SortedRaycast(eventData, _results);
			if (_results.Count >= 3)
			{
				var comp = _results[2].gameObject.GetComponentInParent<IPointerDownHandler>();

				// Down and up also require the receiving behaviour to be enabled; click, enter and
				// exit do not check this.
				if (comp != null && comp != (IPointerDownHandler)this && (comp as MonoBehaviour).enabled)
				{
					comp.OnPointerDown(eventData);
				}
			}
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			SortedRaycast(eventData, _results);
			if (_results.Count >= 3)
			{
				var comp = _results[2].gameObject.GetComponentInParent<IPointerUpHandler>();

				if (comp != null && comp != (IPointerUpHandler)this && (comp as MonoBehaviour).enabled)
				{
					comp.OnPointerUp(eventData);
				}
			}
		}

		/// <summary>
		/// Sorts deepest first, so depth 5 comes ahead of depth 2 and index 0 is the frontmost
		/// graphic. Every handler reuses the shared _results list.
		/// </summary>
		static void SortedRaycast(PointerEventData eventData, List<RaycastResult> results)
		{
			EventSystem.current.RaycastAll(eventData, results);
			results.Sort((r1, r2) => r2.depth.CompareTo(r1.depth));
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			SortedRaycast(eventData, _results);
			if (_results.Count >= 3)
			{
				var comp = _results[2].gameObject.GetComponentInParent<IPointerEnterHandler>();

				if (comp != null && comp != (IPointerEnterHandler)this)
				{
					comp.OnPointerEnter(eventData);
				}
			}
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			SortedRaycast(eventData, _results);
			if (_results.Count >= 3)
			{
				var comp = _results[2].gameObject.GetComponentInParent<IPointerExitHandler>();
				if (comp != null && comp != (IPointerExitHandler)this)
				{
					comp.OnPointerExit(eventData);
				}
			}
		}

		public void OnSubmit(BaseEventData baseData)
		{
			// Only submit events that are pointer events are handled; any other event returns at
			// once.
			PointerEventData eventData = baseData as PointerEventData;
			if (eventData == null) return;
			SortedRaycast(eventData, _results);
			if (_results.Count >= 3)
			{
				// Submit is forwarded as OnPointerExit to the handler found under the pointer.
				var comp = _results[2].gameObject.GetComponentInParent<IPointerExitHandler>();
				if (comp != null && comp != (IPointerExitHandler)this)
				{
					comp.OnPointerExit(eventData);
				}
			}
		}
	}
}
