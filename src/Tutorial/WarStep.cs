/*
 * Runs the tutorial's fighting step as a state of the tutorial state machine. Enter locks most
 * buttons and spawns a tutor pirate, still inactive, at the enemy spawn point. One frame later it
 * hides SimpleUI and shows a mentor dialog; closing that dialog opens the fighting intro, and
 * closing the intro activates the mob and brings SimpleUI back. Execute moves to
 * OpenPirateContainer once the mob's health reaches zero, briefly points the player's view at the
 * mob, and highlights the attack button when the player is close. Exit restores buttons, targets
 * and input.
 */
using System.Collections;
using CustomInput;
using FSM;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using UnityEngine;

namespace Tutorial
{
    public class WarStep : FSMState<TutorialManager, TutorialStep>
    {
        private GameObject _playerObj;
        private Animator _anim;
        private TutorIslandMob _tutorIslandMob;
        /// <summary>
        /// Seconds the view stays on the mob after each intro opens. _lookTime counts up from 0 in
        /// Execute and stops growing once it reaches this value.
        /// </summary>
        private float _firstLookTimer = .5f;
        private float _lookTime;
        private CanvasGroup _simpleUICanvasGroup;
        private Core.Character.AI.HumanoidTutorInput _mobInput;
        private IEnumerator _openDialogAfterDelay;

        public override TutorialStep StateID => TutorialStep.War;

        public override void Enter()
        {
            _entity.GetButtonsManager().DisableButton("Sneak");
            _entity.GetButtonsManager().DisableButton("Auto");
            _entity.GetButtonsManager().DisableButton("Inventory");
            _entity.GetButtonsManager().DisableButton("Craft");
            _entity.GetButtonsManager().DisableButton("Shop");
            _entity.GetButtonsManager().DisableButton("Aiming");
            _entity.GetButtonsManager().DisableButton("Build");
            _entity.GetButtonsManager().DisableButton("FastSlot");
            _entity.GetButtonsManager().DisableButton("Quest");
            _entity.GetButtonsManager().DisableButton("QuestPanel");
            _entity.GetButtonsManager().DisableButton("Raft");

            _playerObj = GameObject.FindGameObjectWithTag("Player");

            // Turned off for the length of the step and turned back on in Exit.
            _playerObj.GetComponent<FPTargetFinder>().enabled = false;

            var prefabResource = Resources.Load<GameObject>(@"Mobs/Pirate_Tutor");
            var mobObj = Object.Instantiate(prefabResource);
            _mobInput = mobObj.GetComponent<Core.Character.AI.HumanoidTutorInput>();
            // Turns the mob 180 degrees about the vertical axis from its prefab rotation.
            mobObj.transform.rotation *= Quaternion.Euler(Vector3.up * 180);
            // The mob stays passive until DialogClosed activates it.
            _mobInput.IsActive = false;
            
            mobObj.transform.position = _entity.GetTargetManager().GetTargetObj("EnemySpawnPlace").transform.position;

            _entity.GetTargetManager().AddUnit("Pirate_Tutor", mobObj);

            _tutorIslandMob = mobObj.GetComponent<TutorIslandMob>();

            _anim = mobObj.GetComponentInChildren<Animator>(true);

            _entity.StartCoroutine(InitDialogsAfterFrame());

            // MaxValue makes Execute clear the look target until DialogOpen resets this to 0.
            _lookTime = float.MaxValue;
        }

        /// <summary>
        /// Waits one frame before touching SimpleUI, then adds a CanvasGroup at alpha 0 to hide it.
        /// Click, close and background click on this first dialog all lead to the fighting intro.
        /// </summary>
        private IEnumerator InitDialogsAfterFrame()
        {
            yield return null;
            _simpleUICanvasGroup = SimpleUI.SimpleUI.Instance.gameObject.AddComponent<CanvasGroup>();
            _simpleUICanvasGroup.alpha = 0f;
            var text = GameLocalization.Localize("tutorial_mentor_name2");
            var description = GameLocalization.Localize("tutorial_mentor_useinstrument_after");
            var sprite = Resources.Load<Sprite>("Tutorial/amulet");
            Dialog.Show(text, description, sprite, onClick: () => { DialogOpen(); },
                onClose: () => { DialogOpen(); },
                onClickBackground: () => { DialogOpen(); });
        }

