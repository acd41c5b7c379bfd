using UnityEngine;

public class DeadPopUp : MonoBehaviour
{
    public void Show() { throw new System.NotImplementedException(); }
}
