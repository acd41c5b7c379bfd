/*
 * Moves the raft along an A* path between islands and draws that path with a LineRenderer.
 * CalculateAndShowRoute requests a path, its callback stores the path and fills the line, and
 * MoveRaft waits until a non-empty path is stored before moving. Speed is the path length divided
 * by the module's total travel time. After the app resumes, UpdatePos restarts the movement
 * partway along the route. Reaching the end, or finding no time left, ends travel in
 * RaftTravelModule and clears the line.
 */
using Pathfinding;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using UnityEngine;
using System.Collections;
using Localization;

public class RaftMover : MonoBehaviour
{
    private RaftTravelModule _travelModule => SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic
        .Get<RaftTravelModule>();

    /// <summary>
    /// Set in Awake; the last instance to wake replaces any earlier one.
    /// </summary>
    public static RaftMover instance;
    [SerializeField] private LineRenderer _renderer = null;
    [SerializeField] private Seeker _seeker = null;
    private Material _routeMaterial;
    private Path _path = null;
    private bool _isMoving = false;

    private float _overralDistance = 0f;
    private IEnumerator _moveRaft = null;

    private void Awake()
    {
        instance = this;
    }

    public void SetRaftNearIsland(Vector3 startPos)
    {
        transform.position = startPos;
    }

    public void CalculateAndShowRoute(Vector3 positionStart, Vector3 positionEnd)
    {
        // Cleared so that a running MoveRaft waits for the new path instead of moving along the
        // old one. Both endpoints are snapped to their nearest graph nodes.
        _path = null;
        Vector3 globalPositionFrom = AstarData.active.GetNearest(positionStart).position;
        Vector3 globalPositionTo = AstarData.active.GetNearest(positionEnd).position;
        _seeker.StartPath(globalPositionFrom, globalPositionTo, CalcAndShowRoute);
    }

    private void CalcAndShowRoute(Path path)
    {
        _path = path;
        _renderer.positionCount = _path.vectorPath.Count;
        _renderer.SetPositions(_path.vectorPath.ToArray());

        for (int i = 0; i < _renderer.positionCount; i++)
        {
            // Lifts each drawn point one unit up from the path.
            _renderer.SetPosition(i, _renderer.GetPosition(i) + Vector3.up);
        }
    }

    public void ClearRoute()
    {
        _renderer.positionCount = 0;
    }

    void OnApplicationPause(bool isPause)
    {
        if (!isPause && TravelManager.instance != null)
        {
            // Invoked by name after 0.2 seconds, and only when a TravelManager instance exists.
            Invoke("UpdatePos", 0.2f);
        }
    }


    private void UpdatePos()
    {
        long timeLeft = _travelModule.GetTimeLeft();

        Debug.Log($"########### TRAVEL TIME LEFT {_travelModule.GetTimeLeft()}");

        // A time left of zero or less means travel finished while the app was paused, so the trip
        // is closed at once; otherwise movement restarts in resume mode.
        if (timeLeft <= 0)
        {
            StopAllCoroutines();
            OnPathEnd();
            return;
        }

        StartMoving(timeLeft, true);
    }

    public void StartMoving(long timeLeft = 0, bool resume = false)
    {
        // Any earlier MoveRaft coroutine is stopped before a new one starts, so only one coroutine
        // drives the raft.
        if (_moveRaft == null)
        {
            _moveRaft = MoveRaft(timeLeft, resume);

        }
        else
        {
            StopCoroutine(_moveRaft);
            _moveRaft = MoveRaft(timeLeft, resume);
        }

        StartCoroutine(_moveRaft);

    }

    public IEnumerator MoveRaft(long timeAlreadyTravelled, bool resumeTravel)
    {
        while(_path == null || _path.vectorPath.Count == 0)
        {
            yield return null;
        }
        int i = 0;
        int totalTravelTime = _travelModule.TravelRoute().Distance;

        _routeMaterial = _renderer.materials[0];

        if (resumeTravel)
        {
            // In resume mode the argument becomes a fraction of the route. For example, a total of
            // 100 with 25 passed gives (100 - 25) / 100 = 0.75, so the raft is placed 0.75 of the
            // path length from the start.
            float travelState = (totalTravelTime - timeAlreadyTravelled) / (float)totalTravelTime;
            float stepDistance = OverralDistance() * travelState;
            // Walks whole segments while the remaining distance exceeds the next segment's length.
            // At the end, i is the segment that holds the target point and stepDistance is the
            // distance into that segment.
            for (int j = 0; j < _path.vectorPath.Count - 1 && Vector3.Distance(_path.vectorPath[j], _path.vectorPath[j + 1]) < stepDistance; j++)
            {
                stepDistance -= Vector3.Distance(_path.vectorPath[j], _path.vectorPath[j + 1]);
                i++;
            }

            if (i != _path.vectorPath.Count)
            {
                transform.position = _path.vectorPath[i];
                transform.LookAt(_path.vectorPath[i + 1]);
                transform.position += transform.forward * stepDistance;
            }
        }

        while (i < _path.vectorPath.Count - 1)
        {
            while (Vector3.Distance(transform.position, _path.vectorPath[i + 1]) > 0.01f)
            {
                Quaternion rotation = transform.rotation;
                transform.LookAt(_path.vectorPath[i + 1]);
                transform.rotation = Quaternion.Lerp(rotation, transform.rotation, Time.deltaTime * 10f);
                // Speed per second is the full path length divided by GetTotalTime(), so the whole
                // path takes GetTotalTime() seconds of frame time.
                transform.position = Vector3.MoveTowards(transform.position, _path.vectorPath[i + 1],
                    (OverralDistance() / _travelModule.GetTotalTime()) * Time.deltaTime);

                // Scrolls the route texture a fixed step each frame and wraps it back to zero at
                // -1.
                _routeMaterial.mainTextureOffset += new Vector2(-0.0005f, 0);

                if (_routeMaterial.mainTextureOffset.x <= -1)
                {
                    _routeMaterial.mainTextureOffset = new Vector2(0, 0);
                }
                yield return new WaitForEndOfFrame();
            }
            i++;
        }

        OnPathEnd();
        StopAllCoroutines();

        yield return null;
    }

    public void OnPathEnd()
    {
        _travelModule.EndTravel();
        _renderer.positionCount = 0;
    }

    float OverralDistance()
    {
        // Sums the segment lengths and recomputes them on each call; a path with fewer than two
        // points gives 0.
        _overralDistance = 0;
        for (int i = 0; i < _path.vectorPath.Count - 1; i++)
        {
            _overralDistance += Vector3.Distance(_path.vectorPath[i], _path.vectorPath[i + 1]);
        }

        return _overralDistance;
    }
}
