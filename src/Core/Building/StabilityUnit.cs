/*
 * Serializable stability calculation for preview elements, reset and recomputed by
 * PreBuildingUnit. It uses the same ray scheme as Stability but reads AbstractStability
 * components, skips only the one passed in, and always reparents the given transform to the
 * strongest supporter found, or to the root when none is hit. Remove collects the StabilityUnits
 * of all BuildUnits under an element, recomputes them, destroys those below their minimum and then
 * destroys the element.
 */
using System;
using UnityEngine;

namespace Core.Building {
	[Serializable]
	public class StabilityUnit {
		[SerializeField]
		private float _minStability = 15f;
		[SerializeField]
		private float _stabilityGain = 0.50f;
		[SerializeField]
		private float _rayLength = 0.25f;
		[SerializeField]
		private LayerMask _buildingLayers;
		[SerializeField]
		private Transform[] _anchorTrans;
		[SerializeField]
		private Vector3[] _stabilityDirections;
		[SerializeField]
		private float _stability;
		[SerializeField]
		private Transform _parentTrans;

		public void SetStability (float value) {
			_stability = value;
		}

		public void SetNullParent () {
			_parentTrans = null;
		}

		public float GetStability () {
			return _stability;
		}

		public float GetMinStability () {
			return _minStability;
		}

		public Transform GetParent () {
			return _parentTrans;
		}
		
		public void CalculateStability (AbstractStability stability, Transform selfTrans) {
			_stability = 0.0f;
			_parentTrans = null;
			float maxStability = Mathf.NegativeInfinity;

			for (int i = 0; i < _anchorTrans.Length; i++) {
				for (int j = 0; j < _stabilityDirections.Length; j++) {
					Ray ray = new Ray (_anchorTrans[i].position, _anchorTrans[i].TransformDirection (_stabilityDirections[j]));
					Debug.DrawLine (ray.origin, ray.origin + ray.direction * _rayLength, Color.white);
					RaycastHit[] sortHits = Physics.RaycastAll (ray, _rayLength, _buildingLayers, QueryTriggerInteraction.Ignore);
					for (int k = 0; k < sortHits.Length; k++) {
						AbstractStability abstractStability = sortHits[k].transform.GetComponent<AbstractStability> ();

						// Unlike Stability, preview pieces are not filtered out here.
						if (abstractStability == null || abstractStability == stability)
							continue;
						
						float newStability = abstractStability.GetStability ();
						if (newStability >= maxStability) {
							maxStability = newStability;
							_parentTrans = abstractStability.transform;
							_stability = maxStability * _stabilityGain;
						}
					}
				}
			}

			selfTrans.SetParent (_parentTrans);
		}

		public void Remove (Transform buildElement, AbstractStability selfStability) {
			// Index i in allStabilityUnits lines up with allBuildUnits[i], which supplies that
			// unit's transform and GameObject below.
			BuildUnit[] allBuildUnits = buildElement.GetComponentsInChildren<BuildUnit> ();
			StabilityUnit[] allStabilityUnits = new StabilityUnit[allBuildUnits.Length];

			for (int i = 0; i < allStabilityUnits.Length; i++) {
				allStabilityUnits[i] = allBuildUnits[i].GetStabilityUnit ();
			}
			_stability = 0.0f;
			buildElement.SetParent (null);

			for (int i = 0; i < allStabilityUnits.Length; i++) {
				for (int j = 0; j < allStabilityUnits.Length; j++) {
					if (allStabilityUnits[j] != this) {
						// Every unit passes the removed element's AbstractStability as the one to
						// skip, so that element is never chosen as a supporter.
						allStabilityUnits[j].CalculateStability (selfStability, allBuildUnits[j].transform);
					}
				}
			}

			for (int i = 0; i < allStabilityUnits.Length; i++) {
				// Reads another instance's private fields directly, which C# allows inside the
				// same class.
				if (allStabilityUnits[i] != this && allStabilityUnits[i]._stability < allStabilityUnits[i]._minStability) { 
					UnityEngine.Object.Destroy (allBuildUnits[i].gameObject);
				}
			}
            // The removed element itself is destroyed last, whatever its own stability.
            UnityEngine.Object.Destroy (buildElement.gameObject);
		}
	}
}
