/*
 * Shop row that sells experience. InitExpResource fills the name, description, image, ribbon,
 * amount and button label from a ShopResource, then wires the button. Two ids go through SDK
 * callbacks before granting experience: one grants at once, the other only on every third
 * completion, counted in PlayerPrefs. All other ids grant immediately. Granting adds up every
 * possible drop in the resource's first drop table and passes the total to ExperienceModule.
 */
using System;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using DG.Tweening;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ExpContentObject : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _name;
    [SerializeField] private Text _name2;

    [SerializeField] private TextMeshProUGUI _description;
    [SerializeField] private Text _description2;

    [SerializeField] private TextMeshProUGUI _counter;
    [SerializeField] private Text _counter2;

    [SerializeField] private GameObject _ribbonObject;
    [SerializeField] private TextMeshProUGUI _ribbonText;
    [SerializeField] private Text _ribbonText2;
    [SerializeField] private Image _ribbonImage;
    
    [SerializeField] private Image _itemImage;
    [SerializeField] private TextMeshProUGUI _timer;
    [SerializeField] private Text _timer2;
    [SerializeField] private GameObject _timerGameObject;
    

    [SerializeField] private Text _buttonTitle;
    [SerializeField] private Button _button;
    [SerializeField] private GameObject adIcon;

    public void InitExpResource(ShopResource resource)
    {

        _name2.text = GameLocalization.Localize(resource.id + "_nameKey");
        _description2.text = GameLocalization.Localize(resource.id + "_descriptionKey");

        _itemImage.sprite = GameItem.LoadShopSprite(resource.ImageName ?? "");

        // Store products are matched by the lowercased InappID; a resource without one is matched
        // against "". The product is only read below when resource.Ads is false.
        var product = ShopManagerUI.Instance.allProduct.ToList().Find(x => x.definition.id == (resource.InappID?.ToLower() ?? ""));
        // Enum.Parse throws when SpecialOffer names no member, and the default branch throws for a
        // parsed value outside the listed cases.
        var spo = (ShopContentObject.SpecialOffer) Enum.Parse(typeof(ShopContentObject.SpecialOffer), resource.SpecialOffer);
        switch (spo)
        {
            case ShopContentObject.SpecialOffer.BestOffer:
            case ShopContentObject.SpecialOffer.MostPopular:
            case ShopContentObject.SpecialOffer.Promotional:
            case ShopContentObject.SpecialOffer.Discount:
                // The ribbon sprite name is the offer string plus "_ribbon", for example
                // "BestOffer_ribbon".
                _ribbonImage.sprite = GameItem.LoadShopSprite(resource.SpecialOffer + "_ribbon");
                break;
            case ShopContentObject.SpecialOffer.None: _ribbonObject.gameObject.SetActive(false); break;
            default: throw new ArgumentOutOfRangeException();
        }

        // Only the first drop id is used here, and the counter shows the Count of the first
        // possible drop in it.
        var exps = UnitySharedLogic.Instance.SharedLogic.Get<DropModule>().GetAllPossibleDrop(resource.DropId[0]);

        var expCount = exps[0].Count;
        
        // The label key is the enum name plus "_key", for example "MostPopular_key". It is set
        // even when the ribbon object is hidden.
        _ribbonText2.text = GameLocalization.Localize(spo + "_key");
        _counter2.text = $"{expCount} {GameLocalization.Localize("exp_key")}";
        
        // Ad resources show the localized free label; all others show the store's localized price
        // string.
        _buttonTitle.text = resource.Ads ? GameLocalization.Localize("for_free") : product.metadata.localizedPriceString;

        // These are the two ids routed through SDK callbacks in the click handler below, so they
        // get the ad icon.
        if (resource.id == "ShopExp2000" || resource.id == "ShopExp10000")
        {
            adIcon.SetActive(true);
        }
        else
        {
            adIcon.SetActive(false);
        }

        _button.onClick.RemoveAllListeners();
        _button.onClick.AddListener(delegate
        {
            switch (resource.id)
            {
                //摩托艇
                case "ShopExp2000":
                    // Experience is granted only inside the callback handed to CoastGuardBoat.
                    Singleton<UnityCallSDK>.Instance.CoastGuardBoat(() => 
                    {
                        BuyItem(resource);
                        DialogMgr._Instance.ShowDialog("成功获取");
                    });
                    break;
                //消防车
                case "ShopExp10000":
                    Singleton<UnityCallSDK>.Instance.FireTruck(() =>
                    {
                        // The count kept in PlayerPrefs survives restarts. Counts 0→1 and 1→2 show
                        // how many more are needed, and 2→3 grants the experience and resets the
                        // count to 0.
                        int AdNum = PlayerPrefs.GetInt("PlayerAddExpNum");
                        AdNum++;
                        if (AdNum == 3)
                        {
                            BuyItem(resource);
                            PlayerPrefs.SetInt("PlayerAddExpNum", 0);
                            DialogMgr._Instance.ShowDialog("成功获取");
                        }
                        else
                        {
                            PlayerPrefs.SetInt("PlayerAddExpNum", AdNum);
                            DialogMgr._Instance.ShowDialog("还需观看"+ (3- AdNum) + "次获得");
                        }

                    });
                    break;
                // Any other id grants the experience at once, with no SDK step.
                default: BuyItem(resource); break;
            }
        });
        
        // Added after the purchase listener, so the click sound plays on every click whatever the
        // purchase path does.
        _button.onClick.AddListener(PlayGUISound);
        
        _timerGameObject.SetActive(false);
    }

    /// <summary>
    /// Adds up Count over all possible drops of the first drop table and grants the total in one
    /// AddExp call; for example, drops of 500 and 300 grant 800.
    /// </summary>
    private void BuyItem(ShopResource shopRes)
    {
        var summExp = 0;
        var exps = UnitySharedLogic.Instance.SharedLogic.Get<DropModule>().GetAllPossibleDrop(shopRes.DropId[0]);

        foreach (var exp in exps)
        {
            summExp += exp.Count;
        }

        UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>().AddExp(summExp);
    }

    private void PlayGUISound()
    {
        MasterAudio.PlaySound("GUI (1)");
    }
}
