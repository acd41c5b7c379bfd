/*
 * Keeps a screen-space UI element pinned above the raft and, while the raft is travelling, shows
 * the remaining travel time beside it as mm:ss. Start caches the first camera, the raft's
 * transform and the travel module, so LateUpdate relies on Start having run and on the raft
 * instance existing. LateUpdate reprojects the raft's position every frame, after movement for
 * that frame has been applied.
 */
using ConcreteSharedLogic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using TMPro;
using UnityEngine;

public class OnPlayerBoatUI : MonoBehaviour
{
    [SerializeField] private Vector3 _buttonOffset = new Vector3(0, 5, 0);
    [SerializeField] private Vector3 _timerOffset = new Vector3(0, 3, 0);
    
    private Transform _buttonTarget;
    private RectTransform _ourTransform;
    private Camera _mainCam;
    [SerializeField]private TextMeshProUGUI _timerText = null;
    private RaftTravelModule _travelModule;

    Vector3 newPos;
    Quaternion _lookRotation;
    void Start()
    {
        _mainCam = Camera.allCameras[0];
        _ourTransform = GetComponent<RectTransform>();
        _buttonTarget = RaftMover.instance.transform;
        _travelModule = UnitySharedLogic.Instance.SharedLogic.Get<RaftTravelModule>();
    }
    
    void LateUpdate()
    {
           newPos = _mainCam.WorldToScreenPoint(_buttonTarget.position + _buttonOffset);
           _ourTransform.position = newPos;

           if (_travelModule.GetIsTravel())
           {
               var timeLeft = _travelModule.GetTimeLeft();
               // Each part is zero-padded to two digits: an integer timeLeft of 125 gives minutes
               // 2 as "02" and seconds 5 as "05", so the text reads "02:05".
               var stringMinute = timeLeft / 60 >= 10 ? string.Empty : "0";
               var stringSecond = timeLeft % 60 >= 10 ? string.Empty : "0";

               _timerText.text = $"{stringMinute}{timeLeft / 60}:{stringSecond}{timeLeft % 60}";
               _timerText.transform.position = _mainCam.WorldToScreenPoint(_buttonTarget.position + _timerOffset);
           }
           else
           {
               // When not travelling, the timer is hidden by emptying its text; its position is
               // left where it was.
               _timerText.text = string.Empty;
           }
    }
}
