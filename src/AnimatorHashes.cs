/*
 * Holds Animator parameter IDs computed once from their names with Animator.StringToHash, so
 * animator calls can pass the int instead of hashing a string each time.
 */
using UnityEngine;
 
 
/// <summary>
/// The fields are static and are computed when the class is first used. Each string must match a
/// parameter name in the animator controller exactly, or its ID refers to no parameter. The fields
/// are not readonly, so assigning one changes it for every user.
/// </summary>
public class AnimatorHashes
{    
    public static int MoveSpeed = Animator.StringToHash("MoveSpeed");
    public static int Vert = Animator.StringToHash("Vert");
    public static int Hor = Animator.StringToHash("Hor");
    public static int State = Animator.StringToHash("State");
    
    public static int Rot = Animator.StringToHash("Rot");
    public static int isRot = Animator.StringToHash("isRot");
    
    public static int isAttack = Animator.StringToHash("isAttack");
    public static int AttackID = Animator.StringToHash("AttackID");
    
    public static int RHWeight = Animator.StringToHash("RHWeight");
    public static int LHWeight = Animator.StringToHash("LHWeight");
    
    public static int IsRightChange = Animator.StringToHash("IsRightChange");
    public static int IsLeftChange = Animator.StringToHash("IsLeftChange");
    
    public static int Impact = Animator.StringToHash("Impact");
    public static int Sneak = Animator.StringToHash("Sneak");
    
    public static int IsUse = Animator.StringToHash("IsUse");
    public static int UseID = Animator.StringToHash("UseID");
    public static int AttackSpeed = Animator.StringToHash("AttackSpeed");
    
    public static int Death = Animator.StringToHash("Death");
    public static int DeathType = Animator.StringToHash("DeathType");
    public static int PickUp = Animator.StringToHash("PickUp");
    public static int WeaponChange = Animator.StringToHash("WeaponChange");

    public static int MoveDelta = Animator.StringToHash("MoveDelta");
}
