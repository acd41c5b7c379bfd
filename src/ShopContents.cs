/*
 * Switches the shop between tabs. Each serialized ToggleObject links a Toggle, the scroll area it
 * shows, a badge and a ShopType. RegisterToggles runs once, from Start or from the first
 * ShowContent, whichever comes first. It hooks every toggle so that changing it shows only that
 * tab's content. Other code uses the ShopType lookups to place entries, switch tabs, read the
 * visible tab and refresh the per-tab notification counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using DarkTonic.MasterAudio;
using Newtonsoft.Json.Linq;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShopContents : MonoBehaviour
{
    /// <summary>
    /// Guards RegisterToggles. ShowContent can be called before Start, and without the flag each
    /// toggle would get a second pair of listeners.
    /// </summary>
    private bool _isTogglesRegistrationPassed = false;
    
    [SerializeField]
    private ToggleGroup _toggleGroup;
    
    /// <summary>
    /// One tab. The ScrollContent must hold a ScrollRect for GetShopContent to work.
    /// </summary>
    [Serializable]
    private class ToggleObject
    {
        public TextMeshProUGUI CountOfNotif;
        public GameObject NotifyGameObject;
        public Toggle CurrentToggle;
        public GameObject ScrollContent;
        public ShopManagerUI.ShopType ShopType;
    }
    
    [SerializeField]
    private List<ToggleObject> _allToggles;

    private void Start()
    {
        RegisterToggles();
    }

    private void RegisterToggles()
    {
            if (!_isTogglesRegistrationPassed)
            {
                foreach (var toggle in _allToggles)
                {
                    _toggleGroup.RegisterToggle(toggle.CurrentToggle);
      
                    // The bool is ignored, so turning a toggle off also calls ActivateContent for
                    // that toggle. The lambda captures the foreach variable, which in C# 5 and
                    // later is a new variable on each pass.
                    toggle.CurrentToggle.onValueChanged.AddListener((a) => ActivateContent(toggle));
                    toggle.CurrentToggle.onValueChanged.AddListener((a) => PlayGUISound());

                }

                // Shows the first tab's content before any toggle has been changed.
                SetDefault();
                _isTogglesRegistrationPassed = true;
            }
        
    }

    private void SetDefault()
    {
        // Requires _allToggles to have at least one entry.
        ActivateContent(_allToggles[0]);
    }

    private void ActivateContent(ToggleObject toggle)
    {
        // Shows exactly the matching tab's content and hides all the others. Entries are compared
        // by reference.
        for (int i = 0; i < _allToggles.Count; i++)
        {
            _allToggles[i].ScrollContent.SetActive(_allToggles[i] == toggle);
        }
    }

    private void SetActiveToggle(ToggleObject toggleObject, bool isOn)
    {
        toggleObject.CurrentToggle.isOn = isOn;
    }

    public Transform GetShopContent(ShopManagerUI.ShopType type)
    {
        // Find returns null when no entry has this type, and reading ScrollContent then throws.
        return _allToggles.Find(x => x.ShopType == type).ScrollContent
            .GetComponent<ScrollRect>().content;
    }

    public void ShowContent(ShopManagerUI.ShopType type)
    {
        RegisterToggles();
        // Setting isOn fires the listeners added in RegisterToggles. ActivateContent is then
        // called directly so the right content is shown either way.
        SetActiveToggle(type);
        ActivateContent(GetToggleObject(type));
    }

    private void SetActiveToggle(ShopManagerUI.ShopType type)
    {
        for (int i = 0; i < _allToggles.Count; i++)
        {
            SetActiveToggle(_allToggles[i], _allToggles[i].ShopType == type);
        }
    }

    private void PlayGUISound()
    {
        MasterAudio.PlaySound("GUI (1)");
    }

    private ToggleObject GetToggleObject(ShopManagerUI.ShopType type)
    {
        return _allToggles.Find(x => x.ShopType == type);
    }
    
    public Toggle GetToggle(ShopManagerUI.ShopType type)
    {
        return _allToggles.Find(x => x.ShopType == type).CurrentToggle;
    }

    /// <summary>
    /// Returns the first tab whose content is active in the hierarchy. Falls back to Best when none
    /// is, for example while the shop object itself is inactive.
    /// </summary>
    public ShopManagerUI.ShopType GetActiveShop()
    {
        for (int i = 0; i < _allToggles.Count; i++)
        {
            if (_allToggles[i].ScrollContent.activeInHierarchy)
                return _allToggles[i].ShopType;
        }

        return ShopManagerUI.ShopType.Best;
    }

    public void UpdateNotifiers()
    {
        bool isTutorialCompleted = UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().IsTutorialCompleted();
        for (var i = 0; i < _allToggles.Count; i++)
        {
            var toggle = _allToggles[i];
            // Mail tabs are skipped, so their badge keeps whatever state it had.
            if (toggle.ShopType == ShopManagerUI.ShopType.Mail)
            {
                continue;
            }
            // The badge count is the shop module's available-ads count for this tab, plus one for
            // each active special offer marked InShop whose ShopResource belongs to the same tab.
            if (isTutorialCompleted)
            {
                var specialOffers = Definitions.GetAll<SharedLogic.ConcreteSharedLogic.src.Items.SpecialOfferConfig>();
                var shopResources = Definitions.GetAll<ShopResource>();
                var currentAdsCount = UnitySharedLogic.Instance.SharedLogic.Get<SharedLogic.ConcreteSharedLogic.src.Modules.ShopModule>().GetAvailableAdsCount(toggle.ShopType.ToString());
                var offers = UnitySharedLogic.Instance.SharedLogic.Get<SpecialOfferModule>().GetActveOffersIds();
                foreach (var specialOffer in offers)
                {
                    // First throws if an active offer id has no matching config. The same applies
                    // to the resource lookup below.
                    bool isShown = specialOffers.First(x => x.Id == specialOffer).InShop;
                    if (isShown)
                    {
                        var resource = shopResources.First(x => x.id == specialOffer);
                        if (resource.ShopType == toggle.ShopType.ToString())
                        {
                            currentAdsCount++;
                        }
                    }
                }
                toggle.NotifyGameObject.SetActive(currentAdsCount > 0);
                toggle.CountOfNotif.text = $"{currentAdsCount}";
            }
            else
            {
                toggle.NotifyGameObject.SetActive(false);
            }
        }
    }
}
