/*
 * Switches the HUD between the attack button and the interaction button, depending on whether the
 * player's InteractionDetector has caught an interactive object. Only the active button's images
 * receive raycasts. Update fades each image's color toward white for the active button and gray
 * for the other. Start waits for the Player-tagged object and then subscribes, while OnEnable and
 * OnDisable keep the subscription matched to the enabled state.
 */
using System.Collections;
using Core.Interactions;
using UnityEngine;
using UnityEngine.UI;

public class HUDCrutch : MonoBehaviour
{
    [SerializeField] private GameObject _attackButton;
    [SerializeField] private GameObject _interactionButton;
    [SerializeField] private float _ScrollSpeed = 5;

    private Image[] _attackImages;
    private Image[] _interactionImages;

    Color _attackTargetColor = Color.white;
    Color _interactionTargetColor = Color.gray;
   
    private InteractionDetector _detector;

    /// <summary>
    /// Runs as a coroutine. The arrays are filled before the first yield, so Update never sees them
    /// null. The detector is then polled once per frame until a Player-tagged object carrying one
    /// exists.
    /// </summary>
    private IEnumerator Start()
    {
        _attackImages = _attackButton.GetComponentsInChildren<Image>();
        _interactionImages = _interactionButton.GetComponentsInChildren<Image>();

        while (_detector == null)
        {
            yield return null;
            
            var player = GameObject.FindGameObjectWithTag("Player");
            if(player != null)
                _detector = player.GetComponent<InteractionDetector>();
        }

        _detector.OnInterectionCatch.AddListener(ActiveUse);
        _detector.OnInterectionLost.AddListener(UnActiveUse);
        for (int i = 0; i < _attackImages.Length; i++)
        {
            _attackImages[i].raycastTarget = true;
        }
        for (int i = 0; i < _interactionImages.Length; i++)
        {
            _interactionImages[i].raycastTarget = false;
        }
    }

    private void OnEnable()
    {
        // On the first enable the detector is not found yet, so Start does the subscribing.
        if (_detector == null)
            return;

        _detector.OnInterectionCatch.AddListener(ActiveUse);
        _detector.OnInterectionLost.AddListener(UnActiveUse);
    }

    /// <summary>
    /// Listeners are added in Start and again in OnEnable after a disable and re-enable, so the
    /// buttons keep reacting to interaction events.
    /// </summary>
    private void OnDisable()
    {
        if (_detector == null)
            return;

        _detector.OnInterectionCatch.RemoveListener(ActiveUse);
        _detector.OnInterectionLost.RemoveListener(UnActiveUse);
    }

    /// <summary>
    /// The object argument is not used; only the caught or lost state matters.
    /// </summary>
    public void ActiveUse(IInteractiveObject obj)
    {
        _attackTargetColor = Color.gray;
        _interactionTargetColor = Color.white;
        for (int i = 0; i < _attackImages.Length; i++)
        {
            _attackImages[i].raycastTarget = false;
        }
        for (int i = 0; i < _interactionImages.Length; i++)
        {
            _interactionImages[i].raycastTarget = true;
        }
    }

    public void UnActiveUse(IInteractiveObject obj)
    {
        _attackTargetColor = Color.white;
        _interactionTargetColor = Color.gray;
        for (int i = 0; i < _attackImages.Length; i++)
        {
            _attackImages[i].raycastTarget = true;
        }
        for (int i = 0; i < _interactionImages.Length; i++)
        {
            _interactionImages[i].raycastTarget = false;
        }
    }
    private void Update()
    {
        for (int i = 0; i < _attackImages.Length; i++)
        {
            // Moves a fixed fraction of the remaining distance each frame, about 0.083 at 60 fps
            // and speed 5, so the color eases in rather than switching at once.
            _attackImages[i].color = Color.Lerp(_attackImages[i].color, _attackTargetColor, Time.deltaTime * _ScrollSpeed);
        }
        for (int i = 0; i < _interactionImages.Length; i++)
        {
            _interactionImages[i].color = Color.Lerp(_interactionImages[i].color, _interactionTargetColor, Time.deltaTime * _ScrollSpeed);
        }

    }
}
