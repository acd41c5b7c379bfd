using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Small icon with a count and a rarity frame; a null count or frame is hidden.
/// </summary>
public class ResourceUIElement : MonoBehaviour
{
    [SerializeField] private Image _icon;
    [SerializeField] private Text _count;
    [SerializeField] private Image _rarity;

    public void Init(Sprite icon, string count, Sprite rarity = null)
    {
        _icon.sprite = icon;
        Init(count, rarity);
    }

    public void Init(string count, Sprite rarity)
    {
        _count.text = count;
        _count.gameObject.SetActive(count != null);
        _rarity.sprite = rarity;
        _rarity.gameObject.SetActive(rarity != null);
    }
}
