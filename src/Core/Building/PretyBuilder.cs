/*
 * Fades the _preBuildBlend material float from 0 to 1 over about one second of frame time, then
 * deactivates the object. Lerp clamps, so the value stops at 1 and reading renderer.material gives
 * this renderer its own material instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Core.Building {
	public class PretyBuilder : MonoBehaviour {
		private IEnumerator Start () {
			MeshRenderer rend = GetComponent<MeshRenderer> ();
			float time = 0.0f;

			while (time <= 1.0f) {
				time += Time.deltaTime;
				rend.material.SetFloat ("_preBuildBlend", Mathf.Lerp (0.0f, 1.0f, time));
				yield return null;
			}
			gameObject.SetActive (false);
		}
	}
}
