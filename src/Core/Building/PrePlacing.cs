/*
 * Moves this object along the main camera's view as a placement preview and spawns the next object
 * on click. Each frame it raycasts up to the place distance; with no hit it floats at full
 * distance, otherwise it sits at the hit point plus the place offset, facing the camera's yaw.
 * Only when the place parameters report a free volume is stability 100, and only then does a left
 * click call Build.
 */
using UnityEngine;

namespace Core.Building {
	public class PrePlacing : MonoBehaviour {
		[SerializeField]
		private float _placeDistance = 30.0f;
		[SerializeField]
		private GameObject _nextPlacingLevel;
		[SerializeField]
		private PlaceParameters _place;
		[SerializeField]
		private LayerMask _placingLayers;

		private float _stability;
		private Transform _selfTrans;
		private RaycastHit _hit;

		/// <summary>
		/// Cached while enabled, which is also when Update runs.
		/// </summary>
		private void OnEnable () {
			_selfTrans = transform;
		}

		private void OnDisable () {
			_selfTrans = null;
		}

		public float GetStability () {
			return _stability;
		}
 
		private void Update () {
			// Reset first so GetStability reports 0 on every frame where nothing was hit or the
			// volume is blocked.
			_stability = 0.0f;
			Transform cam = Camera.main.transform;
			Quaternion newRot = Quaternion.Euler (Vector3.up * cam.eulerAngles.y);

			if (!Physics.Raycast (new Ray (cam.position, cam.forward), out _hit, _placeDistance, _placingLayers, QueryTriggerInteraction.Ignore)) {
				MoveToNewPos (cam.position + cam.forward * _placeDistance, newRot);
				return;
			}

			MoveToNewPos (_hit.point + _place.GetOffsetPos (), newRot);

			if (_place.CheckVolume (_selfTrans)) {
				_stability = 100.0f;
				if (Input.GetMouseButtonDown (0)) {
					Build ();
				}
			}
		}

		private void MoveToNewPos (Vector3 newPos, Quaternion newRot) {
			_selfTrans.position = newPos;
			_selfTrans.rotation = newRot;
		}

		public void Build () {
			GameObject newObject = Instantiate (_nextPlacingLevel);
			newObject.transform.position = _selfTrans.position;
			newObject.transform.rotation = _selfTrans.rotation;

			// The spawned object goes under the object tagged MainRaft, or stays at the root if
			// none exists; its world pose was set first and SetParent keeps world pose by default.
			GameObject sender = GameObject.FindGameObjectWithTag ("MainRaft");
			Transform mainSender = sender == null ? null : sender.transform;

			newObject.transform.SetParent (mainSender);
		}
	}
}
