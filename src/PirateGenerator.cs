/*
 * Editor helper, run from the component's context menu, that turns the current GameObject into an
 * AI character. It adds and configures a CharacterController and a NavMeshAgent. It then attaches
 * the character, weapon, death, movement-style, island-mob and impact-effect components.
 */
using Core.Character;
using Core.Environments;
using Core.Weapons;
using Effects;
using UnityEngine;
using Core.Character.AI;
using UnityEngine.AI;

public class PirateGenerator : MonoBehaviour
{
    [ContextMenu("Generate")]
    public void Generate()
    {
        var charCon = gameObject.AddComponent<CharacterController>();
        // The controller is kept disabled while its shape is set and enabled afterwards; the agent
        // below uses the same order.
        charCon.enabled = false;
        
        charCon.slopeLimit = 45f;
        charCon.stepOffset = 0.3f;
        charCon.skinWidth = 0.08f;
        charCon.minMoveDistance = 0.001f;
        // With center y 1.08 and height 2, the capsule spans about y 0.08 to 2.08, just above the
        // object's pivot.
        charCon.center = new Vector3(0, 1.08f, 0f);
        charCon.radius = 0.6f;
        charCon.height = 2f;
        charCon.enabled = true;
        
        var navMesh = gameObject.AddComponent<NavMeshAgent>();
        navMesh.enabled = false;
        navMesh.baseOffset = -0.125f;
        navMesh.speed = 2;
        navMesh.angularSpeed = 25;
        navMesh.acceleration = 8;
        navMesh.stoppingDistance = 0.05f;
        navMesh.autoBraking = true;
        navMesh.radius = 0.5f;
        navMesh.height = 2f;
        navMesh.avoidancePriority = 50;
        navMesh.enabled = true;
        
        gameObject.AddComponent<CharacterMover>();
        gameObject.AddComponent<CharacterStats>();
        gameObject.AddComponent<CharacterAttacker>();
        gameObject.AddComponent<HumanoidInput>();
        gameObject.AddComponent<WeaponChanger>();
        gameObject.AddComponent<DieController>();
        gameObject.AddComponent<EnemyWeapon>();
        gameObject.AddComponent<MoveStyleManager>();
        gameObject.AddComponent<IslandMob>();
        gameObject.AddComponent<ImpactEffect>();
    }
    
}
