using UnityEngine;

public class ResourceUIElement : MonoBehaviour
{
    public void Init(Sprite icon, string count, Sprite rarity) { throw new System.NotImplementedException(); }
    public void Init(Sprite icon, string count) { throw new System.NotImplementedException(); }
    public void Init(string count, Sprite rarity) { throw new System.NotImplementedException(); }
}
