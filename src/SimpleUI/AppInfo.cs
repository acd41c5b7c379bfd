/*
 * Once the component starts, shows the app version and device model in one label, formatted as
 * "V.<version>(<device model>)".
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
namespace SimpleUI
{
    public class AppInfo : MonoBehaviour
    {
        [SerializeField] 
        private TextMeshProUGUI _text;

        void Start()
        {
            _text.text = "V." + Application.version + "("+SystemInfo.deviceModel+")";
        }
    }
}
