/*
 * Plays a one-shot shader sweep on an image by raising its material's _slider float from 0 with
 * elapsed time until it passes 1.5, about one and a half seconds. ShowEffect restarts the sweep
 * from 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestCompletedUI : MonoBehaviour
{
    [SerializeField] 
    private Image _effectImage;

    private bool _showEffect;
    private float _effectFiller;
    
    public void ShowEffect()
    {
        ResetEffect();
        _showEffect = true;
    }

    private void ResetEffect()
    {
        _effectFiller = 0;
        // Copying the material gives this image its own instance, so setting _slider leaves other
        // images that share the original untouched; every reset makes another copy.
        _effectImage.material = new Material(_effectImage.material);
        _effectImage.material.SetFloat("_slider", _effectFiller);
    }
    
    void Start()
    {
        ResetEffect();
    }
    
    void Update()
    {
        if (_showEffect)
        {
            if (_effectFiller <= 1.5f)
            {
                _effectFiller += Time.deltaTime;
                
                _effectImage.material.SetFloat("_slider", _effectFiller);
            }
            else
            {
                _showEffect = false;
            }
        }
    }
}
