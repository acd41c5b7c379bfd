/*
 * Detail panel for one quest, showing its icon, name and description. It builds one condition row
 * per quest condition, using the player's progress since the quest began. It also lists
 * experience, coin and item rewards. SetQuestInfo activates the panel and rebuilds both lists from
 * scratch on every call, while DisableInfoPanel only hides it. Awake caches the reward panel's
 * RectTransform for the pivot step, so it must run before SetQuestInfo.
 */
using ConcreteSharedLogic.Modules;
using static ConcreteSharedLogic.Modules.QuestModule;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.HintShower;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QuestInfoIU : MonoBehaviour
{
    [SerializeField]
    private Image _questInfoImage;
    [SerializeField]
    private TextMeshProUGUI _questName;
    [SerializeField]
    private Text _questDescription;
    [SerializeField]
    private GameObject _conditionObject;
    [SerializeField]
    private Transform _conditionPanel;
    [SerializeField]
    private GameObject _questRewardObj;
    [SerializeField]
    private Transform _questRewardPanel;
    [SerializeField]
    private GameObject _questInfoParentPanel;

    private RectTransform _questRewardPanelRect;

    private void Awake()
    {
        _questRewardPanelRect = _questRewardPanel.GetComponent<RectTransform>();
    }

    public void SetQuestInfo(Quest quest)
    {
        _questInfoParentPanel.SetActive(true);
        
        _questInfoImage.sprite = GameItem.LoadIcon(quest.QuestIconName);
        _questName.text = GameLocalization.Localize(quest.QuestKeyName);
        _questDescription.text = GameLocalization.Localize(quest.QuestDescriptionKey);
        SetQuestCondition(quest);
        SetQuestReward(quest);
    }

    public void DisableInfoPanel()
    {
        _questInfoParentPanel.SetActive(false);
    }
    
    private void SetQuestCondition(Quest quest)
    {
        //Clear
        for (var i = 0; i < _conditionPanel.transform.childCount; i++)
        {
            // Destroy takes effect at the end of the frame, so childCount stays fixed during this
            // loop and every old child is removed.
            Destroy(_conditionPanel.GetChild(i).gameObject);
        }
        
        //Fill
        foreach (var cond in quest.QuestConditions)
        {
            var condition = Instantiate(_conditionObject, _conditionPanel.transform, false);
            var playerStat = 0;

            // A condition can cover several item ids, and the statistic counts of the condition's
            // type are summed across them.
            foreach (var itemId in cond.Value.ItemIds)
            {
                playerStat += UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>()
                    .GetStatisticCount(cond.Value.Type, itemId);
            }

            var currentProgress = UnitySharedLogic.Instance.SharedLogic.Get<QuestModule>().GetQuestStartCounters(quest.QuestId, cond.Key);
            // Only progress made after the quest started counts: a statistic of 12 with a start
            // counter of 8 gives 4.
            var counterPart = playerStat - currentProgress;

            condition.GetComponent<QuestConditionUI>().SetCondition(counterPart, cond.Value);
        }
    }

    private void SetQuestReward(Quest quest)
    {
        //Clear
        for (var i = 0; i < _questRewardPanel.transform.childCount; i++)
        {
            Destroy(_questRewardPanel.GetChild(i).gameObject);
        }

        // Counts the visible reward entries for the pivot choice. The exp and coin rows are always
        // created but hidden when their amount is 0.
        var imageSpriteCount = 0;
        if (quest.QuestRewardExp != 0)
        {
            imageSpriteCount++;
        }

        if (quest.QuestRewardMoney != 0)
        {
            imageSpriteCount++;
        }

        var expCondition = Instantiate(_questRewardObj, _questRewardPanel.transform, false);
        expCondition.GetComponent<QuestRewardItem>().
            SetQuestReward(GameItem.LoadIcon("exp_icon"), quest.QuestRewardExp);
        expCondition.SetActive(quest.QuestRewardExp != 0);
        
        var coinCondition = Instantiate(_questRewardObj, _questRewardPanel.transform, false);
        coinCondition.GetComponent<QuestRewardItem>().
            SetQuestReward(GameItem.LoadIcon("coins_icon"), quest.QuestRewardMoney);
        coinCondition.SetActive(quest.QuestRewardMoney != 0);
        
        foreach (var item in quest.QuestRewardItem)
        {
            var itemReward = Instantiate(_questRewardObj, _questRewardPanel.transform, false);
            itemReward.GetComponent<QuestRewardItem>().
                SetQuestReward(Definitions.Get<GameItem>(item.Key).LoadIcon(), item.Value);
            // Each item reward also gets a touch hint bound to that item's definition.
            itemReward.AddComponent<HintTouchHandler>().Setup(Definitions.Get<GameItem>(item.Key));
            
            imageSpriteCount++;
        }

        UpdateQuestRewardPanelPivot(imageSpriteCount);
    }

    private void UpdateQuestRewardPanelPivot(int rewardsCount)
    {
        var pivot = _questRewardPanelRect.pivot;
        // Up to 5 rewards are centered with pivot x 0.5, while 6 or more use pivot x 0. For
        // example, exp, coins and 4 items make 6, giving pivot 0.
        pivot.x = rewardsCount <= 5 ? 0.5f : 0f;
        _questRewardPanelRect.pivot = pivot;
    }
}
