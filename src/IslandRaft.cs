/*
 * Handles an island's exit raft. A player entering its trigger is offered a yes/no dialog; yes
 * records the island exit, stores it as the last island and loads the world map. The "Raft" button
 * draws a path hint from the player to the raft. On the home location, before the first island
 * exit and while the start quest is incomplete, Start waits for that quest to be taken, then
 * places a marker arrow and redraws the path periodically.
 */
using System.Collections;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteClient.Logic.UI;
using Core;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.YesNoDialog;
using UnityEngine;

public class IslandRaft : MonoBehaviour
{
    [SerializeField] private GameObject Arrow;

    [SerializeField] private Color _startTransitionColor;

    /// <summary>
    /// Seconds between automatic redraws of the path hint.
    /// </summary>
    [SerializeField] private float _wayRedrawPeriod = 15f;
    
    private GameObject _playerObj;
    /// <summary>
    /// The current path hint; each redraw destroys the previous one first, so at most one exists.
    /// </summary>
    private GameObject _wayNotifObj;

    private WayNotifier _wayNotif;

    private IEnumerator Start()
    {
        // Each child collider is switched off and back on one frame later, one collider per frame,
        // so this loop lasts as many frames as there are colliders.
        var cols = GetComponentsInChildren<Collider>(true);
        foreach (var col in cols)
        {
            col.enabled = false;
            yield return null;
            col.enabled = true;
        }

        var islandObjectsModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<IslandObjectsModule>();

        yield return new WaitForSeconds(1);
        var questModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<QuestModule>();
        var waitForSecond = new WaitForSeconds(1);
        var questId = "home_island_start_quest";
        if (SceneNames.CurrentScene == "HomeLocation" && !islandObjectsModule.IsFirstIslandExitted() && !questModule.GetQuestState(QuestModule.QuestParameterType.IsCompleted, questId))
        {
            // Polls once per second, reusing a single WaitForSeconds.
            while (!questModule.GetQuestState(QuestModule.QuestParameterType.IsTaken, questId))
            {
                yield return waitForSecond;
            }
            InstantiateTarget();
            InitWay();
        }


    }

    private void Update()
    {
        // Reacts when the button is released.
        if (CustomInput.CustomButton.AllButtons["Raft"].GetButtonUp())
        {
            if (_wayNotifObj != null)
                Destroy(_wayNotifObj);

            _playerObj = GameObject.FindGameObjectWithTag("Player");

            _wayNotifObj = Instantiate(Resources.Load<GameObject>("WayNotifier"));
            _wayNotif = _wayNotifObj.GetComponent<WayNotifier>();
            _wayNotif.ShowWay(_playerObj.transform.position, transform.position, 3f, 10f);
        }
    }

    private void InitWay()
    {
        StartCoroutine(DrawWay(_wayRedrawPeriod));
    }

    /// <summary>
    /// Loops without an exit, redrawing for as long as the coroutine runs.
    /// </summary>
    private IEnumerator DrawWay(float period)
    {
        while (true)
        {
            if (_wayNotifObj != null)
                Destroy(_wayNotifObj);

            _playerObj = GameObject.FindGameObjectWithTag("Player");

            _wayNotifObj = Instantiate(Resources.Load<GameObject>("WayNotifier"));
            _wayNotif = _wayNotifObj.GetComponent<WayNotifier>();
            _wayNotif.ShowWay(_playerObj.transform.position, transform.position, 3f, 10f);
                

            yield return new WaitForSeconds(period);
        }
    }

    private void InstantiateTarget()
    {
        var arrow = Instantiate(Arrow).transform;
        // The arrow is placed 12 units above the raft at twice its prefab scale.
        arrow.position = transform.position + Vector3.up * 12;
        arrow.localScale = arrow.localScale * 2;
    }

    private void OnTriggerEnter(Collider other)
    {
        // Uses the root's tag, so a collider on any child of the player hierarchy counts; choosing
        // no does nothing.
        if (other.transform.root.CompareTag("Player"))
        {
            YesNoDialog.ShowWithFade(GameLocalization.Localize("back_to_worldmap_title"),
                GameLocalization.Localize("back_to_worldmap_description"),
                GameLocalization.Localize("yes_button_key"),
                GoToWorldMap,
                GameLocalization.Localize("no_button_key"),
                () => { });
        }
    }

    private void GoToWorldMap()
    {
        var islandObjectsModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<IslandObjectsModule>();
        // The exit and last-island stat are recorded before the scene load starts.
        islandObjectsModule.ExitIsland(SceneNames.CurrentScene);

        SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<StatisticModule>().StoreTempStats(TemporaryStats.LastIsland, SceneNames.CurrentScene);
        SceneLoader.Load("globalMap_1");
    }
}
