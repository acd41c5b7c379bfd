/*
 * Places a preview build element where the main camera looks and snaps it to nearby anchor
 * colliders. UpdatePosition resets the given StabilityUnit and raycasts along the camera's forward
 * vector; with no hit on the placing layers within the build distance the element floats at that
 * distance, turned to the camera's yaw plus the rotation offset. On a hit it picks the first
 * BuildParameters whose anchor tag matches the hit collider, finds the closest anchor near the hit
 * point that allows at least one free rotation, computes stability, and moves the element onto
 * that anchor at the angle GetOptimalAnchorAngle prefers.
 */
using System;
using UnityEngine;

namespace Core.Building {
	[Serializable]
	public class PreBuildingUnit {
		[SerializeField]
		private float _buildDistance = 30.0f;
		[SerializeField]
		private float _buildWidth = 0.25f;
		[SerializeField]
		private BuildParameters[] _builds;
		[SerializeField]
		private LayerMask _buildingLayers;
		[SerializeField]
		private int _deltaRot = 90;
		[SerializeField]
		private bool _inverseRotation;
		[SerializeField]
		private Vector3 _rotationOffset = Vector3.zero;
		[SerializeField]
		private LayerMask _placingLayer;

		private RaycastHit _hit;

		/// <summary>
		/// Reused buffer for OverlapSphereNonAlloc; each query sees at most 25 colliders and
		/// ignores any beyond that.
		/// </summary>
		private Collider[] _collider = new Collider[25];
		private Transform _parentTransform;
		/// <summary>
		/// Kept across calls: when no entry matches the current hit, the previous call's choice is
		/// used, and it stays null until a first match.
		/// </summary>
		private BuildParameters _actualBuild;

		public void UpdatePosition (StabilityUnit stability, AbstractStability abstractStability, Transform buildElement, PermanentRotation[] rotations) {
			stability.SetStability (0.0f);
			stability.SetNullParent ();
			Transform cam = Camera.main.transform;

			if (!Physics.Raycast (new Ray (cam.position, cam.forward), out _hit, _buildDistance, _placingLayer, QueryTriggerInteraction.Ignore)) {
                MoveToNewPos (cam.position + cam.forward * _buildDistance, Quaternion.Euler (Vector3.up * cam.eulerAngles.y + _rotationOffset), buildElement);
                return;
			}

			// First match wins, so the order of _builds decides priority when several entries
			// share an anchor tag.
			for (int i = 0; i < _builds.Length; i++) {
				if (_builds[i].CheckAnchor (_hit.collider)) {
					_actualBuild = _builds[i];
					break;
				}
			}

			Transform nearestAnchorTrans = FindNearestAnchor (_hit, _actualBuild, buildElement);
			// No usable anchor near the hit: the element sits on the hit point with camera-yaw
			// rotation and stability stays at zero.
			if (nearestAnchorTrans == null) {
                MoveToNewPos (_hit.point, Quaternion.Euler (Vector3.up * cam.eulerAngles.y + _rotationOffset), buildElement);
                return;
			}

			stability.CalculateStability (abstractStability, buildElement);

			Vector3 anchorRot = nearestAnchorTrans.eulerAngles;
			bool isAnchor = _actualBuild.GetOptimalAnchorAngle (nearestAnchorTrans, buildElement, cam, ref anchorRot, _deltaRot, _inverseRotation);
			// GetOptimalAnchorAngle restores the anchor before returning, so the anchor is turned
			// to the chosen angle only for the MoveAnchorToPosition call and then set back to its
			// own rotation.
			Vector3 currentAnchorRot = nearestAnchorTrans.eulerAngles;
			nearestAnchorTrans.eulerAngles = anchorRot;
			_actualBuild.MoveAnchorToPosition (nearestAnchorTrans, buildElement);
			nearestAnchorTrans.eulerAngles = currentAnchorRot;
			_parentTransform = nearestAnchorTrans.parent;

			for (int i = 0; i < rotations.Length; i++) {
				rotations[i].SetAngle ();
			}

			float stab = stability.GetStability ();
			float minStab = stability.GetMinStability ();
		}

		private void MoveToNewPos(Vector3 newPos, Quaternion newRot, Transform buildElement) {
			buildElement.position = newPos;
			buildElement.rotation = newRot;
		}

