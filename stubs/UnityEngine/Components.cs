// Stand-in for Unity's built-in components and assets: rendering, physics, animation, audio,
// navigation, Canvas and RectTransformUtility, Gizmos, GUI, WWW and U2D.SpriteAtlas. There is no
// device, network or scene content here: the components hold the values the game sets, casts hit
// nothing, sounds and draws do nothing, a WWW request reaches no server and an atlas holds no
// sprites. Textures and meshes keep their data.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, int> Ids = new Dictionary<string, int>();

        public static Shader Find(string name)
        {
            // Always returns a new shader, unlike Unity, which returns null for a shader name it
            // cannot find.
            return new Shader { name = name };
        }

        public static int PropertyToID(string name)
        {
            if (!Ids.TryGetValue(name, out var id))
            {
                id = Ids.Count + 1;
                Ids[name] = id;
            }
            return id;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<int, object> _properties = new Dictionary<int, object>();

        public Shader shader;
        public Vector2 mainTextureOffset;

        public Material()
        {
        }

        public Material(Material source)
        {
            shader = source.shader;
            mainTextureOffset = source.mainTextureOffset;
            foreach (var pair in source._properties)
            {
                _properties[pair.Key] = pair.Value;
            }
        }

        /// <summary>
        /// True only for a property set on this material; Unity's HasProperty asks whether the
        /// material's shader has it.
        /// </summary>
        public bool HasProperty(string name) => _properties.ContainsKey(Shader.PropertyToID(name));
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int id, float value) => _properties[id] = value;
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int id) => _properties.TryGetValue(id, out var v) && v is float f ? f : 0f;
        public void SetColor(string name, Color value) => _properties[Shader.PropertyToID(name)] = value;
        public void SetVector(string name, Vector4 value) => _properties[Shader.PropertyToID(name)] = value;
        public void SetTexture(string name, Texture value) => _properties[Shader.PropertyToID(name)] = value;
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp
    }

    public enum TextureFormat
    {
        ARGB32 = 5,
        RGBA32 = 4
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode;
    }

    public class Texture2D : Texture
    {
        private Color[] _pixels;

        public Texture2D() : this(2, 2)
        {
        }

        public Texture2D(int width, int height)
        {
            Resize(width, height);
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
        {
        }

        private void Resize(int w, int h)
        {
            width = w;
            height = h;
            _pixels = new Color[w * h];
        }

        public Color GetPixel(int x, int y)
        {
            // Out-of-range coordinates are always clamped here, whatever wrapMode is; Unity
            // repeats them when the texture wraps.
            return _pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                _pixels[y * width + x] = color;
            }
        }

        public void Apply()
        {
        }

        // Writes the pixels as a PNG, read back by LoadImage.
        public byte[] EncodeToPNG()
        {
            return Png.Encode(width, height, _pixels);
        }

        public bool LoadImage(byte[] data)
        {
            var decoded = Png.Decode(data, out var w, out var h);
            if (decoded == null)
            {
                return false;
            }
            Resize(w, h);
            _pixels = decoded;
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public Vector2 pivot;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot };
        }
    }

    public class Mesh : Object
    {
        /// <summary>
        /// Reading vertices, triangles and the other arrays gives the mesh's own array, so writing
        /// into it changes the mesh; Unity's Mesh returns a copy on each read.
        /// </summary>
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];
        public Vector3[] normals = new Vector3[0];
        public Bounds bounds;

        public void RecalculateNormals()
        {
            normals = new Vector3[vertices.Length];
            for (var i = 0; i + 2 < triangles.Length; i += 3)
            {
                var a = vertices[triangles[i]];
                var n = Vector3.Cross(vertices[triangles[i + 1]] - a, vertices[triangles[i + 2]] - a);
                normals[triangles[i]] += n;
                normals[triangles[i + 1]] += n;
                normals[triangles[i + 2]] += n;
            }
            for (var i = 0; i < normals.Length; i++)
            {
                normals[i] = normals[i].normalized;
            }
        }

        public void RecalculateBounds()
        {
            if (vertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            var min = vertices[0];
            var max = vertices[0];
            foreach (var v in vertices)
            {
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        // Sub-meshes are not kept apart here: there is one vertex and index list.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            // Only vertices, triangles and uv are merged; normals and colors keep their old
            // arrays, while Unity combines the other vertex attributes too.
            var verts = new List<Vector3>();
            var tris = new List<int>();
            var uvs = new List<Vector2>();
            foreach (var part in combine)
            {
                if (part.mesh == null)
                {
                    continue;
                }
                var offset = verts.Count;
                foreach (var v in part.mesh.vertices)
                {
                    verts.Add(useMatrices ? part.transform.MultiplyPoint3x4(v) : v);
                }
                foreach (var t in part.mesh.triangles)
                {
                    tris.Add(t + offset);
                }
                uvs.AddRange(part.mesh.uv);
            }
            vertices = verts.ToArray();
            triangles = tris.ToArray();
            uv = uvs.ToArray();
            RecalculateBounds();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        public Mesh mesh
        {
            // Returns the shared mesh itself, creating an empty one when none is set; Unity's
            // MeshFilter.mesh first duplicates a shared mesh, so edits stay on this filter.
            get { return sharedMesh ?? (sharedMesh = new Mesh()); }
            set { sharedMesh = value; }
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public bool receiveShadows = true;
        /// <summary>
        /// sharedMaterial and sharedMaterials are separate fields here, while in Unity
        /// sharedMaterial is the first entry of sharedMaterials.
        /// </summary>
        public Material sharedMaterial;
        public Material[] sharedMaterials = new Material[0];

        public Material material
        {
            // Returns the shared material itself, so edits reach every user of it; Unity's
            // Renderer.material hands back an instance copied for this renderer.
            get { return sharedMaterial ?? (sharedMaterial = new Material()); }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            // The same array as sharedMaterials; Unity's materials gives instantiated copies.
            get { return sharedMaterials; }
            set { sharedMaterials = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[0];

        public int positionCount
        {
            get { return _positions.Length; }
            set { Array.Resize(ref _positions, value); }
        }

        public void SetPosition(int index, Vector3 position) => _positions[index] = position;
        public Vector3 GetPosition(int index) => _positions[index];

        public void SetPositions(Vector3[] positions)
        {
            for (var i = 0; i < positions.Length && i < _positions.Length; i++)
            {
                _positions[i] = positions[i];
            }
        }
    }

    public struct LOD
    {
        public float screenRelativeTransitionHeight;
        public float fadeTransitionWidth;
        public Renderer[] renderers;
    }

    public class LODGroup : Component
    {
        private LOD[] _lods = new LOD[0];
        public bool enabled = true;

        public LOD[] GetLODs() => (LOD[])_lods.Clone();
        public void SetLODs(LOD[] lods) => _lods = (LOD[])lods.Clone();

        public void RecalculateBounds()
        {
        }
    }

    public enum DepthTextureMode
    {
        None = 0,
        Depth = 1
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public int cullingMask = -1;
        public DepthTextureMode depthTextureMode;

        public static Camera main
        {
            get
            {
                // Enabled is not checked; Unity's Camera.main returns only an enabled camera
                // tagged MainCamera.
                foreach (var camera in FindObjectsOfType<Camera>())
                {
                    if (camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public static Camera[] allCameras
        {
            get { return FindObjectsOfType<Camera>(); }
        }

        // A pinhole camera looking down its forward axis at a Screen.width x Screen.height screen.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = transform.InverseTransformPoint(position);
            var scale = Screen.height / 2f / Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            var z = local.z == 0f ? 1E-05f : local.z;
            return new Vector3(Screen.width / 2f + local.x / z * scale, Screen.height / 2f + local.y / z * scale, local.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            var scale = Screen.height / 2f / Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            var local = new Vector3((position.x - Screen.width / 2f) / scale, (position.y - Screen.height / 2f) / scale, 1f);
            return new Ray(transform.position, transform.TransformDirection(local));
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
    }

    public class CharacterController : Collider
    {
        public Vector3 center;
        public float height = 2f;
        public float radius = 0.5f;
        public float slopeLimit = 45f;
        public float stepOffset = 0.3f;
        public float skinWidth = 0.08f;
        public float minMoveDistance = 0.001f;

        // Nothing to collide with: the character moves the whole way, unless the controller is off.
        public CollisionFlags Move(Vector3 motion)
        {
            if (!enabled)
            {
                return CollisionFlags.None;
            }
            transform.position += motion;
            return CollisionFlags.None;
        }
    }

    public enum CollisionFlags
    {
        None = 0
    }

    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    public class Rigidbody : Component
    {
        public Vector3 angularVelocity;
        public float maxAngularVelocity = 7f;

        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            // Mode, mass and inertia play no part: each call adds the world-space torque times
            // fixedDeltaTime to angularVelocity, and maxAngularVelocity caps nothing, unlike
            // Unity's Rigidbody.
            angularVelocity += transform.TransformDirection(torque) * Time.fixedDeltaTime;
        }
    }

    public class Collision
    {
        public Collider collider;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public Collider collider;

        public Transform transform
        {
            get { return collider != null ? collider.transform : null; }
        }
    }

    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide
    }

    // No scene geometry here: casts hit nothing and overlaps find nothing.
    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            return false;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = -1,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default(RaycastHit);
            return false;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            return false;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask = -1,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default(RaycastHit);
            return false;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return new RaycastHit[0];
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return new RaycastHit[0];
        }

        public static int SphereCastNonAlloc(Ray ray, float radius, RaycastHit[] results, float maxDistance, int layerMask,
            QueryTriggerInteraction queryTriggerInteraction)
        {
            return 0;
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return 0;
        }

        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layermask,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return false;
        }
    }

    public enum HumanBodyBones
    {
        Spine = 7,
        Chest = 8,
        Head = 10,
        LeftHand = 17,
        RightHand = 18
    }

    public enum AvatarIKGoal
    {
        LeftFoot,
        RightFoot,
        LeftHand,
        RightHand
    }

    public enum AvatarIKHint
    {
        LeftKnee,
        RightKnee,
        LeftElbow,
        RightElbow
    }

    public struct AnimatorStateInfo
    {
        internal int NameHash;
        public float length;

        public bool IsName(string name) => Animator.StringToHash(name) == NameHash;
        /// <summary>
        /// Always false, while Unity's IsTag compares with the current state's tag.
        /// </summary>
        public bool IsTag(string tag) => false;
    }

    public class AnimatorControllerParameter
    {
        public string name;
        public int nameHash;
    }

    // Holds its parameters' values and enters the state a trigger names; there is no animation, so
    // no clip plays and no bone moves. Its controller has the parameters its prefab names.
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, object> _values = new Dictionary<int, object>();
        [SerializeField] private string[] m_Parameters = new string[0];
        private AnimatorStateInfo _state;

        public Quaternion deltaRotation => Quaternion.identity;

        public AnimatorControllerParameter[] parameters =>
            Array.ConvertAll(m_Parameters, n => new AnimatorControllerParameter { name = n, nameHash = StringToHash(n) });

        public static int StringToHash(string name)
        {
            unchecked
            {
                var hash = 17;
                foreach (var c in name)
                {
                    hash = hash * 31 + c;
                }
                return hash;
            }
        }

        public void SetBool(string name, bool value) => _values[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => _values[id] = value;
        public bool GetBool(int id) => _values.TryGetValue(id, out var v) && v is bool b && b;
        public void SetFloat(string name, float value) => _values[StringToHash(name)] = value;
        /// <summary>
        /// The damping arguments are ignored and the value is set at once; Unity moves it toward
        /// the value over dampTime.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => _values[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => _values[id] = value;
        public void SetFloat(int id, float value, float dampTime, float deltaTime) => _values[id] = value;
        public float GetFloat(int id) => _values.TryGetValue(id, out var v) && v is float f ? f : 0f;
        public void SetInteger(int id, int value) => _values[id] = value;
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));

        public void SetTrigger(int id)
        {
            // The trigger's value stays true, since no transition here consumes it as Unity's
            // would.
            _values[id] = true;
            _state.NameHash = id;
        }

        /// <summary>
        /// Gives -1 for every name, the value Unity returns only for a layer that does not exist.
        /// </summary>
        public int GetLayerIndex(string layerName) => -1;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => _state;
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo();
        /// <summary>
        /// Always null, as Unity gives only for a rig that is not humanoid or lacks the bone.
        /// </summary>
        public Transform GetBoneTransform(HumanBodyBones humanBoneId) => null;

        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition)
        {
        }

        public void SetIKPositionWeight(AvatarIKGoal goal, float value)
        {
        }

        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation)
        {
        }

        public void SetIKRotationWeight(AvatarIKGoal goal, float value)
        {
        }

        public void SetIKHintPosition(AvatarIKHint hint, Vector3 hintPosition)
        {
        }

        public void SetIKHintPositionWeight(AvatarIKHint hint, float value)
        {
        }

        public void SetLookAtPosition(Vector3 lookAtPosition)
        {
        }

        public void SetLookAtWeight(float weight, float bodyWeight, float headWeight, float eyesWeight, float clampWeight)
        {
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    // No audio device: playing does nothing.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public float spatialBlend;

        public void Play()
        {
        }

        public void PlayOneShot(AudioClip clip)
        {
        }
    }

    public class ParticleSystem : Component
    {
        public void Play()
        {
        }
    }

    public class Canvas : Behaviour
    {
        public float scaleFactor = 1f;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public static class RectTransformUtility
    {
        // With a camera the screen point's ray meets the rect's plane (false when it runs parallel to it
        // or the plane is behind); without one (an overlay canvas) the screen point is the world point.
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            if (cam == null)
            {
                worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
                return true;
            }
            worldPoint = Vector3.zero;
            var ray = cam.ScreenPointToRay(screenPoint);
            var normal = rect.forward;
            var along = Vector3.Dot(ray.direction, normal);
            if (Mathf.Abs(along) < 1E-06f)
            {
                return false;
            }
            var distance = Vector3.Dot(rect.position - ray.origin, normal) / along;
            if (distance < 0f)
            {
                return false;
            }
            worldPoint = ray.origin + ray.direction * distance;
            return true;
        }
    }

    // Nothing is drawn.
    public static class Gizmos
    {
        public static Color color;

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        MiddleCenter = 4
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style)
        {
        }
    }

    public class WWW : IDisposable
    {
        public WWW(string url)
        {
        }

        // This machine reaches no web server.
        public string error => "Cannot connect to destination host";
        public string text => string.Empty;

        public void Dispose()
        {
        }
    }
}

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float angularSpeed = 120f;
        public float acceleration = 8f;
        public float stoppingDistance;
        public bool autoBraking = true;
        public float radius = 0.5f;
        public float height = 2f;
        public float baseOffset;
        public int avoidancePriority = 50;
    }

    public struct NavMeshHit
    {
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        public int GetSprites(Sprite[] sprites)
        {
            return 0;
        }
    }
}
