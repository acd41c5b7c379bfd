/*
 * Drives the craft menu button and its skill point badge. A click opens the craft view, sends an
 * open event with the player's level and scene, closes the banner, plays a sound and, two seconds
 * later, calls the SDK progress hooks. Start caches the skill point module and subscribes to skill
 * point updates. The handler stores the new count, and Update shows the badge with that count
 * whenever it is not zero.
 */
using Anal;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.Craft;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI
{
    public class CraftButton : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _countOfNotif;

        [SerializeField] private GameObject _notifyGameObject;

        [SerializeField] private Button _button;
        private SkillpointsModule _skillPoints;

        private CraftModule _craftModule;

        private bool isShowAd = true;

        /// <summary>
        /// Cached as an int so Update can test and format it every frame without querying the
        /// module; only Start and the update event refresh it.
        /// </summary>
        private int _skillPointsCount;

        private void Start()
        {
            // Listeners run in the order they are added, so the view opens before the analytics
            // call and the sound.
            _button.onClick.AddListener(SimpleUI.Instance.Show<CraftView>);
            _button.onClick.AddListener(OnCraftOpenSendAnalitick);
            _button.onClick.AddListener(PlayGUISound);
            _craftModule = UnitySharedLogic.Instance.SharedLogic.Get<CraftModule>();
            _skillPoints = UnitySharedLogic.Instance.SharedLogic.Get<SkillpointsModule>();

            // Read once here so the badge is correct before any update event arrives.
            _skillPointsCount = (int) _skillPoints.GetPoints();

            UnitySharedLogic.Instance.SharedLogic.EventManager.SubscribeTo<SkillPointsUpdateEvent>(SkillPointsUpdateHandler);
        }

        private void OnCraftOpenSendAnalitick() {
            AnalManager.OnCraftOpen(UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>().GetLvl(), SceneNames.CurrentScene);
            Singleton<UnityCallSDK>.Instance.CloseBanner();
            Singleton<UnityCallSDK>.Instance.index = -1;

            // Invoke looks the method up by its name string, so renaming OpenChaPing needs this
            // string changed too; the 2-second delay follows scaled game time.
            Invoke("OpenChaPing", 2f);
        }

        private void OpenChaPing()
        {
            Singleton<UnityCallSDK>.Instance.GameCraft();
            // The saved flag makes this progress event fire only while the key still reads 0, so
            // it fires on the first open while the event after it fires on every open.
            if (PlayerPrefs.GetInt("Game_OpenBuildPeople") == 0)
            {
                PlayerPrefs.SetInt("Game_OpenBuildPeople", 1);
                UnityCallSDK.U3dCallSDKGameProgress("Game_OpenBuildPeople");
            }

            UnityCallSDK.U3dCallSDKGameProgress("Game_OpenBuildNum");

            CancelInvoke("OpenChaPing");
        }

        private void SkillPointsUpdateHandler(SkillPointsUpdateEvent eventData)
        {
            _skillPointsCount = (int) _skillPoints.GetPoints();
        }

        private void Update()
        {
            // Zero hides the badge. Any other value shows it, with the text taken from the cached
            // string conversion.
            if(_skillPointsCount == 0)
            {
                _notifyGameObject.SetActive(false);
            }
            else
            {
                _notifyGameObject.SetActive(true);
                _countOfNotif.text = IntToStringCacher.GetString(_skillPointsCount);
            }
        }

        private void PlayGUISound()
        {
            MasterAudio.PlaySound("GUI (1)");
        }
    }
}
