/*
 * Builds the black mark popup. It collects every ShopResource whose ShopType parses to BlackMark
 * and sorts them by ShopOrder. It destroys the entries from the previous call, clones a hidden
 * template once for each enabled resource, and then calls ShowWindow and SimpleUI's Show. Each
 * entry gets DisableWindow as its end action, which BlackMarkObject.BuyItem invokes after adding
 * marks.
 */
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.src.Items;
using DG.Tweening;
using UnityEngine;

public class BlackMarkPanel : PopUp
{
        [SerializeField] private GameObject _blackMarkGameObject;
        private List<GameObject> _marks = new List<GameObject>();

        public void InitWindow()
        {
                var allResources = Definitions.GetAll<ShopResource>();
                var blackMarksObject = new List<ShopResource>();
                
                for (int i = 0; i < allResources.Count; i++)
                {
                        var shopType = allResources[i].ShopType;
                        // Every resource's ShopType is parsed, so any string not in
                        // ShopManagerUI.ShopType throws here, even for resources that are not
                        // black marks.
                        var type = (ShopManagerUI.ShopType)System.Enum.Parse(typeof(ShopManagerUI.ShopType), shopType);
                        
                        if (type == ShopManagerUI.ShopType.BlackMark)
                        {
                                blackMarksObject.Add(allResources[i]);
                        }
                }
                
                blackMarksObject = blackMarksObject.OrderBy(x => x.ShopOrder).ToList();
                
                for (int i = 0; i < _marks.Count; i++)
                {
                        // Destroy takes effect at the end of the frame, so old entries stay until
                        // then.
                        Destroy(_marks[i]);
                }
                
                _marks.Clear();
                
                for (int i = 0; i < blackMarksObject.Count; i++)
                {
                        if(blackMarksObject[i].Enabled)
                        {
                                // The template is activated so each clone starts active, and then
                                // it is hidden again.
                                _blackMarkGameObject.SetActive(true);
                                var obj = Instantiate(_blackMarkGameObject, _blackMarkGameObject.transform.parent);
                                obj.GetComponent<BlackMarkObject>().InitMarkObject(blackMarksObject[i],()=>{DisableWindow();});

                                _marks.Add(obj);
                                _blackMarkGameObject.SetActive(false);
                        }
                }


                ShowWindow();
                SimpleUI.SimpleUI.Instance.Show<BlackMarkPanel>();
        }

        public void Show()
        {
                InitWindow();
        }
}
