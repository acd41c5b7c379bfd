/*
 * Draws a solid sphere of the configured radius at this object's position in the Scene view.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GizmosOnObject : MonoBehaviour
{
	[SerializeField]
	private float radius = 3f;
	
	private void OnDrawGizmos()
	{
		Gizmos.DrawSphere(transform.position, radius);
	}
}
