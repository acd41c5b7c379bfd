/*
 * Spawns one aggressive mob at a time on scenes that have an AggroMobs config. Setup resets state
 * and subscribes to active scene changes. Each reset looks up the config for the current scene and
 * starts Init, which waits for the Player-tagged object, resolves the mob definition and gathers
 * spawn points. Once spawning is enabled, Update counts time only while no live aggro mob exists
 * and, when the delay passes, spawns the mob at the spawn point farthest from the player.
 */
using System.Collections;
using System.Linq;
using Core.Character.AI;
using Core.Environments;
using ConcreteSharedLogic.src.Items;
using Newtonsoft.Json;
using SharedLogic.ConcreteSharedLogic.src.Items;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AggroMobManager : SingletonMonoBehaviour<AggroMobManager>
{
    private GameObject _player;
    private Transform[] _possibleSpawnPoints;
    private float _timer = 0;

    private MobsDef _enemyToSpawn;

    private string _currentScenename;
    private AggroMobs _currentAggroConfig;
    private bool _spawnedOnce = false;
    private Transform _farestSpawnPoint;
    private AggroIslandMob _currentAggroMob;
    private bool _canSpawn = false;

    #region SINGLETON_SHIET

    public void Setup()
    {
        // Reset runs before subscribing, so the scene already active at Setup also gets its
        // config.
        Reset();
        SceneManager.activeSceneChanged += ActiveSceneChangedHandler;
    }

    protected override void OnReleaseResource()
    {
        SceneManager.activeSceneChanged -= ActiveSceneChangedHandler;
    }

    private void ActiveSceneChangedHandler(Scene from, Scene to)
    {
        Reset();
    }

    private void Reset()
    {
        // Stops a pending Init from a previous scene so it cannot enable spawning with stale
        // references.
        StopAllCoroutines();
        
        _timer = 0;
        _farestSpawnPoint = null;
        _currentAggroMob = null;
        _spawnedOnce = false;
        _canSpawn = false;
        _player = null;
        _enemyToSpawn = null;
        _possibleSpawnPoints = null;

        _currentScenename = SceneNames.CurrentScene;
        _currentAggroConfig = Definitions
            .GetAll<AggroMobs>()
            .FirstOrDefault(x => x.IslandName == _currentScenename);

        if (_currentAggroConfig == null)
        {
            Debug.Log($"no aggro config for {_currentScenename}");
            return;
        }

        StartCoroutine(Init());
    }

    #endregion

    private IEnumerator Init()
    {
        while (_player == null)
        {
            _player = GameObject.FindGameObjectWithTag("Player");
            yield return null;
        }

        // First throws if no MobsDef has the config's EnemyName as its Id, which ends Init before
        // spawning is enabled.
        _enemyToSpawn = Definitions
            .GetAll<MobsDef>()
            .First(x => x.Id == _currentAggroConfig.EnemyName);

        _possibleSpawnPoints = GetPossibleSpawnPoints();
        if (_possibleSpawnPoints.Length == 0)
        {
            Debug.LogError($"no spawn points for {_currentScenename}");
            _canSpawn = false;
        }
        else
        {
            _canSpawn = true;
        }
    }

    private Transform[] GetPossibleSpawnPoints()
    {
        return GameObject
            .FindGameObjectsWithTag("AggroMobPoint")
            .Select(x => x.transform)
            .ToArray();
    }

    private void Update()
    {
        if (!_canSpawn)
            return;

        // A destroyed mob compares equal to null in Unity, so the timer also resumes once the mob
        // object is gone, not only when IsDead is set.
        if (_currentAggroMob != null && !_currentAggroMob.IsDead)
            return;

        _timer += Time.deltaTime;

        // Example: with SpawnTime 30 and SpawnAfterFirst 60, the first mob comes 30 seconds after
        // spawning is enabled, and each later one comes 60 seconds after the previous one stopped
        // counting as alive.
        if (_timer > (_spawnedOnce ? _currentAggroConfig.SpawnAfterFirst : _currentAggroConfig.SpawnTime))
        {
            float _maxDistance = 0;
            foreach (var spawnPoint in _possibleSpawnPoints)
            {
                var position = spawnPoint.position;
                var distance = Vector3.Distance(_player.transform.position, position);
                // The strict comparison keeps the first of several equally distant points.
                if (distance > _maxDistance)
                {
                    _farestSpawnPoint = spawnPoint;
                    _maxDistance = distance;
                }
            }

            var spawnPosition = _farestSpawnPoint.position;
            // Snaps the point to the nearest A* graph node so the mob starts on the pathfinding
            // graph.
            spawnPosition = AstarPath.active.GetNearest(spawnPosition).position;

            GameObject mob = Instantiate(Resources.Load(_enemyToSpawn.PrefabName), spawnPosition,
                Quaternion.identity) as GameObject;
            mob.GetComponent<HumanoidInput>().SetAgression(true);

            _currentAggroMob = mob.GetComponent<AggroIslandMob>();
            _currentAggroMob.SetMob(_enemyToSpawn);
            _spawnedOnce = true;

            _timer = 0;
        }
    }
}
