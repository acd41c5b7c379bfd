/*
 * Shows one reward's icon and count; the int overload formats the number, and the string overload
 * shows the text as given.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class QuestRewardItem : MonoBehaviour
{
    [SerializeField] private Image _rewardItemImage = null;
    [SerializeField] private TextMeshProUGUI _rewardItemCounter = null;

    public void SetQuestReward(Sprite image, int count)
    {
        _rewardItemImage.sprite = image;
        _rewardItemCounter.text = $"{count}";
    }

    public void SetQuestReward(Sprite image, string count)
    {
        _rewardItemImage.sprite = image;
        _rewardItemCounter.text = count;
    }
}
