/*
 * Moves a camera along a looping chain of points. Each frame it blends the camera's position and
 * rotation between two neighbouring points. It then advances to the next pair of points, wrapping
 * back to the first.
 */
using UnityEngine;

public class CameraMoverForTrailer : MonoBehaviour
{
    [SerializeField]
    private float _cameraSpeed = 1f;
    [SerializeField]
    private Transform _trailerCamera;
    [SerializeField]
    private Transform[] _cameraPoints;

    private float _time;

    /// <summary>
    /// Index of the point being moved toward, starting at 1 because each leg begins at the previous
    /// point, so at least two points are required.
    /// </summary>
    private int _actualPoint = 1;

    private void Update()
    {
        if(_time < 1f)
        {
            // At speed 1 a leg takes one second, at speed 2 half a second.
            _time += Time.deltaTime * _cameraSpeed;
            _trailerCamera.position = Vector3.Lerp(_cameraPoints[_actualPoint - 1].position, _cameraPoints[_actualPoint].position, _time);
            _trailerCamera.rotation = Quaternion.Lerp(_cameraPoints[_actualPoint - 1].rotation, _cameraPoints[_actualPoint].rotation, _time);
        }
        else
        {
            _time = 0f;
            _actualPoint++;
            // After the leg ending at the last point, restart with the leg from point 0 to 1, so
            // the camera snaps back to the first point.
            if(_actualPoint >= _cameraPoints.Length)
            {
                _actualPoint = 1;
            }
        }
    }
}
