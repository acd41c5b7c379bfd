/*
 * Draws a route between two world positions as a scrolling line that fades out. ShowWay snaps both
 * ends to the nearest pathfinding graph nodes and asks the Seeker for a path. The result arrives
 * later in ShowWayAfterCalc, which stores the raised points in _path and starts MoveArrow to grow
 * the LineRenderer. Once the renderer has points, Update scrolls the material texture. After
 * _fadeTimer seconds it lowers the shader's "alphaFade", and then either restarts the line through
 * RepeatWay or destroys the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Pathfinding;
using UnityEngine;
using Random = UnityEngine.Random;

namespace ConcreteClient.Logic.UI
{
    public class WayNotifier : MonoBehaviour
    {
        [SerializeField]
        private LineRenderer _trailRenderer;

        /// <summary>
        /// Высота на которую арроу будет поднята отдновременно для всех точек
        /// </summary>
        [SerializeField]
        private float _yOffset = 0.25f;

        private Material _routeMaterial;
        private float _fadeTimer,_currentTimer;
        bool _isLooping = true;
        private float _overralDistance;
        /// <summary>
        /// Path corners with the height offset already applied; MoveArrow reads index 0, so the
        /// list must hold at least one point before that coroutine starts.
        /// </summary>
        private List<Vector3> _path = new List<Vector3>();

        [SerializeField]
        private Seeker _seeker;

        /// <summary>
        /// Editor context-menu entry that runs ShowWay between two fixed points with a 3-second
        /// timer.
        /// </summary>
        [ContextMenu("ShowRoute")]
        private void ShowRoute()
        {
            ShowWay(new Vector3(10,0,10),new Vector3(-10,0,-10),3,10);
        }

        private void Start()
        {
            _routeMaterial = _trailRenderer.materials[0];
        }

        /// <summary>
        /// Выставляет путь и начинает анимацию
        /// </summary>
        /// <param name="positionStart">Стартовая позиция</param>
        /// <param name="positionEnd">Конечная позиция</param>
        /// <param name="timer">Время за которое линия будет проявляться и исчезать</param>
        /// <param name="loop">false - линия выстоится, отобразится, исчезнет, конец. true - линия выстроится, отобразится, исчезнует, выстроится заново. Все цклично до вызова дестроя</param>
        public void ShowWay(Vector3 positionStart,Vector3 positionEnd,float timer,float samplePositionMaxDistance,bool loop = true)
        {
            // Stops a MoveArrow still growing the previous route, so old corners are not appended
            // to the renderer while the new path is pending.
            StopAllCoroutines();
            _path = new List<Vector3>();
            _routeMaterial = _trailRenderer.materials[0];
            _routeMaterial.SetFloat("alphaFade", 1);

            _fadeTimer = timer;
            _currentTimer = 0;

            // GetNearest moves each end onto the closest graph node; if either result has infinite
            // magnitude, no path is requested and _isLooping keeps its previous value.
            Vector3 startPoint = AstarData.active.GetNearest(positionStart).position;
            Vector3 endPoint = AstarData.active.GetNearest(positionEnd).position;

            if (ValidatePositon(startPoint) && ValidatePositon(endPoint))
            {
                _isLooping = loop;
                // StartPath returns before the path exists; the Seeker calls ShowWayAfterCalc once
                // the search finishes.
                _seeker.StartPath(startPoint, endPoint, ShowWayAfterCalc);
            }
        }

        private void ShowWayAfterCalc(Path path)
        {
            _path.Clear();
          
            // A null or empty path starts no animation, so the renderer keeps whatever points it
            // already had.
            if (path!=null && path.vectorPath.Count > 0)
            {
               
                for (int i = 0; i < path.vectorPath.Count; i++)
                {
                    Vector3 position = path.vectorPath[i];
                    // Raises every point by _yOffset, e.g. a node at y 0 ends up at y 0.25 with
                    // the default, so the line sits above the ground.
                    position.y += _yOffset;                    
                    _path.Add(position);
                }
                StartCoroutine(MoveArrow(_fadeTimer));                
            }
        }

        private bool ValidatePositon(Vector3 pos)
        {
            return !float.IsInfinity(pos.magnitude);
        }

        private void RepeatWay()
        {
            _routeMaterial.SetFloat("alphaFade", 1);

            _currentTimer = 0;

            StartCoroutine(MoveArrow(_fadeTimer));
        }

        private void Update()
        {
            if (_trailRenderer.positionCount == 0)
                return;
            _currentTimer += Time.deltaTime;
            // Scrolls the texture left by one unit per second and wraps it back to 0 at -1, which
            // keeps the offset within one repeat.
            _routeMaterial.mainTextureOffset += new Vector2(-Time.deltaTime, 0);

            if (_routeMaterial.mainTextureOffset.x <= -1)
            {
                _routeMaterial.mainTextureOffset = new Vector2(0,0);
            }

            // Fading starts only after _fadeTimer seconds, and alpha then drops by one per second.
            // From 1 it reaches the 0.05 threshold after about 0.95 s, so with timer 3 one looping
            // cycle lasts roughly 3.95 s.
            if (_currentTimer > _fadeTimer)
            {
                _routeMaterial.SetFloat("alphaFade", _routeMaterial.GetFloat("alphaFade") - Time.deltaTime);
                if (_routeMaterial.GetFloat("alphaFade") <= 0.05f)
                {
                    if (_isLooping)
                    {
                        RepeatWay();
                    }
                    else
                    {
                        Destroy(gameObject);
                    }
                }
            }
            
        }
        
        /// <summary>
        /// Resets the line to its first corner and adds one vertex per frame, using the new count
        /// as the index; with N corners the line is complete after N-1 frames.
        /// </summary>
        private IEnumerator MoveArrow(float fillTime)
        {                        
            _trailRenderer.positionCount = 1;
            _trailRenderer.SetPosition(0, _path[0]);
            //iterate over each of _path
            int nextLineCounter = 0;
            for (int i = 0; i < _path.Count - 1; i++)
            {

                Vector3 prev = _trailRenderer.GetPosition(nextLineCounter);
                Vector3 next = _path[i + 1];

                _trailRenderer.positionCount++;
                _trailRenderer.SetPosition(++nextLineCounter, prev);
                _trailRenderer.SetPosition(nextLineCounter, next);
                yield return null;                
            }
            StopAllCoroutines();      
            yield return null;
        } 
    }    
}
