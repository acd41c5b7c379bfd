/*
 * Slides a building panel between two anchored positions, toggled by Switch, Show or Hide. Show
 * and Hide only reset the timer, set the target state and rotate the button arrow. Update then
 * moves the panel toward that state's position over _estimatedTime seconds. Start also makes the
 * button play a GUI sound when clicked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI
{
    public class BuildingSmaller : MonoBehaviour
    {
        [SerializeField] private BuildingPanelHeight _state;
        [SerializeField] private RectTransform _buttonTrans;
        [SerializeField] private RectTransform _panelTrans;
        [SerializeField] private Vector2 _panelShowCoords;
        [SerializeField] private Vector2 _panelHideCoords;
        /// <summary>
        /// Length of one slide in seconds, and also the timer limit past which Update stops moving
        /// the panel.
        /// </summary>
        [SerializeField] private float _estimatedTime = 1.5f;

        private Button _btn;
        private float _time;

        public void Switch()
        {
            if(_state == BuildingPanelHeight.Hide)
            {
                Show();
            }
            else
            {
                Hide();
            }
        }

        [ContextMenu("Show")]
        public void Show()
        {
            // Restarting at zero makes Update move from the hide coordinates, so a slide
            // interrupted midway jumps back to its start point instead of continuing from where it
            // is.
            _time = 0;
            _state = BuildingPanelHeight.Show;
            this._buttonTrans.localEulerAngles = Vector3.forward * -90;
        }

        [ContextMenu("Hide")]
        public void Hide()
        {
            _time = 0;
            _state = BuildingPanelHeight.Hide;
            this._buttonTrans.localEulerAngles = Vector3.forward * 90;
        }

        private void Start()
        {
            // Starting the timer at the full duration means no slide plays at first, so the panel
            // stays where the scene placed it until Show or Hide is called.
            _time = _estimatedTime;
            _btn = _buttonTrans.GetComponent<Button>();
            _btn.onClick.AddListener(PlayGUISound);
        }

        private void Update()
        {
            // With 1.5 s, the frame where _time first passes 1.5 clamps the lerp factor at 1, so
            // the panel lands exactly on its target and the block then stops running.
            if(_time <= _estimatedTime)
            {
                _time += Time.deltaTime;

                switch(_state)
                {
                    case BuildingPanelHeight.Show:
                        _panelTrans.anchoredPosition = Vector2.Lerp(_panelHideCoords, _panelShowCoords, _time / _estimatedTime);
                        break;
                    case BuildingPanelHeight.Hide:
                        _panelTrans.anchoredPosition = Vector2.Lerp(_panelShowCoords, _panelHideCoords, _time / _estimatedTime);
                        break;
                }
            }
        }

        private void PlayGUISound()
        {
            DarkTonic.MasterAudio.MasterAudio.PlaySound("GUI (1)");
        }
    }
}
