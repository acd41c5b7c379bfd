/*
 * Runs a furniture piece through its life: while enabled it is a placement ghost that follows the
 * camera each frame and snaps onto matching anchors, then Build or SetupFromSave turns it into
 * placed furniture, and OnRemove takes it down again. LateUpdate casts two rays, one against
 * anchors and one against the ground, and colours the ghost green or red by setting _correct.
 * Build and OnRemove register and unregister boxes with the storages module and ovens or factories
 * with the fabriques module, and keep the returned id in FurnitureId. CanRemove gates removal by
 * asking those same modules whether the piece is empty.
 */
using System;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using Core.Interactions.Concrete;
using DarkTonic.MasterAudio;
using Pathfinding;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UI.PlayerControls;
using UnityEngine;

namespace Core.Building
{
    /// <summary>
    /// Placement ends when this component is disabled, because OnDisable turns the normal mesh back
    /// on and hides both preview meshes.
    /// </summary>
    public class FurnUnit : MonoBehaviour, IRemovable
    {
        /// <summary>
        /// Static hook that Build invokes before any other step. It starts as an empty lambda so it
        /// is never null when invoked.
        /// </summary>
        public static Action OnTutorBuild = () => { };

        [SerializeField] private FurnAnchorType _type;
        [SerializeField] private float _deltaAngle;
        [SerializeField] private LayerMask _layerMask;
        [SerializeField] private LayerMask _placingLayer;

        [SerializeField] private LayerMask _checkVolumeLayers;
        [SerializeField] private BoxCollider _boxCollider;
        [SerializeField] private FurnPlacer _placer;

        [SerializeField] private GameObject _normalMesh;
        [SerializeField] private GameObject _greenMesh;
        [SerializeField] private GameObject _redMesh;
        [SerializeField] private float _buildDistance = 5f;
        [SerializeField] private Vector3 _rotationOffset = Vector3.zero;

        [SerializeField] private Vector3 _offsetPos;

        [SerializeField] private string _id;
        [SerializeField] private FurnIDEnum _idEnum;

        public int FurnitureId { get; private set; }
        public FurnituresItems Item { get; private set; }

        private Transform _camTrans;

        private Ray _ray;
        private RaycastHit _hit;
        private RaycastHit _hitGround;


        /// <summary>
        /// Enters ghost mode. The placer stays off and the real mesh stays hidden until Build, and
        /// any NavmeshCut is turned off so the ghost does not carve the navmesh while it moves.
        /// </summary>
        private void OnEnable()
        {
            _placer.enabled = false;
            _camTrans = Camera.main.transform;
            _normalMesh.SetActive(false);
            if (GetComponent<NavmeshCut>())
            {
                GetComponent<NavmeshCut>().enabled = false;
            }
        }

        private void OnDisable()
        {
            _normalMesh.SetActive(true);
            _greenMesh.SetActive(false);
            _redMesh.SetActive(false);
            _boxCollider.enabled = true;
            if (GetComponent<NavmeshCut>())
            {
                GetComponent<NavmeshCut>().enabled = true;
            }
        }


        public void SetID(string id)
        {
            this._id = id;
        }

        public string GetID()
        {
            return _id;
        }

        public FurnIDEnum GetIDEnum()
        {
            return _idEnum;
        }

        /// <summary>
        /// The enum goes to int and then to byte, so in the default unchecked context only the low
        /// 8 bits remain; a value of 256 would give 0.
        /// </summary>
        public byte GetFurnIDByte()
        {
            return ((byte) ((int) _idEnum));
        }

