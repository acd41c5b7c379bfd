/*
 * Moves this object every frame to the point at parameter _time on the Bezier curve with control
 * points _points, found by De Casteljau's repeated linear interpolation.
 */
using UnityEngine;
using Core; 
using DG.Tweening;

public class BezierTest : MonoBehaviour
{
    [SerializeField] Vector3[] _points;
    [SerializeField, Range(0f, 1f)] float _time;
    
    void Update() {
        transform.position = GetPoint(_points, _time);
    }

    Vector3 GetPoint(Vector3[] points, float time) {
        Vector3[] currentPoints = points;

        // Each pass is one shorter; four points give 3, 2, then 1.
        for(int i = 0; i < points.Length - 1; i++){
            var lerpPoints = new Vector3[currentPoints.Length - 1];
            
            for (int j = 0; j < lerpPoints.Length; j++) {
                lerpPoints[j] = Vector3.Lerp(currentPoints[j], currentPoints[j+1], time);
            }
            
            currentPoints = lerpPoints;
        }

        return currentPoints[0];
    }
}
