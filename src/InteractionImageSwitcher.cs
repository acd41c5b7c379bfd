/*
 * Shows an icon for the currently selected interaction. The icon is chosen by its
 * IconInteractionType from a map built at Start, with a default sprite when nothing is selected or
 * the type has no entry.
 */
using System;
using System.Collections.Generic;
using Core.Interactions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

[Serializable] class InteractionImage
{
	public Sprite _interactionSprite;
	public IconInteractionType _InteractionType;
}
public class InteractionImageSwitcher : MonoBehaviour
{
	[SerializeField] InteractionImage _defaultInteraction;
	[SerializeField] List<InteractionImage> _interactionImages;
	[SerializeField] Image _interactionImage;
	
	private AbstractInteraction _currentInteraction;
	private readonly Dictionary<IconInteractionType, Sprite> _cachedImages = new Dictionary<IconInteractionType, Sprite>();

	private void Start()
	{
		foreach (var cache in _interactionImages)
		{
			// If two entries share a type, the later one in the list wins.
			_cachedImages[cache._InteractionType] = cache._interactionSprite;
		}
	}
	
	void Update()
	{
		// Reads the selection every frame, so the icon follows whatever is selected at that
		// moment.
		_currentInteraction = AbstractInteraction.CurrentSelected;
		if (_currentInteraction == null || !_cachedImages.ContainsKey(_currentInteraction._currentIconInteraction))
		{
			_interactionImage.sprite = _defaultInteraction._interactionSprite;
			return;
		}

		_interactionImage.sprite = _cachedImages[_currentInteraction._currentIconInteraction];
	}
}
