/*
 * Runs a loading scene that scene changes pass through. The static Load stores the target name,
 * saves shared state and switches to the "SceneLoader" scene. That scene's component then sets up
 * logging, analytics, audio and shared logic, unloads unused assets and streams the target scene
 * in while filling a progress image. The static _sceneToLoad carries the target across the switch,
 * and when it is empty the start scene is chosen from save progress. Activation waits until common
 * UI views are preloaded. A one-shot activeSceneChanged handler then spawns the player, the raft
 * and any death marker in the new scene.
 */
using System.Collections;
using System.Net.Mime;
using Anal;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using Core.Character;
using Core.Character.FirstPersonHands;
using IslandGeneration;
using static IslandGeneration.IslandMapTool;
using MiniMap;
using Networking;
using GALMEZA.Plugins.Splunk;
using SimpleUI;
using SimpleUI.Craft;
using SimpleUI.Inventory;
using Tutorial;
using UI;
using UI.PlayerControls;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.YesNoDialog;

namespace Core {
	public class SceneLoader : MonoBehaviour
	{
		/// <summary>
		/// Static so one LogManager outlives reloads of this scene; Awake creates it only while it
		/// is null.
		/// </summary>
		public  static LogManager LogManager;
		/// <summary>
		/// Update steps through these every 0.3 seconds to animate the title's trailing dots, and
		/// the final empty entry gives a blank frame before the cycle restarts.
		/// </summary>
		private string[] _infoDotsVariants = {".", "..", "...", "....", ".....", string.Empty };
		[SerializeField] private Text _versionText;
		[SerializeField] private Text _titleText;
		[SerializeField] private Text _informationText;
		[SerializeField] private Text _loadingText;
		[SerializeField] private Image _loadingindicator;
		[SerializeField] private TextAsset en;
		/// <summary>
		/// Static so the value survives the LoadScene call in Load; FullReload clears it so
		/// InitializeSharedLogic picks the start scene again.
		/// </summary>
		private static string _sceneToLoad;
		private string _infoDots;
		private int _infodotNumber;
		private float _timer;

		#region Key tips names

		private const string PlayerSpawnGameStart = "PlayerSpawnGameStart";
		private const string PlayerSpawnTag = "PlayerSpawn";
		private const string RaftSpawnTag = "RaftSpawn";
		private const string DeadPlayerPrefab = "Player/DeadCharacter";
		private const string PlayerPrefab = "Player/Char_arms_RIG";
		private const string RaftPrefab = "Raft/island_raft";

		#endregion

		private void Awake()
		{
			_informationText.text = string.Empty;

			if (LogManager == null)
			{
				Debug.Log("initing log manager");
				LogManager = new LogManager();
			}

			if (!AnalManager.Inited)
			{
				Debug.Log("initing analytics manager");
				AnalManager.Init();
			}

			if (!SplunkController.IsSessionStarted)
			{
				Debug.Log("initing splunk");
				SplunkController.Init();
			}
		}

		private void Start()
		{
			if (MasterAudio.Instance == null)
			{
			   MasterAudio.LoadSingletone();
		    }

			GameLocalization.en = en;
			Screen.sleepTimeout = -1;
			// At 60 fps fixedDeltaTime becomes 1/60 ≈ 0.0167 s, and at 30 fps about 0.0333 s, so
			// physics steps once per target frame.
			Application.targetFrameRate = Settings.SettingsController.GetSettingsByTypeAsBool(Settings.SettingsController.SettingsType.FpsLock) ? 60 : 30;
            Time.fixedDeltaTime = 1F/Application.targetFrameRate;
			_loadingindicator.fillAmount = 0;
			if (MasterAudio.Instance == null)
			{
				MasterAudio.LoadSingletone();
			}

			Settings.SettingsController.UpdateVolumeLevel();
			StartCoroutine(InitializeSharedLogic());

			// LoadScseneAsync increments indexGoGame after each load it runs, so zero here means
			// no load has yet finished through this loader.
			if (Singleton<UnityCallSDK>.Instance.indexGoGame == 0)
			{
				UnityCallSDK.U3dCallSDK("500");

				UnityCallSDK.U3dCallSDK("904");
			}
		}

		void ProcceedAuthenticationbOnStart(bool result)
		{
			StartCoroutine(InitializeSharedLogic());
		}

