/*
 * One popup is reused for three states. ShowAndWait hides the OK button and shows a fill
 * animation. PositiveReslut or NegativeResult later swap in a result icon, texts and an OK button
 * that closes the window. The _waiting flag connects these calls to Update, which animates the
 * image only while waiting and otherwise keeps it full.
 */
using ConcreteSharedLogic.src.Items;
using DarkTonic.MasterAudio;
using TMPro;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Класс используется для отображения окна с ожиданием, чтобы его выключить или отобразить результат.
/// </summary>
public class WaitingPopUp : PopUp
{
    #region settings

    [SerializeField] private Text _resultTitle2;
    [SerializeField] private Text _resultDescription;
    [SerializeField] private Image _resultImage;
    [SerializeField] private Button _okButton;
    [SerializeField] private TextMeshProUGUI _buttonTitle;
    #endregion

    private Boolean _waiting = false;
    private Single _prevValue, _curValue;

    private void Start()
    {
        base.Start();
        _okButton.onClick.RemoveAllListeners();
        _okButton.onClick.AddListener(DisableWindow);
        _okButton.onClick.AddListener(PlayGUISound);
    }

    // Отображение окна с ожиданием.
    public void ShowAndWait()
    {
        _okButton.gameObject.SetActive(false);

        _resultImage.sprite = GameItem.LoadIcon("wait-pb");
        _resultTitle2.text = GameLocalization.Localize("please_wait_key");
        _resultDescription.text = GameLocalization.Localize("wait_key");

        _waiting = true;
        ShowWindow();
        // Moves the popup to the end of its parent's children so it draws above its siblings.
        transform.SetAsLastSibling();
    }

    // Отображение окна с положительным исходом.
    public void PositiveReslut(String resultKey, Action action = null)
    {
        _waiting = false;

        _okButton.gameObject.SetActive(true);
        // Listeners are cleared first so callbacks from earlier results don't stack up. The order
        // is close, sound, then the caller's action.
        _okButton.onClick.RemoveAllListeners();
        _okButton.onClick.AddListener(DisableWindow);
        _okButton.onClick.AddListener(PlayGUISound);
        if (action != null)
        {
            _okButton.onClick.AddListener(action.Invoke);
        }

        _resultImage.sprite = GameItem.LoadIcon("green-ok-icon");
        _resultTitle2.text = GameLocalization.Localize(resultKey);
        _resultDescription.text = GameLocalization.Localize("success_key");
        transform.SetAsLastSibling();
    }

    // Отображение окна с отрицательным исходом.
    public void NegativeResult(String resultKey, Action action = null)
    {
        _waiting = false;

        _okButton.gameObject.SetActive(true);
        _okButton.onClick.RemoveAllListeners();
        _okButton.onClick.AddListener(DisableWindow);
        _okButton.onClick.AddListener(PlayGUISound);
        if (action != null)
        {
            _okButton.onClick.AddListener(action.Invoke);
        }

        _resultImage.sprite = GameItem.LoadIcon("red-cross-icon");
        _resultTitle2.text = GameLocalization.Localize(resultKey);
        _resultDescription.text = GameLocalization.Localize("error_key");
        transform.SetAsLastSibling();
    }

    private void Update()
    {
        base.Update();

        if (_waiting)
        {
            // The fill follows |sin(time)|, going from 0 to 1 and back every π seconds.
            // fillClockwise flips while the value falls: at t=1 s it is 0.84 and rising, at t=2 s
            // it is 0.91 and falling. As a result, the sweep reverses instead of jumping back to
            // empty.
            _curValue = Mathf.Abs(Mathf.Sin(Time.time));

            _resultImage.fillClockwise = _curValue > _prevValue;
            _resultImage.fillAmount = Mathf.Abs(Mathf.Sin(Time.time));
            _prevValue = _curValue;
        }
        else
        {
            _resultImage.fillAmount = 1;
        }
    }

    private void PlayGUISound()
    {
        MasterAudio.PlaySound("GUI (1)");
    } 
}
