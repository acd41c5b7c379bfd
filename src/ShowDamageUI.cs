/*
 * Fades a damage overlay image from full to zero opacity, then deactivates itself. Show resets the
 * fade state and moves the object last among its siblings so it draws over them. Update sets alpha
 * to the absolute sine of a value that grows each frame, and disables the object once that value
 * passes π. Enabling the object runs Show, so each activation restarts the fade.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowDamageUI : MonoBehaviour
{
    [SerializeField] private Image _showImage;

    private int _transitionSpeed = 6;
    private float _disableTimer;
    private float _alphaValue;

    private void OnEnable()
    {
        Show();
    }

    public void Show()
    {
        gameObject.transform.SetAsLastSibling();
        // The fade runs the value from π/2 (alpha 1) to π (alpha 0); at speed 6 this takes about
        // (π/2)/6 ≈ 0.26 seconds.
        _disableTimer = Mathf.PI;
        _alphaValue = Mathf.PI / 2;
        // This zero alpha is overwritten on the next Update with sin(π/2) = 1, so the flash starts
        // fully opaque.
        _showImage.color = new Color(_showImage.color.r, _showImage.color.g, _showImage.color.b, 0);
        gameObject.SetActive(true);
    }

    void Update()
    {
        _showImage.color = new Color(_showImage.color.r, _showImage.color.g, _showImage.color.b,
            Mathf.Abs(Mathf.Sin(_alphaValue)));

        _alphaValue += Time.deltaTime * _transitionSpeed;
        if (_alphaValue > _disableTimer)
        {
            gameObject.SetActive(false);
        }
    }
}
