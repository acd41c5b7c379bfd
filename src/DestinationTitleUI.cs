/*
 * Shows the raft's current island under either a "current island" or a "destination" heading. The
 * heading switches whenever the shared logic raises a RaftTravelStateChangedEvent, and the text is
 * redrawn when the game language changes. Start waits one frame before resolving the travel
 * module, then subscribes and draws the initial state. OnEnable and OnDisable subscribe and
 * unsubscribe only while that module is set. _currentState remembers the last travel flag so
 * Localize can redraw the same branch.
 */
using System.Collections;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using Core.GlobalMap;
using UnityEngine;
using UnityEngine.UI;

public class DestinationTitleUI : MonoBehaviour
{
    [SerializeField] private Text _destinationTitle;
    [SerializeField] private Text _destinationName;

    /// <summary>
    /// Last travel flag passed to ShowDestination; false, the starting value, selects the
    /// current-island heading.
    /// </summary>
    private bool _currentState = false;

    private RaftTravelModule _travelModule;

    private IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();
        // The module is fetched only after the yield above, so it is still null during the first
        // OnEnable.
        _travelModule = UnitySharedLogic.Instance.SharedLogic.Get<RaftTravelModule>();
        GameLocalization.OnLocalizationChanged += Localize;

        UnitySharedLogic.Instance.SharedLogic.EventManager.SubscribeTo<RaftTravelStateChangedEvent>(this.TravelModuleStateChangedHandler);
        ShowDestination(_travelModule.GetIsTravel());
    }

    private void OnEnable()
    {
        // On the first enable Start has not run yet and does the subscribing itself.
        if (_travelModule != null)
        {
            UnitySharedLogic.Instance.SharedLogic.EventManager.SubscribeTo<RaftTravelStateChangedEvent>(this.TravelModuleStateChangedHandler);
            GameLocalization.OnLocalizationChanged += Localize;
            ShowDestination(_travelModule.GetIsTravel());
        }
    }

    private void OnDisable()
    {
        if (_travelModule != null)
        {
            // Removes the same handler and localization callback that Start or OnEnable added, so
            // a disabled panel receives no updates.
            UnitySharedLogic.Instance.SharedLogic.EventManager.UnSubscribeTo<RaftTravelStateChangedEvent>(this.TravelModuleStateChangedHandler);
            GameLocalization.OnLocalizationChanged -= Localize;
        }
    }

    private void TravelModuleStateChangedHandler(RaftTravelStateChangedEvent eventData)
    {
        ShowDestination(eventData.IsTravel);
    }

    /// <summary>
    /// Redraws in the new language from the stored _currentState instead of asking the travel
    /// module again.
    /// </summary>
    private void Localize()
    {
        if (!_currentState)
        {
            _destinationName.text = GameLocalization.Localize(TravelManager.instance.GetIslandConfig(TravelManager.instance.GetCurrentIsland().nameKey).GetNameKey());
            _destinationTitle.text = GameLocalization.Localize("current_island_title_key");
        }
        else
        {
            _destinationName.text = GameLocalization.Localize(TravelManager.instance.GetIslandConfig(TravelManager.instance.GetCurrentIsland().nameKey).GetNameKey());
            _destinationTitle.text = GameLocalization.Localize("destination_title_key");
        }
    }

    private void ShowDestination(bool state)
    {
        // Stored before drawing so a later Localize call reproduces this heading. Both branches
        // fill the name from the current island's config; only the heading key differs.
        _currentState = state;
        
        if (!_currentState)
        {
            _destinationName.text = GameLocalization.Localize(TravelManager.instance.GetIslandConfig(TravelManager.instance.GetCurrentIsland().nameKey).GetNameKey());
            _destinationTitle.text = GameLocalization.Localize("current_island_title_key");
        }
        else
        {
            _destinationName.text = GameLocalization.Localize(TravelManager.instance.GetIslandConfig(TravelManager.instance.GetCurrentIsland().nameKey).GetNameKey());
            _destinationTitle.text = GameLocalization.Localize("destination_title_key");
        }
    }
}
