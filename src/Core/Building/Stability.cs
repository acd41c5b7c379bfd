/*
 * Gives a placed build piece a stability derived from the pieces it rests on and parents it under
 * the strongest one. CalculateStability casts short rays from each anchor in each configured
 * direction, takes the highest stability among hit Stability components that are not previews, and
 * stores that times the gain; immortal pieces always report 100. Remove detaches a piece,
 * recomputes every Stability in its subtree and destroys, through Destroying, those left below
 * their minimum.
 */
using UnityEngine;

namespace Core.Building {
	public class Stability : MonoBehaviour {
		[SerializeField]
		private string _path;
		[SerializeField]
		private int _buildID;

		[SerializeField]
		private float _minStability = 15f;
		[SerializeField]
		private float _stabilityGain = 0.50f;
		[SerializeField]
		private float _rayLength = 0.25f;
		[SerializeField]
		private bool _isImmortal;
		[SerializeField]
		private bool _isPrebuild;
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

		private Transform _mainBuilder;

		private void Start () {
			// A Building must exist in the scene when this starts, since its transform is read
			// directly.
			_mainBuilder = FindObjectOfType<Building> ().transform;

			var colliders = gameObject.GetComponentsInChildren<Collider> (true);
    		foreach (Collider col in colliders) {
        		col.enabled = false;
        		col.enabled = true;
    		}
		}

		public void CalculateStability (bool destroyIfLowStability) {
			if (_isImmortal) {
				_parentTrans = transform.parent;
				_stability = 100f;
				return;
			}
			_stability = 0.0f;
			_parentTrans = null;
			// Starting at negative infinity lets even a supporter with 0 stability be chosen; with
			// >=, the last of several equal supporters becomes the parent.
			float maxStability = Mathf.NegativeInfinity;

			for (int i = 0; i < _anchorTrans.Length; i++) {
				for (int j = 0; j < _stabilityDirections.Length; j++) {
					Ray ray = new Ray (_anchorTrans[i].position, _anchorTrans[i].TransformDirection (_stabilityDirections[j]));
					Debug.DrawLine (ray.origin, ray.origin + ray.direction * _rayLength, Color.white);
					RaycastHit[] sortHits = Physics.RaycastAll (ray, _rayLength, _buildingLayers, QueryTriggerInteraction.Ignore);
					for (int k = 0; k < sortHits.Length; k++) {
						Stability stab = sortHits[k].transform.GetComponent<Stability> ();

						if (stab == null || stab == this || stab.GetIsPreBuild ())
							continue;
						
						float newStability = stab.GetStability ();

						if (newStability >= maxStability) {
							maxStability = newStability;
							_parentTrans = stab.transform;
							// Chained with the defaults: 100 on an immortal piece gives 50, then
							// 25, then 12.5, which is below the minimum of 15.
							_stability = maxStability * _stabilityGain;
						}
					}
				}
			}

			// Previews get a value and parent but are never reparented; a placed piece with no
			// supporter hit is moved to the scene root.
			if (!_isPrebuild)
            	transform.SetParent(_parentTrans);

			if (destroyIfLowStability)
				DestroyIfLowStability ();
		}

		/// <summary>
		/// Needs a Destroying component on the same object.
		/// </summary>
		public void DestroyIfLowStability () {
			if (_stability < _minStability) {
				GetComponent<Destroying> ().Destroy ();
			}
		}

		public float GetStability () {
			return _stability;
		}

		public float GetMinStability () {
			return _minStability;
		}

		public void SetStability (float value) {
			_stability = value;
		}

		public bool GetIsPreBuild () {
			return _isPrebuild;
		}

		public Transform GetParent () {
			return _parentTrans;
		}

		/// <summary>
		/// The subtree is collected before detaching. Zeroing this piece first means anything still
		/// resting on it now inherits 0, and the full recompute pass repeats once per piece so
		/// changes can travel along a chain of supporters.
		/// </summary>
		public void Remove () {
			Stability[] allStabilities = transform.GetComponentsInChildren<Stability> ();
			_stability = 0.0f;
			transform.SetParent (null);

			for (int i = 0; i < allStabilities.Length; i++) {
				for (int j = 0; j < allStabilities.Length; j++) {
					if (allStabilities[j] != this) {
						allStabilities[j].CalculateStability (false);
					}
				}
			}

			// Destruction waits until all values are recomputed, so removing one piece does not
			// change support while others are still being evaluated.
			for (int i = 0; i < allStabilities.Length; i++) {
				if (allStabilities[i] != this) {
					allStabilities[i].DestroyIfLowStability (); 
				}
			}
		}

		public string GetPath () {
			return _path;
		}

		public void SetBuildID (int ID) {
			_buildID = ID;
		}

		public int GetBuildID () {
			return _buildID;
		}
	}
}
