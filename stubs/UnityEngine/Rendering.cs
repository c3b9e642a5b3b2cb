// Stand-in for UnityEngine's rendering types (the Unity engine cannot be had here): Camera, Texture, RenderTexture,
// Shader, Material, Renderer, MeshRenderer, SkinnedMeshRenderer, Mesh, LineRenderer, Light, ParticleSystem and
// Gizmos keep what is set on them; nothing is drawn.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField]
        private float _fieldOfView = 60f;
        [SerializeField]
        private Rect _rect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField]
        private RenderTexture _targetTexture;

        public float fieldOfView
        {
            get { return _fieldOfView; }
            set { _fieldOfView = value; }
        }

        public Rect rect
        {
            get { return _rect; }
            set { _rect = value; }
        }

        public RenderTexture targetTexture
        {
            get { return _targetTexture; }
            set { _targetTexture = value; }
        }

        /// <summary>
        /// Draws nothing: the target texture stays blank.
        /// </summary>
        public void Render()
        {
        }
    }

    public class Texture : Object
    {
        internal int _width;
        internal int _height;

        public int width { get { return _width; } }

        public int height { get { return _height; } }
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// The depth argument is dropped, whereas Unity keeps it as the bit count of the depth
        /// buffer.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            _width = width;
            _height = height;
        }

        /// <summary>
        /// Where Texture2D.ReadPixels reads from.
        /// </summary>
        public static RenderTexture active { get; set; }

        /// <summary>
        /// Always reports success and makes nothing, whereas Unity's Create builds the texture on
        /// the graphics device.
        /// </summary>
        public bool Create()
        {
            return true;
        }
    }

    public class Shader : Object
    {
        private Shader()
        {
        }

        /// <summary>
        /// Any name gives a new shader carrying that name, whereas Unity returns null when no
        /// shader by that name is found.
        /// </summary>
        public static Shader Find(string name)
        {
            var shader = new Shader();
            shader.name = name;
            return shader;
        }
    }

    public class Material : Object
    {
        private Color _color = Color.white;
        private Texture _mainTexture;

        /// <summary>
        /// The renderer whose material getter made this copy.
        /// </summary>
        internal Renderer _owner;

        /// <summary>
        /// The shader argument is ignored, unlike Unity, which builds the material from it.
        /// </summary>
        public Material(Shader shader)
        {
        }

        /// <summary>
        /// Copies only the name, colour and main texture, whereas Unity copies every property of
        /// the source material.
        /// </summary>
        public Material(Material source)
        {
            name = source.name;
            _color = source._color;
            _mainTexture = source._mainTexture;
        }

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        public Texture mainTexture
        {
            get { return _mainTexture; }
            set { _mainTexture = value; }
        }
    }

    /// <summary>
    /// Like Unity, reading material or materials first replaces the shared materials with copies that belong to this
    /// renderer.
    /// </summary>
    public class Renderer : Component
    {
        [SerializeField]
        private Material[] _materials = new Material[0];

        public Material sharedMaterial
        {
            get { return _materials.Length > 0 ? _materials[0] : null; }
            set
            {
                Material[] materials = _materials.Length > 0 ? (Material[])_materials.Clone() : new Material[1];
                materials[0] = value;
                _materials = materials;
            }
        }

        public Material material
        {
            get
            {
                MakeInstances();
                return sharedMaterial;
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                MakeInstances();
                return (Material[])_materials.Clone();
            }
            set { _materials = (Material[])value.Clone(); }
        }

        private void MakeInstances()
        {
            Material[] materials = (Material[])_materials.Clone();
            for (int i = 0; i < materials.Length; i++)
            {
                if (materials[i] != null && materials[i]._owner != this)
                {
                    materials[i] = new Material(materials[i]);
                    materials[i].name += " (Instance)";
                    materials[i]._owner = this;
                }
            }
            _materials = materials;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField]
        private Mesh _sharedMesh;
        [SerializeField]
        private Transform[] _bones = new Transform[0];

        public Mesh sharedMesh
        {
            get { return _sharedMesh; }
            set { _sharedMesh = value; }
        }

        public Transform[] bones
        {
            get { return (Transform[])_bones.Clone(); }
            set { _bones = (Transform[])value.Clone(); }
        }
    }

    public class Mesh : Object
    {
    }

    public class LineRenderer : Renderer
    {
        [SerializeField]
        private Vector3[] _positions = new Vector3[0];
        [SerializeField]
        private bool _useWorldSpace = true;

        public bool useWorldSpace
        {
            get { return _useWorldSpace; }
            set { _useWorldSpace = value; }
        }

        public int positionCount { get { return _positions.Length; } }

        /// <summary>
        /// Does nothing, whereas Unity sets the start and end width of the line.
        /// </summary>
        public void SetWidth(float start, float end)
        {
        }

        public void SetVertexCount(int count)
        {
            Vector3[] positions = new Vector3[count];
            System.Array.Copy(_positions, positions, Mathf.Min(count, _positions.Length));
            _positions = positions;
        }

        public void SetPosition(int index, Vector3 position)
        {
            _positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return _positions[index];
        }
    }

    public class Light : Behaviour
    {
    }

    public class ParticleSystem : Component
    {
        [System.NonSerialized]
        private bool _playing;

        public bool isPlaying { get { return _playing; } }

        /// <summary>
        /// Only sets the flag that isPlaying reads; unlike Unity, no particles are emitted.
        /// </summary>
        public void Play()
        {
            _playing = true;
        }
    }

    /// <summary>
    /// Draws nothing.
    /// </summary>
    public static class Gizmos
    {
        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }
    }
}
