/*
 * A buildable piece that has one body per level, where level 0 is the placement stage. At level 0,
 * the Init coroutine calls PreBuildingUnit.UpdatePosition every frame while the colliders are
 * triggers and the navmesh cut is off. Build moves to the next level and restarts Init, which
 * fades that level's pre-build body in over about a second and then shows the finished body.
 * IsCompleteBuilding is true only while no Init coroutine is running. Stability values and removal
 * are handled by the StabilityUnit.
 */
namespace Core.Building
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using DarkTonic.MasterAudio;
    using Pathfinding;
    using UnityEngine;

    public class BuildUnit : AbstractStability, IRemovable
    {
        [SerializeField]
        private BuildPathBad _pathEnum;

        [SerializeField]
        private string _path;

        [SerializeField]
        private int _buildID;

        [SerializeField]
        private PreBuildingUnit _preBuilding;

        [SerializeField]
        private StabilityUnit _stability;

        [SerializeField]
        private BuildLevel[] _levels;
        [SerializeField]
        private int _actualLevel;
        [SerializeField]
        private Collider[] _colls;

        private PermanentRotation[] _rotations;

        /// <summary>
        /// Static and shared by every unit; it defaults to an empty delegate so Build can invoke it
        /// without a null check.
        /// </summary>
        public static Action OnTutorBuild = () => { };

        /// <summary>
        /// Init clears _init when it ends, and pieces restored through InitVoid never start it, so
        /// both report complete.
        /// </summary>
        public bool IsCompleteBuilding
        {
            get
            {
                return _init == null;
            }
        }
        private IEnumerator _init;

        public int GetLevel()
        {
            return _actualLevel;
        }

        public string GetPath()
        {
            return _path;
        }

        public byte GetEnumPath()
        {
            return (byte)_pathEnum;
        }

        public void SetBuildID(int ID)
        {
            _buildID = ID;
        }

        public int GetBuildID()
        {
            return _buildID;
        }

        [ContextMenu("GetAllColls")]
        void GetAllColls()
        {
            _colls = GetComponentsInChildren<Collider>();
        }
        private void Start()
        {
            _rotations = GetComponentsInChildren<PermanentRotation>(true);
            // Only a unit starting at level 0 or below enters placement; loaded units already have
            // a positive level here.
            if (_actualLevel <= 0)
            {
                if (_init != null)
                {
                    StopCoroutine(_init);
                }
                _init = Init(_actualLevel);
                StartCoroutine(_init);
            }
        }

        [ContextMenu("Build")]
        public void Build()
        {
            // The highest index is the top level: with three levels (0, 1, 2), Build at level 2
            // does nothing, with no sound and no tutorial event.
            if (_actualLevel < _levels.Length - 1)
            {
                OnTutorBuild.Invoke();
                MasterAudio.PlaySound3DFollowTransform("Build_Wood", transform);
                _actualLevel++;
                // Stopping the previous Init is what ends the placement loop, since that loop has
                // no exit condition of its own.
                if (_init != null)
                {
                    StopCoroutine(_init);
                }
                _init = Init(_actualLevel);
                StartCoroutine(_init);

                if (GetComponent<PreBuildColor>())
                {
                    GetComponent<PreBuildColor>().enabled = false;
                }
            }
        }

        [ContextMenu("Remove")]
        public void Remove()
        {
            MasterAudio.PlaySound3DFollowTransform("Build_Remove", transform);

            _stability.Remove(this.transform, this);
        }

        /// <summary>
        /// Sets the level directly, without any coroutine or fade, and makes the colliders solid.
        /// </summary>
        public void InitVoid(int level)
        {
            _actualLevel = level;
            for (int i = 0; i < _colls.Length; i++)
            {
                _colls[i].isTrigger = false;
            }
            for (int i = 0; i < _levels.Length; i++)
            {
                _levels[i].SetBuildBody(_actualLevel == i);
            }
        }

        public IEnumerator Init(int level)
        {
            // Shows only the body of the current _actualLevel; Build has already incremented that
            // field, so the body shown is the new level's.
            for (int i = 0; i < _levels.Length; i++)
            {
                _levels[i].SetBuildBody(_actualLevel == i);
            }

            _actualLevel = level;
            bool isPreBuild = _actualLevel == 0;

            var tmpNav = GetComponent<NavmeshCut>();
            if(tmpNav)
            {
                tmpNav.enabled = !isPreBuild;
            }
            for (int i = 0; i < _colls.Length; i++)
            {
                _colls[i].isTrigger = isPreBuild;
            }
            // isPreBuild is a local set once, so this loop runs until the coroutine is stopped or
            // the object is destroyed.
            while (isPreBuild)
            {
                _preBuilding.UpdatePosition(_stability, this, transform, _rotations);
                yield return null;
            }
            _levels[_actualLevel].SetBuildBody(false);
            _levels[_actualLevel].SetPreBuildBody(true);
            float time = 0f;

            var rend = _levels[_actualLevel].GetPreBuildRend();
            // The blend climbs with elapsed time; at 60 frames per second the loop runs about 61
            // frames before time passes 1.
            while (time <= 1f)
            {
                time += Time.deltaTime;
                // Reading Renderer.material gives this renderer its own material instance, so the
                // blend affects only this piece.
                rend.material.SetFloat("_preBuildBlend", Mathf.Lerp(0f, 1f, time));
                yield return null;
            }
            _levels[_actualLevel].SetBuildBody(true);
            _levels[_actualLevel].SetPreBuildBody(false);
            _init = null;
        }

        public void CalculateStability()
        {
            _stability.CalculateStability(this, transform);
        }

        public StabilityUnit GetStabilityUnit()
        {
            return _stability;
        }

        public override float GetStability()
        {
            return _stability.GetStability();
        }

        public void SetStability(float stability)
        {
            _stability.SetStability(stability);
        }
    }
}
