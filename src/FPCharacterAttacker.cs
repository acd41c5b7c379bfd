/*
 * Keeps attack and use inputs set by other components and pushes them into the Animator every
 * frame through FPCharacterAttack. Private handlers clear each input, raise the matching
 * UnityEvent, and after an attack switch movement back to running. The pickup flag is set by
 * PickUpInteraction and cleared by PickUp.
 */
using Core.Character;
using Core.Character.FirstPersonHands;
using UnityEngine;
using UnityEngine.Events;

public class FPCharacterAttacker : MonoBehaviour
{
    public  UnityEvent OnAttack;
    public  UnityEvent OnUse;
    public  UnityEvent OnPickUp;

    private Animator _anim;
    private FirstPersonControl _firstPersonControl;
    private FPCharacterAttack _attack;
    private bool _isAttack;
    private int _attackID = 0;
    private bool _isUse;
    private int _useID = 0;

    void  Awake ()
    {
        _anim = GetComponent<Animator>();
        _firstPersonControl = GetComponent<FirstPersonControl>();
        // FPCharacterAttack checks the Animator's parameters at this point, so it needs the
        // Animator on this same GameObject.
        _attack = new FPCharacterAttack(_anim);
    }
	
    void  Update ()
    {
        // Values are applied again every frame, so a flag stays set in the Animator until one of
        // the setters or handlers clears it.
        _attack.Using(_isUse, _useID);
        _attack.Attacking(_isAttack, _attackID);
    }

    public void SetAttackInputs(bool isAttack)
    {
        _isAttack = isAttack;
    }

    public void SetAttackID(int attackID)
    {
        _attackID = attackID;
    }

    public void SetUseInputs(bool isUse)
    {
        _isUse = isUse;
    }

    public void SetUseID(int useID)
    {
        _useID = useID;
    }

    public void PickUpInteraction()
    {
        // Stays true until PickUp resets it.
        _anim.SetBool(AnimatorHashes.PickUp, true);
    }

    // Отправка сигнала для выполнения атаки
    private void SendEvent()
    {
        // Clearing the input first makes the next Update write false to the attack parameter; then
        // OnAttack fires and the movement style is set to run.
        SetAttackInputs(false);
        OnAttack.Invoke();
        _firstPersonControl.SetMoveStyleRun();
    }
	
    private void UseEvent()
    {
        // Same order for use: the input is cleared before OnUse is raised.
        SetUseInputs(false);
        OnUse.Invoke();
    }
	
    private void PickUp()
    {
        // Resets the flag that PickUpInteraction set, then raises OnPickUp.
        _anim.SetBool(AnimatorHashes.PickUp, false);
        OnPickUp.Invoke();
    }
}
