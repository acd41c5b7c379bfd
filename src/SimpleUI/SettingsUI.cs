using UnityEngine;
namespace SimpleUI
{
    public class SettingsUI : MonoBehaviour
    {
    }
}
