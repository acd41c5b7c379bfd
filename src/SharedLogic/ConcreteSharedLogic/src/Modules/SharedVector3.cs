/*
 * Serializable three-float position with conversions to and from Unity's Vector3, so positions
 * such as death coordinates can be kept in MessagePack state.
 */
using MessagePack;
using UnityEngine;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
	[MessagePackObject()]
	public class SharedVector3
	{
		[Key(0)]
		public float X;
		[Key(1)]
		public float Y;
		[Key(2)]
		public float Z;

		public static SharedVector3 FromFloats(float x, float y, float z) {
			return new SharedVector3() {X = x, Y = y, Z = z};
		}

		public static SharedVector3 FromVector(Vector3 vec) {
			return new SharedVector3() {X = vec.x, Y = vec.y, Z = vec.z};
		}

		public Vector3 ToVector3() {
			return new Vector3(X, Y, Z);
		}
	}
}
