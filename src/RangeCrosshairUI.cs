/*
 * Animates an aiming crosshair between a normal state and a locked state. While locked, Update
 * moves each part toward its FinalPos, tints it with the locked colour, and keeps turning the
 * whole crosshair. The tint uses full alpha when a hit is possible and half alpha otherwise.
 * UnLockAim snaps the parts back to StartPos, the normal colour and no rotation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RangeCrosshairUI : MonoBehaviour
{
    [SerializeField] private Color _normalColor   = default;
    [SerializeField] private Color _lockedColor    = default;
    [SerializeField] private List<CrosshairPart> _crossHairParts = default;

    private bool _isCanHit = false;
    private bool _isLocked = false;

    public void LockAim()
    {
        if (_isLocked)
        {
            return;
        }

        _isLocked = true;
    }

    public void CanHit(bool isCanHit)
    {
        _isCanHit = isCanHit;
    }

    private void Update()
    {
        if (_isLocked)
        {
            foreach (var part in _crossHairParts)
            {
                // Eases each part toward FinalPos by a factor of deltaTime * 10 per frame, so it
                // slows as it closes in.
                part.CrosshairPartTransform.anchoredPosition =
                    Vector2.Lerp(
                        part.CrosshairPartTransform.anchoredPosition,
                        part.FinalPos,
                        Time.deltaTime * 10);

                part.CrosshairImage.color = Color.Lerp(
                    part.CrosshairImage.color,
                    _lockedColor,
                    Time.deltaTime * 2);

                // Uses the locked colour with alpha 1 when CanHit(true) was last called, and 0.5
                // otherwise.
                part.CrosshairImage.color = new Color(
                    _lockedColor.r, 
                    _lockedColor.g,
                    _lockedColor.b, 
                    _isCanHit ? 1 : 0.5f);
            }

            // Adds a small rotation every frame while locked, so the crosshair keeps spinning
            // until UnLockAim resets it.
            transform.rotation *= Quaternion.Euler(transform.forward);
        }
    }

    public void UnLockAim()
    {
        _isLocked = false;
        foreach (var part in _crossHairParts)
        {
            part.CrosshairPartTransform.anchoredPosition = part.StartPos;
            part.CrosshairImage.color = _normalColor;
        }

        transform.rotation = Quaternion.identity;
    }
}
