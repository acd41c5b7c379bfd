/*
 * Serializable record of one map area: name, enabled flag, islands, X/Z bounds, look point and
 * material.
 */
using System;
using UnityEngine;
using static ConcreteSharedLogic.Modules.GlobalMapRegionModule;

[Serializable]
public class AreaModel
{
    public Areas AreaName;
    public bool AreaEnabled = false;
    public string NeededLighthouse; //Which Lighthouse needs to be open
    public AreaIsland[] _islandInArea;
   
    public float MaxX;

    public float MinX;

    public float MaxZ;
 
    public float MinZ;

    public Vector3 LookPoint;

    public Material _regionMaterial;


    /// <summary>
    /// top and bottom fill the X bounds, right and left fill the Z bounds.
    /// </summary>
    public AreaModel(Areas name, float top, float bottom, float right, float left)
    {
        AreaName = name;
        MaxX = top;
        MinX = bottom;
        MaxZ = right;
        MinZ = left;
    }
}
