/*
 * Shows the player's money every frame and offers a button that opens the shop on its gold tab.
 * The button is shown only once the tutorial module reports the tutorial as completed, and this is
 * checked each time the object is enabled.
 */
using ConcreteSharedLogic.src;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Money 
{
   public class MoneyShower : MonoBehaviour
   {
      [SerializeField] private TextMeshProUGUI _moneyCount;

      [SerializeField] private Button _addMoney;
      private MoneyModule _moneyModule;

      private void Start()
      {
         _moneyModule = UnitySharedLogic.Instance.SharedLogic.Get<MoneyModule>();
         // Registered once in Start. Show must come before Get(...).ShowContent so the shop window
         // is open when its gold tab is selected.
         _addMoney.onClick.AddListener(() =>
         {
            SimpleUI.Instance.Show<ShopManagerUI>();
            SimpleUI.Instance.Get<ShopManagerUI>().ShowContent(ShopManagerUI.ShopType.Gold);
            PlayGUISound();
         });
      }
      
      private void OnEnable()
      {
          // Re-evaluated on every enable, so the button appears the next time the panel is enabled
          // after the tutorial finishes.
          _addMoney.gameObject.SetActive(UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().IsTutorialCompleted());
      }
      
      private void Update()
      {
         // The amount is cast to float before formatting.
         _moneyCount.text = IntToStringCacher.GetString((float)_moneyModule.GetMoneyAmount());
      }

      private void PlayGUISound()
      {
         MasterAudio.PlaySound("GUI (1)");
      }
   }
}