        private IEnumerator OpenDialogAfterDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            DialogOpen();
        }

        /// <summary>
        /// Resetting _lookTime to 0 makes Execute hold the view on the mob's chest for the next 0.5
        /// s, about 30 frames at 60 fps. SimpleUI is hidden again while the intro is up.
        /// </summary>
        private void DialogOpen()
        {
            _lookTime = 0f;
            _simpleUICanvasGroup.alpha = 0f;

            var text = GameLocalization.Localize("tutorial_mentor_name2");
            var description = GameLocalization.Localize("tutorial_mentor_fighting_intro");
            var sprite = Resources.Load<Sprite>("Tutorial/amulet");
            Dialog.Show(text, description, sprite, onClick: () => { DialogClosed(); },
                onClose: () => { DialogClosed(); },
                onClickBackground: () => { DialogClosed(); });
        }

        /// <summary>
        /// Stops any pending reopen before starting a new 40-second one, so only one timer runs.
        /// The intro then comes back 40 s after each close, until Exit stops the timer.
        /// </summary>
        private void DialogClosed()
        {
            _mobInput.IsActive = true;
            _simpleUICanvasGroup.alpha = 1f;
            if (_openDialogAfterDelay != null) _entity.StopCoroutine(_openDialogAfterDelay);
            _openDialogAfterDelay = OpenDialogAfterDelay(40f);
            _entity.StartCoroutine(_openDialogAfterDelay);
        }

        public override void Execute()
        {
            // Checked first; the return skips the look and distance handling for this frame once
            // the step changes.
            if (_tutorIslandMob.Health <= 0)
            {
                _entity.ChangeStep(TutorialStep.OpenPirateContainer);
                return;
            }

            if (_firstLookTimer <= _lookTime)
            {
                _playerObj.GetComponent<Core.Character.FirstPersonHands.FirstPersonControl>().SetLookAtTarget(null);
            }
            else
            {
                _playerObj.GetComponent<Core.Character.FirstPersonHands.FirstPersonControl>().SetLookAtTarget(
                    _anim.GetBoneTransform(HumanBodyBones.Chest));
                _lookTime += Time.deltaTime;
            }

            // Within 3 units this overrides the branch above and fixes the view on the mob every
            // frame. A modal blocker then shows with a hole at the attack button's rect.
            if (Vector3.Distance(_playerObj.transform.position, _tutorIslandMob.transform.position) < 3)
            {
                _playerObj.GetComponent<Core.Character.FirstPersonHands.FirstPersonControl>().SetLookAtTarget(
                    _anim.GetBoneTransform(HumanBodyBones.Chest));
                SimpleUI.SimpleUI.Instance.GetOrCreate<ModalBlockerUI>().ActivateHole(_entity.AttackButtonRect);
                SimpleUI.SimpleUI.Instance.Show<ModalBlockerUI>();
            }
        }

        /// <summary>
        /// Undoes Enter: restores the buttons to their starting state, clears targets and the look
        /// target, re-enables target finding and removes the blocker. It also releases Attack and
        /// unlocks movement.
        /// </summary>
        public override void Exit()
        {
            _entity.GetGestureManager().DeleteGesture();
            _entity.GetButtonsManager().SetToStartingStateAllButtons();
            _entity.GetButtonsManager().ActiveButtonOff();
            _entity.GetTargetManager().DeleteAllTargets();
            _entity.GetButtonsManager().SetActiveOfButton("Joystick", true);
            _playerObj.GetComponent<Core.Character.FirstPersonHands.FirstPersonControl>().SetLookAtTarget(null);
            _playerObj.GetComponent<FPTargetFinder>().enabled = true;
            _playerObj.GetComponent<Core.Character.FirstPersonHands.FirstPersonControl>().SetLookAtTarget(null);
            SimpleUI.SimpleUI.Instance.Hide<ModalBlockerUI>();

            CustomButton.AllButtons["Attack"].Release();

            Core.Character.FirstPersonHands.FirstPersonControl.IsLockMove = false;
            // Stopping the timer keeps the intro from reopening after the step ends. Destroying
            // the CanvasGroup removes the alpha override on SimpleUI.
            if (_openDialogAfterDelay != null) _entity.StopCoroutine(_openDialogAfterDelay);

            Object.Destroy(_simpleUICanvasGroup);
        }
    }
}