        /// <summary>
        /// Runs once per frame while placing. _correct is cleared first, so every early return
        /// leaves the ghost marked invalid, and only the anchored branch at the end can set it
        /// true.
        /// </summary>
        private void LateUpdate()
        {
            // Each release of the Rotate button adds _deltaAngle degrees of yaw. The offset keeps
            // growing and is applied in both the free and the snapped branches.
            if (CustomInput.CustomButton.AllButtons["Rotate"].GetButtonUp())
            {
                _rotationOffset += Vector3.up * _deltaAngle;
            }

            _correct = false;

            _ray.origin = _camTrans.position;
            _ray.direction = _camTrans.forward;


            // The anchor ray skips triggers, but the ground ray includes them, so trigger
            // colliders on _placingLayer can act as ground.
            bool isHit = Physics.Raycast(_ray, out _hit, _buildDistance, _layerMask, QueryTriggerInteraction.Ignore);
            bool isHitGround =
                Physics.Raycast(_ray, out _hitGround, _buildDistance, _placingLayer, QueryTriggerInteraction.Collide);


            // No valid anchor: the ghost rests on the ground hit, or floats _buildDistance ahead
            // of the camera. It takes only the camera's yaw plus the rotation offset, and it is
            // always shown red.
            if (!isHit || (isHit && !CorrectAnchor(_hit)))
            {
                if (!isHitGround)
                {
                    transform.position = _camTrans.position + _camTrans.forward * _buildDistance;
                    transform.rotation = Quaternion.Euler(Vector3.up * _camTrans.eulerAngles.y + _rotationOffset);
                }
                else
                {
                    // _offsetPos is turned into world space by the ghost's own rotation from the
                    // last frame, because the rotation is set on the next line.
                    transform.position = _hitGround.point + transform.TransformDirection(_offsetPos);
                    transform.rotation = Quaternion.Euler(Vector3.up * _camTrans.eulerAngles.y + _rotationOffset);
                }

                _greenMesh.SetActive(false);
                _redMesh.SetActive(true);
                return;
            }


            // The ghost snaps to the anchor's pivot. The offset follows the anchor's axes, and the
            // rotation offset is applied on top of the anchor's rotation.
            transform.position = _hit.transform.position + _hit.transform.TransformDirection(_offsetPos);
            transform.rotation = _hit.transform.rotation * Quaternion.Euler(_rotationOffset);


            bool isFreeVolume = FreeVolume() && CorrectAnchor(_hit);


            _greenMesh.SetActive(isFreeVolume);
            _redMesh.SetActive(!isFreeVolume);

            _correct = isFreeVolume;
        }

        [SerializeField] private bool _correct;

        public bool GetCorrect()
        {
            return _correct;
        }

        /// <summary>
        /// Tests whether the ghost's box overlaps anything on _checkVolumeLayers. The half extents
        /// are 0.4 of the collider size, so the tested box is 80% of the collider along each axis;
        /// with size 1 and scale 2 the half extent is 0.8. Only lossyScale.x scales both the centre
        /// and the size.
        /// </summary>
        private bool FreeVolume()
        {
            Vector3 boxPosition = transform.position +
                                  transform.TransformDirection(_boxCollider.center) * transform.lossyScale.x;
            Vector3 halfScaleSize = (_boxCollider.size * 0.4f) * transform.lossyScale.x;
            Quaternion boxRotation = transform.rotation;

            return !Physics.CheckBox(boxPosition, halfScaleSize, boxRotation, _checkVolumeLayers);
        }

        /// <summary>
        /// An anchor qualifies only when all three checks pass: it is in the FurnAnchor.Anchors
        /// registry, it meets the item's floor requirement, and its type byte equals _type. The
        /// floor comes from the definition looked up by _id. For example, floor 2 rejects an anchor
        /// at level 1, while floor 0 skips the level check.
        /// </summary>
        private bool CorrectAnchor(RaycastHit hit)
        {
            if (!FurnAnchor.Anchors.ContainsKey(hit.transform))
            {
                return false;
            }

            int floor = Definitions.Get<FurnituresItems>(GetID()).Floor;
            if (floor > 0 && FurnAnchor.Anchors[hit.transform].GetLevel() < floor)
            {
                return false;
            }

            return FurnAnchor.Anchors[hit.transform].GetType() == ((byte) _type);
        }


        /// <summary>
        /// Rebuilds a piece loaded from a save. It reuses the saved integer id and does not
        /// register anything with the modules. Decor gets no BoxInteraction, but every piece has
        /// PreBuildColor switched off and NavmeshCut switched on.
        /// </summary>
        public void SetupFromSave(int furnitureIdInt, string furnitureId)
        {
            FurnitureId = furnitureIdInt;
            Item = Definitions.Get<FurnituresItems>(furnitureId);

            if (Item.Type != FurnitureType.decor)
            {
                BoxInteraction boxInteraction = gameObject.AddComponent<BoxInteraction>();
                boxInteraction.FurnitureType = Item.Type;
                boxInteraction.Id = furnitureIdInt;

                if (gameObject.GetComponentInChildren<FabriqueStateSwitcher>(true))
                {
                    gameObject.GetComponentInChildren<FabriqueStateSwitcher>(true).Setup(furnitureIdInt);
                }
            }
            
            if (GetComponent<PreBuildColor>())
            {
                GetComponent<PreBuildColor>().enabled = false;
            }

            if (GetComponent<NavmeshCut>())
            {
                GetComponent<NavmeshCut>().enabled = true;
            }
        }