		private IEnumerator InitializeSharedLogic()
		{
			// Passing true also unloads objects already loaded from those bundles.
			AssetBundle.UnloadAllAssetBundles(true);
			var unitySharedLogic = UnitySharedLogic.Instance; // force start logic
			// Polls once per frame, because the module lookups below need initialized shared
			// logic.
			while (!unitySharedLogic.IsInitialized)
			{
				yield return null;
			}

			if (!NotificationsManager.HasInstance)
			{
				NotificationsManager.Instance.Setup();
			}

			if (!AggroMobManager.HasInstance)
			{
				AggroMobManager.Instance.Setup();
			}

			var notifyController = NotifyController.Instance; // starts the event notifications

			Settings.SettingsController.SetDeafultOptions();
			
			if (string.IsNullOrEmpty(_sceneToLoad))
			{
				// Example: a save where the first island was never exited starts on globalMap_1;
				// once it has been exited, HomeLocation is loaded instead.
				_sceneToLoad = UnitySharedLogic.Instance.SharedLogic.Get<IslandObjectsModule>().IsFirstIslandExitted() ? "HomeLocation" : "globalMap_1";
			}

			StartCoroutine(LoadScseneAsync());

			// The target scene is only activated asynchronously after this line runs, so the
			// handler is in place in time; LoadResources removes itself when it fires.
			SceneManager.activeSceneChanged += LoadResources;
		}

		/// <summary>
		/// arg1 is the newly active scene. On every scene except the world map it opens the HUD,
		/// places the player and parents the raft under its spawn point.
		/// </summary>
		private void LoadResources(Scene arg0, Scene arg1)
		{
			Materials.Clear();
			
			if (arg1.name != "globalMap_1")
			{
				SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Show<HUDView>();
				var player = Instantiate(Resources.Load(PlayerPrefab)) as GameObject;
				// The tagged spawn is the fallback; a BorderManager's point for the current
				// tutorial step replaces it when one is returned.
				var _spawnPoint = GameObject.FindWithTag(PlayerSpawnTag);
				var borderManager = FindObjectOfType<BorderManager>();
				if (borderManager != null)
				{
					var step = UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().GetStep();
				
					borderManager.SetupBorders(step);
					var point = borderManager.GetSpawnPoint(step);
					if (point != null)
					{
						_spawnPoint = point.gameObject;
					}
				}
			
				player.transform.position = _spawnPoint.transform.position;
				player.transform.rotation = _spawnPoint.transform.rotation;
				player.gameObject.SetActive(true);

				var raft = Instantiate(Resources.Load(RaftPrefab)) as GameObject;
				var raftSpawnPoint = GameObject.FindWithTag(RaftSpawnTag).transform;
			
				raft.transform.position = Vector3.zero;
				raft.transform.rotation = Quaternion.identity;
				// With worldPositionStays false, the zero position and identity rotation set above
				// become local values, so the raft sits exactly on the spawn point.
				raft.transform.SetParent(raftSpawnPoint, false);
				raft.gameObject.SetActive(true);
				
				
				// A receiver is added only when the main camera has none yet, so the player marker
				// is not duplicated.
				if (Camera.main.gameObject.GetComponent<MiniMapReceiver>() == null)
				{
					var receiver = Camera.main.gameObject.AddComponent<MiniMapReceiver>();
					receiver._isOrigin = true;
					receiver._mapUnit._sprite = MiniMapReceiver.GetMiniMapSprite("pers");
				}
			}
			
			var dieInfo =  UnitySharedLogic.Instance.SharedLogic.Get<IslandObjectsModule>().GetDieInfo();
			
			// A death marker is spawned only in the island where the player died.
			if (dieInfo != null && dieInfo.IslandName == arg1.name)
			{
				var dead = Instantiate(Resources.Load(DeadPlayerPrefab)) as GameObject;
				RaycastHit hit;
				// Casts straight down from the stored death point to drop the marker onto the
				// ground below it; if nothing is hit, the raw coordinates are used.
				if (Physics.Raycast(dieInfo.DieCoords.ToVector3(), -Vector3.up, out hit))
				{
					dead.transform.position = hit.point;
				}
				else
				{
					dead.transform.position = dieInfo.DieCoords.ToVector3();
				}
				dead.GetComponent<DeadPlayer>().Setup(dieInfo.InventoryId);
			}

				// Unsubscribing makes the handler fire once per load; InitializeSharedLogic
				// subscribes it again on the next pass.
				SceneManager.activeSceneChanged -= LoadResources;
		}

		/// <summary>
		/// Runs before the first scene loads. If the game starts in any scene other than the loader
		/// or the privacy policy, it redirects through the loader with that scene as the target.
		/// </summary>
		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
		private static void SceneLoadHandler()
		{
			var name = SceneManager.GetActiveScene().name;

			if (string.IsNullOrEmpty(name) || name == "SceneLoader" || name == "PrivacyPolicy")
			{
				return;
			}

			Load(name);
		}

