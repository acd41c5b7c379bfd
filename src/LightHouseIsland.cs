/*
 * Component whose Start and Update bodies are empty.
 */
using UnityEngine;

public class LightHouseIsland : MonoBehaviour
{
    private void Start()
    {
        
    }

    private void Update()
    {
        
    }
}
