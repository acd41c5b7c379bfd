/*
 * Component with empty Start and Update, so attaching it adds no behavior.
 */
using ConcreteSharedLogic.src;
using UnityEngine;

public class QuestActionButtonUI : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
        
    }
}
