/*
 * A drop icon that can fly to a target and fade out. Init sets the icon, count, rarity frame and
 * touch hint, and adds the CanvasGroup that the fade coroutine needs. So Init must run before
 * FadeOut or ForceFade. The Force variants stop every running coroutine on the object before
 * starting their own.
 */
using System.Collections;
using System.Collections.Generic;
using ConcreteSharedLogic.src.Items;
using SimpleUI.HintShower;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShopDropObject : MonoBehaviour
{
    [SerializeField]
    private float _flySpeed = 100;

    public string ItemId;
    public int Counter;

    private CanvasGroup _canvasGroup;
    [SerializeField]
    private Image _image;
    [SerializeField]
    private TextMeshProUGUI _counter;
    [SerializeField]
    private Image _qualityFrame;

    private float _speed;
	
    public void Init(string imageName, int counter, GameItem item = null)
    {
        // Adds a new CanvasGroup on each call; FadeOutCor changes its alpha.
        _canvasGroup = gameObject.AddComponent<CanvasGroup>();
        _image.sprite = GameItem.LoadIcon($"{imageName}_icon");
        Counter = counter;
        _counter.text = $"{counter}";
        var qualitySprite = item?.LoadRarityIcon();
        // A Sprite converts to false when it is null or destroyed. A missing item or rarity icon
        // therefore hides the frame.
        if (qualitySprite)
        {
            _qualityFrame.sprite = qualitySprite;
            _qualityFrame.enabled = true;
        }
        else
        {
            _qualityFrame.enabled = false;
        }
        
        ItemId = imageName;
        
        AddDescrHint(item);
    }
	
    public void FadeOut(float delay)
    {
        StartCoroutine(FadeOutCor(delay));
    }

    public void ForceFade()
    {
        StopAllCoroutines();
        StartCoroutine(FadeOutCor(0));
    }

    public void ForceFlyTo(RectTransform targetTrans)
    {
        StopAllCoroutines();
        StartCoroutine(FlyToCor(targetTrans, 0));
    }

    public void FlyTo(RectTransform targetTrans, float delay)
    {
        StartCoroutine(FlyToCor(targetTrans, delay));
    }

    private IEnumerator FlyToCor(RectTransform targetTransform, float delay)
    {
        var rectTransform = GetComponent<RectTransform>();

        yield return new WaitForSeconds(delay);
        while (Vector2.Distance(rectTransform.anchoredPosition, targetTransform.anchoredPosition) > 1)
        {
			
            // Speed grows with the remaining distance. Example: 200 units with _flySpeed 100 at a
            // 0.016 s frame allows a 320-unit step, which MoveTowards clamps, so the icon arrives
            // in one frame.
            _speed = Vector2.Distance(rectTransform.anchoredPosition, targetTransform.anchoredPosition) * _flySpeed;
            rectTransform.anchoredPosition = Vector2.MoveTowards(rectTransform.anchoredPosition, targetTransform.anchoredPosition, Time.deltaTime*_speed);
            yield return new WaitForEndOfFrame();
        }
        // The loop ends within 1 unit of the target. This call also stops any other coroutine on
        // the object, such as a pending fade.
        StopAllCoroutines();
    }
	
    private IEnumerator FadeOutCor(float delay)
    {
        yield return new WaitForSeconds(delay);
        while (_canvasGroup.alpha > 0)
        {
            // Drops 4 alpha per second, so a full fade takes about 0.25 s after the delay.
            _canvasGroup.alpha -= Time.deltaTime * 4;
            yield return new WaitForEndOfFrame();
        }
        // The object is destroyed after the fade, so FadeOut and ForceFade are each final.
        Destroy(gameObject);
        StopAllCoroutines();
    }
    /// <summary>
    /// Reuses an existing HintTouchHandler if one exists and adds one only when it is missing, so
    /// repeated Init calls do not stack handlers.
    /// </summary>
    private void AddDescrHint(GameItem item)
    {
        (GetComponent<HintTouchHandler>() ?? gameObject.AddComponent<HintTouchHandler>()).Setup(item);
    }
}
