/*
 * Popup describing one island. ShowIsland finds the island definition whose Id matches the given
 * name, then fills both the TextMeshPro and the legacy Text copies of its name and description. It
 * also loads the island's sprite and binds the buttons. The show button moves the camera toward
 * that island's transform from TravelManager, then closes the window.
 */
using ConcreteSharedLogic.src.Items;
using Core.GlobalMap;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EventIslandShow : PopUp
{
    [SerializeField] private Image _islandImage;
    [SerializeField] private TextMeshProUGUI _islandName;
    [SerializeField] private Text _islandName2;
    [SerializeField] private TextMeshProUGUI _islandDescription;
    [SerializeField] private Text _islandDescription2;
    [SerializeField] private Button _showIsland;
    [SerializeField] private Button _closeWindow;

    public void ShowIsland(string islandName)
    {
        // The match is on Id, which must be the same islandName that is later used to look up the
        // camera target.
        var island = Definitions.GetAll<SharedLogic.ConcreteSharedLogic.src.Items.Island>().Find(x => x.Id == islandName);
        _islandName.text = GameLocalization.Localize(island.GetNameKey());
        _islandName2.text = GameLocalization.Localize(island.GetNameKey());
        
        _islandDescription.text = GameLocalization.Localize(island.GetDescriptionKey());
        _islandDescription2.text = GameLocalization.Localize(island.GetDescriptionKey());

        // Listeners are cleared first, so reopening the popup for another island drops the earlier
        // island's handler.
        _showIsland.onClick.RemoveAllListeners();
        _showIsland.onClick.AddListener(() =>
        {
            CameraMover.Instance.SetPositionToMove(TravelManager.instance.GetIslandTrans(islandName).position);
            DisableWindow();
        });
        
        _closeWindow.onClick.RemoveAllListeners();
        _closeWindow.onClick.AddListener(DisableWindow);
        
        _islandImage.sprite = island.LoadIslandSprite();
        
        ShowWindow();
    }
}
