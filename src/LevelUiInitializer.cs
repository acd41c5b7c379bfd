/*
 * Shows the HUD view through the SimpleUI singleton when this object starts.
 */
using UI.PlayerControls;
using SimpleUI;
using UnityEngine;


public class LevelUiInitializer : MonoBehaviour
{
    private void Start() {
        SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Show<HUDView>();
    }
}
