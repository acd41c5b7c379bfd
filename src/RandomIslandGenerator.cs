/*
 * Decides when a random island appears on the map. SetRandomIslands loads the configs, registers
 * the map's random islands with RandomIslandsGeneratorModule and tests the condition groups, which
 * are built by merging ConditionConfig rows that share a ConditionID. A group fires only when
 * every condition in it holds and the spawn timer of its first pool island has run out. The first
 * group that fires starts one island along a route from the current island, and the call returns
 * true. After setup, Update asks the module to recheck all islands about once a second.
 */
using System;
using System.Collections.Generic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using UnityEngine;
using SharedLogic.ConcreteSharedLogic.src.Items;
using System.Linq;

public class RandomIslandGenerator : MonoBehaviour
{
    private Dictionary<string, IslandCondition> _islandConditions = null;
    private List<ConditionConfig> _configConditions = new List<ConditionConfig>();
    private List<RandomIslandConfig> _allRandomIslands = null;

    private List<AreaIsland> _islandOnMap = null;
    private List<AreaIsland> _randomIslands = null;

    private RandomIslandsGeneratorModule _randomIslandsGeneratorModule = null;

    private float _repeatTimer;

    private IslandCondition _tempCondition = null;

    public bool SetRandomIslands()
    {
        _allRandomIslands = Definitions.GetAll<RandomIslandConfig>();
        _islandOnMap = TravelManager.instance.AllIslands;
        _randomIslands = _islandOnMap.FindAll(x => x.IsRandomIsland);
        _randomIslandsGeneratorModule =
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<RandomIslandsGeneratorModule>();
        _randomIslandsGeneratorModule.CheckAllIslands();
        return CheckAllConditions();
    }

    private void Update()
    {
        _repeatTimer += Time.deltaTime;
        // Runs only after SetRandomIslands has stored the module; the timer resets after each
        // check.
        if (_repeatTimer > 1 && _randomIslandsGeneratorModule != null )
        {
            _randomIslandsGeneratorModule.CheckAllIslands();
            _repeatTimer = 0;

        }
    }

    /// <summary>
    /// Counts the satisfied conditions in each group, and the first failing condition breaks to the
    /// next group. For example, a group of three fires only when the third check brings count to 3
    /// and GetTimeToSpawnLeft for IslandPool[0] is at most 0.
    /// </summary>
    private bool CheckAllConditions()
    {
        LoadAllConditions();
        SetAllRandomIslands();
        foreach (var islandCond in _islandConditions)
        {
            var count = 0;
            foreach (var condition in islandCond.Value.Conditions)
            {
                // A condition passes if either its persistent check or its temporary check
                // succeeds.
                if (_randomIslandsGeneratorModule.CheckConditionByType(condition) || _randomIslandsGeneratorModule.CheckTemporaryByType(condition))
                {
                    count++;

                    if (count != islandCond.Value.Conditions.Count ||
                        _randomIslandsGeneratorModule.GetTimeToSpawnLeft(islandCond.Value.IslandPool[0]) > 0) continue;
                    SpawnIsland(islandCond);
                    return true;
                }

                break;
            }
        }

        return false;
    }

    

    /// <summary>
    /// Uses the config of IslandPool[0]; First throws when no config has that name. Routes from the
    /// current island are tried in order, and the first whose other end is neither active nor
    /// waiting on a spawn timer is started, after which the loop stops.
    /// </summary>
    private void SpawnIsland(KeyValuePair<string, IslandCondition> islandCond)
    {
        if (_allRandomIslands == null)
        {
            throw new Exception("ERROR WHILE FINDING ISLAND FROM POOL");
        }

        var allRoutes = new List<Route>();
        var islandConf = _allRandomIslands.First(x => x.IslandName == islandCond.Value.IslandPool[0]);

        allRoutes.AddRange(TravelManager.instance.GetAllRoutesFromTo(TravelManager.instance.GetCurrentIsland().nameKey, islandConf.IslandName));

        foreach (var route in allRoutes)
        {
            var tempIslandName = route.From == TravelManager.instance.GetCurrentIsland().nameKey
                ? route.To
                : route.From;

            if (_randomIslandsGeneratorModule.GetIslandActive(tempIslandName) ||
                _randomIslandsGeneratorModule.GetTimeToSpawnLeft(tempIslandName) > 0) continue;

            // Islands marked CanReachInTime keep their configured lifetime; others live for 80% of
            // the route distance rounded, so a distance of 100 gives 80.
            var lifeTime =
                islandConf.CanReachInTime ? islandConf.LifeTime : Mathf.RoundToInt(route.Distance * 0.8f);
            _randomIslandsGeneratorModule.StartRandomIsland(tempIslandName, lifeTime, islandCond.Value.RefreshTimer);
            SimpleUI.SimpleUI.Instance.GetOrCreate<EventIslandShow>().ShowIsland(tempIslandName);
            break;
        }
    }

    private void SetAllRandomIslands()
    {
        foreach (var island in _randomIslands)
        {
            _randomIslandsGeneratorModule.SetIsland(island.nameKey);
        }
    }

    /// <summary>
    /// Rows with the same ConditionID share one IslandCondition, whose IslandPool comes from the
    /// first such row; each row is then appended with AddToList.
    /// </summary>
    private void LoadAllConditions()
    {
        _configConditions = Definitions.GetAll<ConditionConfig>();
        _islandConditions = new Dictionary<string, IslandCondition>();

        foreach (var confCon in _configConditions)
        {
            if (_islandConditions.ContainsKey(confCon.ConditionID))
            {
                _tempCondition = _islandConditions.FirstOrDefault(x => x.Key == confCon.ConditionID).Value;
            }
            else
            {
                _tempCondition = new IslandCondition();
                _tempCondition.IslandPool = confCon.IslandPool;
            }

            _tempCondition.AddToList(confCon);
            _islandConditions.Remove(confCon.ConditionID);
            _islandConditions.Add(confCon.ConditionID, _tempCondition);

        }
    }
}
