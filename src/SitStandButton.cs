/*
 * Switches the player's movement style when the Sit button is released, and shows either the sit
 * or the stand graphic to match. On enable it starts a coroutine that checks once per frame for an
 * object tagged Player that has a FirstPersonControl. Update does nothing until that reference is
 * found.
 */
using Core.Character.FirstPersonHands;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SitStandButton : MonoBehaviour
{
    [SerializeField] private GameObject _sit;
    [SerializeField] private GameObject _stand;

    private FirstPersonControl _firstPersonControl;


    private IEnumerator FindPlayer()
    {
        while (_firstPersonControl == null)
        {
            // Yielding first delays the first search by one frame; the search repeats until a
            // Player-tagged object with a FirstPersonControl exists.
            yield return null;
            GameObject tempGO = GameObject.FindGameObjectWithTag("Player");
            if (tempGO != null)
            {
                _firstPersonControl = tempGO.GetComponent<FirstPersonControl>();
            }
        }
    }

    private void OnEnable()
    {
        if (_firstPersonControl == null)
        {
            // Unity stops coroutines on disable, so each re-enable restarts the search while no
            // control has been found.
            StartCoroutine(FindPlayer());
        }
    }
    void Update()
    {
        if (_firstPersonControl == null)
            return;

        if (CustomInput.CustomButton.AllButtons["Sit"].GetButtonUp())
        {
            // On button release, Walk and Crouch both switch to Run, and Run switches to Crouch;
            // any other style stays as it is.
            switch (_firstPersonControl.CurrentMoveStyle)
            {
                case FirstPersonControl.MoveStyle.Walk:
                case FirstPersonControl.MoveStyle.Crouch:
                    _firstPersonControl.SetMoveStyle(FirstPersonControl.MoveStyle.Run);
                    break;
                case FirstPersonControl.MoveStyle.Run:
                    _firstPersonControl.SetMoveStyle(FirstPersonControl.MoveStyle.Crouch);
                    break;
            }
        }

        // Run shows the sit graphic, and Crouch or Walk shows the stand graphic. Any other style
        // leaves both graphics as they were.
        switch (_firstPersonControl.CurrentMoveStyle)
        {
            case FirstPersonControl.MoveStyle.Crouch:
            case FirstPersonControl.MoveStyle.Walk:
                _sit.SetActive(false);
                _stand.SetActive(true);
                break;
            case FirstPersonControl.MoveStyle.Run:
                _sit.SetActive(true);
                _stand.SetActive(false);
                break;
        }
    }
}
