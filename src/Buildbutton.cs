/*
 * Finds the first Building in the scene once, on Start.
 */
using Core.Building;
using UnityEngine;

public class Buildbutton: MonoBehaviour
{
    private Building _builder;
  
    void Start()
    {
        _builder = FindObjectOfType<Building>();
    }
}
