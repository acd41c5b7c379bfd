/*
 * On Start, adds a random offset of up to 0.1 degrees either way on each local Euler axis.
 */
using UnityEngine;

namespace Core.Building {
	public class SimpleRotator : MonoBehaviour {
		private void Start () {
			Vector3 rot = Vector3.zero;
			rot.x = Random.Range (-0.1f, 0.1f);
			rot.y = Random.Range (-0.1f, 0.1f);
			rot.z = Random.Range (-0.1f, 0.1f);

			transform.localEulerAngles += rot;
		}
	}
}
