/*
 * Tests whether a target lies inside a viewing cone. It compares the dot product of the forward
 * vector and the normalized direction to the target against a cosine threshold. The angle
 * overloads turn a full cone angle into that cosine; for example, 90 degrees gives cos 45° ≈
 * 0.707.
 */
using UnityEngine;

namespace GALMEZA
{
	public static class InFOV
	{
		public static bool IsInFOVInAngles(Vector3 unitPos, Vector3 unitForward, Vector3 targetPos, float angle)
		{
			var fov = Mathf.Cos(angle * 0.5f * Mathf.Deg2Rad);

			return IsInFOV(unitPos, unitForward, targetPos, fov);
		}
		
		public static bool IsInFOVInAngles(Transform unit, Transform target, float angle)
		{
			return IsInFOVInAngles(unit.position, unit.forward, target.position, angle);
		}

		public static bool IsInFOV(Transform unit, Transform target, float fov)
		{
			return IsInFOV(unit.position, unit.forward, target.position, fov);
		}

		/// <summary>
		/// fov here is a cosine, not an angle. unitForward needs unit length for the comparison to
		/// match that cosine.
		/// </summary>
		public static bool IsInFOV(Vector3 unitPos, Vector3 unitForward, Vector3 targetPos, float fov)
		{
			var vectorToTarget = (targetPos - unitPos).normalized;

			var dot = Vector3.Dot(unitForward, vectorToTarget);


			if (dot < fov) return false;

			return true;
		}

	}
}
