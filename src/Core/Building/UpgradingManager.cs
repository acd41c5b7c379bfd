/*
 * Declares an empty MonoBehaviour with no fields or behaviour of its own.
 */
using UnityEngine;

namespace Core.Building {
	public class UpgradingManager : MonoBehaviour {
		
	}
}
