/*
 * Fills and opens a popup of lootbox choices for one shop resource. It rebuilds the rows from the
 * lootbox configs that share the resource id, and each row's buy callback closes the window before
 * running the caller's action.
 */
using System;
using System.Linq;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using TMPro;
using UnityEngine;

public class LootboxShopUI : PopUp
{
    [SerializeField]
    private TextMeshProUGUI _windowTitle;

    [SerializeField]
    private TextMeshProUGUI _windowDescription;

    [SerializeField]
    private Transform _lootboxContent;

    [SerializeField]
    private GameObject _lootboxGameObject;

    public void InitWindow(ShopResource resource, Action onBuyAction)
    {
        _windowTitle.text = GameLocalization.Localize(resource.id + "_nameKey");
        _windowDescription.text = GameLocalization.Localize("choose_lootbox_count_key");

        var resources = Definitions.GetAll<LootboxConfig>()
            .Where(x => x.Id == resource.id);

        // Destroy is deferred to the end of the frame, so childCount stays fixed while this loop
        // walks the children by index.
        for (int i = 0; i < _lootboxContent.childCount; ++i)
            Destroy(_lootboxContent.GetChild(i).gameObject);

        foreach (LootboxConfig config in resources)
        {
            // Only configs whose Counter is exactly one get a row.
            if (config.Counter != 1)
                continue;

            LootBoxObject lootBoxObject = Instantiate(_lootboxGameObject, _lootboxContent)
                .GetComponent<LootBoxObject>();

            lootBoxObject.InitLootboxObject(config, delegate
            {
                DisableWindow();
                onBuyAction.Invoke();
            });
        }

        ShowWindow();
    }

    private void DisableWindow()
    {
        base.DisableWindow();
    }
}