        /// <summary>
        /// Completes placement. Each functional case first creates its BoxInteraction and registers
        /// with its module, which sets FurnitureId. Then goto jumps to the decor case, which links
        /// that id to the interaction and the state switcher, enables the placer, plays the sound
        /// and reports the build. Decor alone registers nothing and gets no interaction, and any
        /// other type throws.
        /// </summary>
        public void Build(FurnituresItems furnitureItem)
        {
            OnTutorBuild();
            
            Item = furnitureItem;
            _greenMesh.SetActive(false);
            _redMesh.SetActive(false);
            BoxInteraction boxInteraction = null;


            switch (furnitureItem.Type)
            {
                case FurnitureType.box:
                    boxInteraction = gameObject.AddComponent<BoxInteraction>();
                    boxInteraction.FurnitureType = FurnitureType.box;
                    // A box's id comes from the storages module, which is given the item's slot
                    // count.
                    FurnitureId = UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>()
                        .RegisterStorage(furnitureItem.Slots);
                    goto case FurnitureType.decor;

                case FurnitureType.oven:
                case FurnitureType.factory:
                    boxInteraction = gameObject.AddComponent<BoxInteraction>();
                    boxInteraction.FurnitureType = furnitureItem.Type;
                    // Ovens and factories share one path. The fabriques module registers them in
                    // the Normal state and returns the id.
                    FurnitureId = UnitySharedLogic.Instance.SharedLogic.Get<FabriquesModule>()
                        .RegisterNew(furnitureItem.Id, FabriqueState.Normal);
                    goto case FurnitureType.decor;

                case FurnitureType.decor:
                    if (boxInteraction != null)
                    {
                        boxInteraction.Id = FurnitureId;
                    }

                    if (gameObject.GetComponentInChildren<FabriqueStateSwitcher>(true))
                    {
                        gameObject.GetComponentInChildren<FabriqueStateSwitcher>(true).Setup(FurnitureId);
                    }

                    _placer.enabled = true;
                    MasterAudio.PlaySound3DFollowTransform("Build_Wood", transform);
                    Anal.AnalManager.OnBuild(furnitureItem.Id,
                        UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>().GetLvl(), SceneNames.CurrentScene);

                    break;
                default:
                    throw new ArgumentOutOfRangeException("furnitureItem.Type");
            }
        }

        /// <summary>
        /// Boxes must be empty in storage and ovens or factories must have an empty fabrique; decor
        /// can always be removed. On refusal the player gets a localized HUD notice, so calling
        /// this method also has a visible effect.
        /// </summary>
        public bool CanRemove()
        {
            switch (Item.Type)
            {
                case FurnitureType.box:
                    bool canRemoveBox =
                        UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>().IsEmpty(FurnitureId);
                    if (!canRemoveBox)
                    {
                        HUDView.Notify(GameLocalization.Localize("buildingUI_ChestNotEmpty"));
                    }

                    return canRemoveBox;
                case FurnitureType.oven:
                case FurnitureType.factory:
                    bool canRemoveFac =
                        UnitySharedLogic.Instance.SharedLogic.Get<FabriquesModule>()
                            .IsFabriqueEmpty(FurnitureId);
                    if (!canRemoveFac)
                    {
                        HUDView.Notify(GameLocalization.Localize("buildingUI_FactoryIsWorking"));
                    }

                    return canRemoveFac;
                case FurnitureType.decor:
                    return true;
                default:
                    throw new ArgumentOutOfRangeException("furnitureItem.Type");
            }
        }

        /// <summary>
        /// Throws unless CanRemove passes. Then it unregisters boxes or fabriques and, for every
        /// type, goes through the decor case to add one of this item back to the inventory and play
        /// the removal sound.
        /// </summary>
        public void OnRemove()
        {
            if (!CanRemove())
            {
                throw new Exception("Try to remove not empty furniture");
            }

            switch (Item.Type)
            {
                case FurnitureType.box:
                    UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>().UnRegisterStorage(FurnitureId);
                    goto case FurnitureType.decor;
                case FurnitureType.oven:
                case FurnitureType.factory:
                    UnitySharedLogic.Instance.SharedLogic.Get<FabriquesModule>().UnRegisterFabrique(FurnitureId);
                    goto case FurnitureType.decor;
                case FurnitureType.decor:
                    UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Add(GetID(), 1);
                    MasterAudio.PlaySound3DFollowTransform("Build_Remove", transform);
                    // Unity carries out Destroy at the end of the frame, so GetID and transform
                    // can still be used by the calls that follow. The statistic is recorded with
                    // -1 to undo one Build.
                    Destroy(gameObject);
                    Anal.AnalManager.OnRemove(GetID(),
                        UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>().GetLvl(),
                        SceneNames.CurrentScene);
                    UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Build, GetID(), -1);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("furnitureItem.Type");
            }
        }

        public void Remove()
        {
            OnRemove();
        }
    }
}
