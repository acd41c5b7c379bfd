/*
 * Serializable inspector entry that ties a crosshair piece's transform and image to its start and
 * final positions.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[Serializable]
class CrosshairPart
{
    public string Name;

    public RectTransform CrosshairPartTransform;
    public Image CrosshairImage;

    public Vector2 StartPos;
    public Vector2 FinalPos;
}
