/*
 * Adds show and hide behaviour for generated islands on top of AreaIsland. OnEnable registers the
 * island's key with the random island generator and subscribes to its show and deactivate events,
 * and Start then checks once whether the model should be visible. Hiding slides the model toward
 * _hidePos before deactivating it, and the deactivate event does not hide the island the player is
 * currently on.
 */
using System.Collections;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using UnityEngine;

public class AreaIslandRandom : AreaIsland
{
    [SerializeField] private Vector3 _hidePos = new Vector3(0, 0, -2);
    private Vector3 _showPos = new Vector3(0, 0, 3);

    private RandomIslandsGeneratorModule _randomIslandsGeneratorModule;

    private void OnEnable()
    {
        IsRandomIsland = true;
        _randomIslandsGeneratorModule = UnitySharedLogic.Instance.SharedLogic.Get<RandomIslandsGeneratorModule>();
        _randomIslandsGeneratorModule.SetIsland(nameKey);
        UnitySharedLogic.Instance.SharedLogic.EventManager.SubscribeTo<IslandDeactivateEvent>(IslandDeactivateHandler);
        UnitySharedLogic.Instance.SharedLogic.EventManager.SubscribeTo<IslandShowEvent>(IslandShowHandler);
    }

    private void OnDisable()
    {
        UnitySharedLogic.Instance.SharedLogic.EventManager.UnSubscribeTo<IslandDeactivateEvent>(IslandDeactivateHandler);
        UnitySharedLogic.Instance.SharedLogic.EventManager.UnSubscribeTo<IslandShowEvent>(IslandShowHandler);
    }

    IEnumerator Start()
    {
        // Waits until the end of the first frame, so the check runs after that frame's Start and
        // OnEnable calls.
        yield return new WaitForEndOfFrame();
        CheckIslandActive();
    }

    private void IslandDeactivateHandler(IslandDeactivateEvent eventData)
    {
        HideIsland(eventData.IslandName);
    }

    private void IslandShowHandler(IslandShowEvent eventData)
    {
        ShowIsland(eventData.IslandName);
    }

    private void ShowIsland(string islandName)
    {
        if (islandName == nameKey)
        {
            // Shown islands jump straight to _showPos; only hiding is animated.
            _islandModel.transform.localPosition = _showPos;
            _islandModel.SetActive(true);
        }
    }

    private void HideIsland(string islandName)
    {
        if (islandName == nameKey)
        {
            if (TravelManager.instance.GetCurrentIsland().nameKey != nameKey)
            {
                StartCoroutine(DisableIsland());
            }
        }
    }

    private void CheckIslandActive()
    {
        if (TravelManager.instance.GetCurrentIsland().nameKey == nameKey ||
            _randomIslandsGeneratorModule.GetIslandActive(nameKey))
        {
            _islandModel.SetActive(true);
        }
    }

    private IEnumerator DisableIsland()
    {
        while (Vector3.Distance(_islandModel.transform.localPosition, _hidePos) > 0.1f)
        {
            // Moves 1 unit per second, so going from the default show position (0,0,3) to (0,0,-2)
            // takes about 5 seconds and ends within 0.1 units.
            _islandModel.transform.localPosition = Vector3.MoveTowards(_islandModel.transform.localPosition,
                _hidePos, Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }

        _islandModel.SetActive(false);
        // Also stops any other coroutine on this component, such as a second slide started by a
        // repeated deactivate event.
        StopAllCoroutines();
    }
}
