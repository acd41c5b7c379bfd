using System;
using System.Collections;
using System.Collections.Generic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using UnityEngine;

/// <summary>
/// World-map trip manager: knows the map's islands, opens the trip panel for a chosen island and
/// starts the trip in RaftTravelModule, which RaftMover then sails.
/// </summary>
public class TravelManager : MonoBehaviour
{
    public static TravelManager instance;

    public event Action<AreaIsland, Route, Island> onTripCanStart;

    public List<AreaIsland> AllIslands;

    private RaftTravelModule _travelModule => UnitySharedLogic.Instance.SharedLogic.Get<RaftTravelModule>();

    private void Awake()
    {
        instance = this;
    }

    private IEnumerator Start()
    {
        foreach (var island in AllIslands)
        {
            island.SetIsland(GetIslandConfig(island.nameKey).Enabled);
        }

        // From differs from To until EndTravel, so a trip saved on the way is sailed on from its
        // origin, and one whose time ran out while away is ended.
        var from = GetIslandByName(_travelModule.GetFromTravel());
        RaftMover.instance.SetRaftNearIsland(from.GetSwimToPoint());
        if (from == GetCurrentIsland())
        {
            yield break;
        }

        if (_travelModule.GetIsTravel())
        {
            RaftMover.instance.CalculateAndShowRoute(from.GetSwimToPoint(), GetCurrentIsland().GetSwimToPoint());
            RaftMover.instance.StartMoving(_travelModule.GetTimeLeft(), true);
        }
        else
        {
            // The arrival waits until every Start in this frame has run, so AreaManager hears it.
            yield return new WaitForEndOfFrame();
            RaftMover.instance.OnPathEnd();
            RaftMover.instance.SetRaftNearIsland(GetCurrentIsland().GetSwimToPoint());
        }
    }

    /// <summary>
    /// The island the raft is docked at, or sailing to during a trip.
    /// </summary>
    public AreaIsland GetCurrentIsland()
    {
        return GetIslandByName(_travelModule.GetToTravel());
    }

    public Island GetCurrentIslandConfig()
    {
        return GetIslandConfig(_travelModule.GetToTravel());
    }

    public Island GetIslandConfig(string nameKey)
    {
        return Definitions.Get<Island>(x => x.Id == nameKey);
    }

    public AreaIsland GetIslandByName(string nameKey)
    {
        return AllIslands.Find(x => x.nameKey == nameKey);
    }

    public Transform GetIslandTrans(string nameKey)
    {
        return GetIslandByName(nameKey).transform;
    }

    public Route GetRoute()
    {
        return _travelModule.TravelRoute();
    }

    public Route GetRouteTo(string islandId)
    {
        return _travelModule.TravelRoute(islandId);
    }

    public List<Route> GetAllRoutesFromTo(string from, string to)
    {
        return Definitions.GetAll<Route>().FindAll(x => x.From == from && x.To == to || x.From == to && x.To == from);
    }

    /// <summary>
    /// Draws the route from the current island and raises onTripCanStart. Nothing happens during a
    /// trip or for an island with no route from here, such as the current one.
    /// </summary>
    public void ShowStartTripInformationCanvas(string nameKey)
    {
        if (_travelModule.GetIsTravel())
        {
            return;
        }

        var route = GetRouteTo(nameKey);
        if (route == null)
        {
            return;
        }

        var island = GetIslandByName(nameKey);
        RaftMover.instance.CalculateAndShowRoute(GetCurrentIsland().GetSwimToPoint(), island.GetSwimToPoint());
        onTripCanStart?.Invoke(island, route, GetIslandConfig(nameKey));
    }

    /// <summary>
    /// Fast travel spends the energy before the trip starts, so the trip runs at fast speed.
    /// </summary>
    public void StartNewTrip(string nameKey, bool isFastTravel, int energy)
    {
        if (isFastTravel)
        {
            _travelModule.SetFastTravel(energy);
        }

        if (!_travelModule.StartTravelTo(nameKey))
        {
            return;
        }

        RaftMover.instance.CalculateAndShowRoute(GetIslandByName(_travelModule.GetFromTravel()).GetSwimToPoint(),
            GetIslandByName(nameKey).GetSwimToPoint());
        RaftMover.instance.StartMoving();
    }

    public void ClearRoute()
    {
        RaftMover.instance.ClearRoute();
    }
}
