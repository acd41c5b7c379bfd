using System;
using System.Collections.Generic;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using UnityEngine;

public class TravelManager : MonoBehaviour
{
    public static TravelManager instance;
    public event Action<AreaIsland, Route, Island> onTripCanStart;
    public List<AreaIsland> AllIslands;
    public AreaIsland GetCurrentIsland() { throw new System.NotImplementedException(); }
    public Island GetCurrentIslandConfig() { throw new System.NotImplementedException(); }
    public Island GetIslandConfig(string nameKey) { throw new System.NotImplementedException(); }
    public AreaIsland GetIslandByName(string nameKey) { throw new System.NotImplementedException(); }
    public Transform GetIslandTrans(string nameKey) { throw new System.NotImplementedException(); }
    public Route GetRoute() { throw new System.NotImplementedException(); }
    public Route GetRouteTo(string islandId) { throw new System.NotImplementedException(); }
    public List<Route> GetAllRoutesFromTo(string from, string to) { throw new System.NotImplementedException(); }
    public void ShowStartTripInformationCanvas(string nameKey) { throw new System.NotImplementedException(); }
    public void StartNewTrip(string nameKey, bool isFastTravel, int energy) { throw new System.NotImplementedException(); }
    public void ClearRoute() { throw new System.NotImplementedException(); }
}
