/*
 * Replaces this build piece with a next-level prefab. The coroutine instantiates it, waits a
 * frame, places it under the same parent at the same local position and rotation, waits another
 * frame, copies this piece's stability onto the new object's Stability, moves each direct child
 * that has a Stability under the new object, and destroys this one. Both this object and the new
 * one need a Stability component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Core.Building {
	public class Upgrading : MonoBehaviour
	{
		[SerializeField]
		private GameObject _nextLevelObject;

		private GameObject _nextLevelObjectTemp;

		/// <summary>
		/// The context menu entry lets the upgrade be started from the inspector.
		/// </summary>
		[ContextMenu ("UpgradeBuild")]

		public void UpgradeBuild () {
			StartCoroutine (BuildUpgrading ());
		}

		private IEnumerator BuildUpgrading () {
			yield return PlaceNextLevelObject ();

			Stability stabilityToNextLevelObject = _nextLevelObjectTemp.GetComponent<Stability> ();
			Stability selfStability = GetComponent<Stability> ();

			stabilityToNextLevelObject.SetStability (selfStability.GetStability ());
			ReplaceChildren ();

			Destroy (gameObject);
		}

		private IEnumerator PlaceNextLevelObject () {
			_nextLevelObjectTemp = Instantiate (_nextLevelObject);

			yield return null;

			_nextLevelObjectTemp.transform.SetParent (transform.parent);
			_nextLevelObjectTemp.transform.localPosition = transform.localPosition;
			_nextLevelObjectTemp.transform.localRotation = transform.localRotation;

			yield return null;
		}

		private void ReplaceChildren () {
			// Children are gathered first because reparenting inside the GetChild loop would shift
			// child indices and skip entries.
			List<Transform> buildObjects = new List<Transform> ();
			for (int i = 0; i < transform.childCount; i++) {
				Stability childStability = transform.GetChild (i).GetComponent<Stability> ();
				if (childStability == null)
					continue;
				buildObjects.Add (childStability.transform);
			} 

			for (int i = 0; i < buildObjects.Count; i++) {
				buildObjects[i].SetParent (_nextLevelObjectTemp.transform);
			}
		}
	}
}