        /// <summary>
        /// Saves shared state before leaving the current scene. The ?. skips the Travel statistic
        /// while SharedLogic is still null.
        /// </summary>
        public static void Load(string sceneName)
        {
            _sceneToLoad = sceneName;

			UnitySharedLogic.Instance.Save();
			SceneManager.LoadScene("SceneLoader");
			UnitySharedLogic.Instance.SharedLogic?.Get<StatisticModule>().StoreStatitic(ActionType.Travel,
				sceneName, 1);
		}

		private IEnumerator LoadScseneAsync()
		{
			AsyncOperation asunc = Resources.UnloadUnusedAssets();
			while (!asunc.isDone)
			{
				yield return null;
			}

			_loadingindicator.fillAmount = 0f;
			AsyncOperation async = SceneManager.LoadSceneAsync(_sceneToLoad);
			// With activation held back, Unity stops reporting progress at 0.9, so the loop ends
			// there; a progress of 0.45 shows a bar 45% full.
			async.allowSceneActivation = false;
			while (async.progress < 0.9f)
			{
				_loadingindicator.fillAmount = async.progress;
				yield return null;
			}

			_loadingindicator.fillAmount = 0.98f;
			{
				// Closes open views and preloads common ones while the new scene is still
				// inactive. The fade view deactivates its own object once its fade-out ends.
				SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.CloseAll();
				SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Preload<InventoryView>();
				SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Preload<CraftView>();
				SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Preload<ShopManagerUI>();
				SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Preload<CoinsShopUI>();
				SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Preload<ShowDamageUI>();
				var fadeView = SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<FadeView>();
				fadeView.Show(2, () => { fadeView.gameObject.SetActive(false); }, FadeView.FadeType.FadeOut);
			}
			
			if (_sceneToLoad != "globalMap_1")
			{
				UnityCallSDK.U3dCallSDK("905");
				SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Preload<HUDView>();
				// Island scenes register the entry with shared logic and send it to analytics with
				// the player's level; the world map only sends its SDK event.
				UnitySharedLogic.Instance.SharedLogic.Get<IslandObjectsModule>().EnterIsland(_sceneToLoad);
				AnalManager.OnEnterIsland(_sceneToLoad, UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>().GetLvl());
			}
			else
			{
				UnityCallSDK.U3dCallSDK("904");
			}
			
			
			// Activation is released only after the setup above, so LoadResources runs with these
			// views already preloaded.
			async.allowSceneActivation = true;

			if (Constants.IsProVersion && UnitySharedLogic.Instance.SharedLogic.Get<TutorialModule>().IsTutorialCompleted() && UnitySharedLogic.Instance.SharedLogic.Get<ProVersionModule>().GetStartGift())
			{
				YesNoDialog.Show(GameLocalization.Localize("start_gift_title"),GameLocalization.Localize("start_gift_description"), GameLocalization.Localize("ok_key"));
			}
			Debug.LogError("UnityCallSDK.Instance.indexGoGame = " + Singleton<UnityCallSDK>.Instance.indexGoGame);

			Singleton<UnityCallSDK>.Instance.indexGoGame++;
			Debug.LogError("UnityCallSDK.Instance.indexGoGame = " + Singleton<UnityCallSDK>.Instance.indexGoGame);
		}

		/// <summary>
		/// Stops networking, destroys singleton behaviours and resets tokens before returning to
		/// the loader. LoadScene takes effect on a later frame, so clearing _sceneToLoad after the
		/// call still happens before the loader starts.
		/// </summary>
		public static void FullReload()
		{
			UnitySharedLogic.Instance.StopNetwork();
			SingletonMonoBehaviours.DestroyAll();
			TokenManager.Reset();
			SceneManager.LoadScene("SceneLoader");
			_sceneToLoad = string.Empty;
			FirstPersonControl.IsLockMove = false;
		}

		private void Update()
		{
            // Example: with six variants and steps every 0.3 s, the index runs 0 to 5 and then
            // wraps to 0; both texts are re-localized on every frame.
            _infoDots = _infoDotsVariants[_infodotNumber];

			_timer += Time.deltaTime;
			if (_timer > 0.3f)
			{
				if (_infodotNumber == _infoDotsVariants.Length - 1) 
				{
					_infodotNumber = 0;
				}
				else
				{
					_infodotNumber++;
				}
				_timer = 0;
			}
			_titleText.text = GameLocalization.Localize("loading_islands_key") + _infoDots;
			_informationText.text = GameLocalization.Localize("generate_island_objects_key");
		}
	}
}
