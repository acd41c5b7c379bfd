/*
 * Wraps an Animator to drive the attack, use and impact parameters. The constructor checks once
 * whether IsUse and UseID exist, so Using skips parameters the controller lacks. The attack and
 * impact parameters are always set.
 */
using Core.Character;
using UnityEngine;

[System.Serializable]
public class FPCharacterAttack
{
    private Animator _anim;
    private bool _containIsUse;
    private bool _containUseID;

    public FPCharacterAttack(Animator anim)
    {
        _anim = anim;
        _containIsUse = AnimContainParam.ContainsParam(_anim, AnimatorHashes.IsUse);
        _containUseID = AnimContainParam.ContainsParam(_anim, AnimatorHashes.UseID);
    }

    public void Attacking(bool isAttack, float attackID)
    {
        _anim.SetBool(AnimatorHashes.isAttack,isAttack);
        _anim.SetFloat(AnimatorHashes.AttackID, attackID);
    }

    public void Using(bool isUse, int useID)
    {
        if (_containIsUse)
        {
            _anim.SetBool(AnimatorHashes.IsUse, isUse);
        }

        if (_containUseID)
        {
            // The int useID is written through SetFloat, so the parameter is read as a float.
            _anim.SetFloat(AnimatorHashes.UseID, useID);
        }
    }

    public void Impacting()
    {
        _anim.SetTrigger(AnimatorHashes.Impact);
    }
}