		/// <summary>
		/// Returns the transform nearest the hit point among colliders overlapping a sphere of
		/// radius _buildWidth that carry the build's anchor tag and allow at least one free
		/// rotation; null when build is null or none qualify. Distance is measured to the
		/// collider's transform position, not its surface.
		/// </summary>
		private Transform FindNearestAnchor (RaycastHit hit, BuildParameters build, Transform buildElement) {
			int counter = Physics.OverlapSphereNonAlloc (hit.point, _buildWidth, _collider, _buildingLayers, QueryTriggerInteraction.Ignore);
			float shortestDistance = Mathf.Infinity;
			Transform nearestAnchorTrans = null;

			for (int i = 0; i < counter; i++) {
				Collider col = _collider[i];
				if (build != null && build.CheckAnchor (col)) {
					Vector3 colRot = col.transform.eulerAngles;
					bool isAnchor = build.GetOptimalAnchorAngle (col.transform, buildElement, Camera.main.transform, ref colRot, _deltaRot, _inverseRotation);
					if (isAnchor) {
						float distance = Vector3.Distance (col.transform.position, hit.point);
						if (distance < shortestDistance) {
							shortestDistance = distance;
							nearestAnchorTrans = col.transform;
						}
					}
				}
			}
			return nearestAnchorTrans;
		}

		[Serializable]
		public class BuildParameters {
			[SerializeField]
			private BoxCollider[] _colliders;
			[SerializeField]
			private string _anchorTag = "Anchor";
			[SerializeField]
			private LayerMask _checkLayers;
			[SerializeField]
			private Vector3 _offsetPos;
			[SerializeField]
			private Vector3 _offsetRot;

			public bool CheckAnchor (Collider col) {
				return col.CompareTag (_anchorTag);
			}

			/// <summary>
			/// Tests every box of the piece against _checkLayers; CheckBox takes half extents, so
			/// 0.4 of size checks a box 80% as large, e.g. size (2,1,2) gives half extents
			/// (0.8,0.4,0.8) and a 1.6 by 0.8 by 1.6 box. Returns false on the first overlap, true
			/// if none or if there are no boxes.
			/// </summary>
			public bool CheckVolume () {
				bool state = true;
				for (int i = 0; i < _colliders.Length; i++) {
					Vector3 colliderCenter = _colliders[i].transform.position + _colliders[i].transform.TransformDirection (_colliders[i].center);
					Vector3 colliderSize = _colliders[i].size * 0.4f;
					Quaternion colliderRot = _colliders[i].transform.rotation;
					bool hits = Physics.CheckBox (colliderCenter, colliderSize, colliderRot, _checkLayers, QueryTriggerInteraction.Ignore);
					if (hits) {
						state = false;
						break;
					}
				}
				return state;
			}

			/// <summary>
			/// Steps the anchor's yaw by deltaRot through a full turn; at each step it places the
			/// build on the anchor and, if the volume is free, compares the anchor's yaw with the
			/// camera's. Normally the free yaw closest to the camera wins, with isInverse the
			/// farthest; with deltaRot 90 it tries current, +90, +180 and +270. The winner's Euler
			/// angles go to optimalAnchorAngle and true is returned, false if no step was free.
			/// deltaRot must be above zero for the loop to end.
			/// </summary>
			public bool GetOptimalAnchorAngle (Transform anchorTrans, Transform buildTrans, Transform camTrans, ref Vector3 optimalAnchorAngle, int deltaRot, bool isInverse) {
				bool state = false;
				Vector3 buildPosition = buildTrans.position;
				Quaternion buildRot = buildTrans.rotation;
				Quaternion colRot = anchorTrans.rotation;
				float currentDeltaAngle = Mathf.Infinity;
				float inverseCurrentDeltaAngle = Mathf.NegativeInfinity;

				for (int i = 0; i < 360; i += deltaRot) {
					MoveAnchorToPosition (anchorTrans, buildTrans);
					bool availablePos = CheckVolume ();
					// Absolute DeltaAngle lies in 0..180: anchor yaw 30 and camera yaw 350 give
					// 40.
					float deltaAngle = Mathf.Abs (Mathf.DeltaAngle (anchorTrans.eulerAngles.y, camTrans.eulerAngles.y));
					if (isInverse) {
						// Strict comparisons mean that on a tie the earlier step is kept.
						if (availablePos && deltaAngle > inverseCurrentDeltaAngle) {
							state = true;
							inverseCurrentDeltaAngle = deltaAngle;
							optimalAnchorAngle = anchorTrans.eulerAngles;
						}
					} else {
						if (availablePos && deltaAngle < currentDeltaAngle) {
							state = true;
							currentDeltaAngle = deltaAngle;
							optimalAnchorAngle = anchorTrans.eulerAngles;
						}
					}
					// Rotating the anchor itself is why its rotation and the build's pose are
					// saved above and restored after the loop.
					anchorTrans.eulerAngles += Vector3.up * deltaRot;
				}
				anchorTrans.rotation = colRot;
				buildTrans.position = buildPosition;
				buildTrans.rotation = buildRot;
				return state;
			}

			public void MoveAnchorToPosition (Transform anchorTrans, Transform buildTrans) {
				// The position offset is applied along the anchor's local axes; the rotation
				// offset is added to its Euler angles.
				buildTrans.position = anchorTrans.position + anchorTrans.TransformDirection (_offsetPos);
				buildTrans.eulerAngles = anchorTrans.eulerAngles + _offsetRot;
			}
		}
	}
}
