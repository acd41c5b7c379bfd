/*
 * Writes the current black mark balance into a text field every frame. It fetches the module once
 * in Start.
 */
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using TMPro;
using UnityEngine;

namespace SimpleUI.Money 
{
   public class BlackMarksShower : MonoBehaviour
   {
      [SerializeField] private TextMeshProUGUI _moneyCount;

      private BlackMarkModule _blackMarkModule;

      private void Start()
      {
         _blackMarkModule = UnitySharedLogic.Instance.SharedLogic.Get<BlackMarkModule>();
      }
      
      private void Update()
      {
         // Polled each frame, so no change notification is needed.
         _moneyCount.text = IntToStringCacher.GetString(_blackMarkModule.GetMarksAmount());
      }
   }
}
