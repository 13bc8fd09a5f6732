// Stands in for the Unity engine (UnityEngine): Material, Renderer, MeshRenderer, SpriteRenderer, TextMesh and Skybox, kept as data (nothing is drawn).

namespace UnityEngine
{
    /// <summary>
    /// A material as data. A Resources .json asset of class UnityEngine.Material may set the serialized fields
    /// m_Color ({r,g,b,a}), m_MainTexture (a texture's Resources path) and m_RenderQueue.
    /// </summary>
    public class Material : Object
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Texture m_MainTexture;
        [SerializeField] private int m_RenderQueue = 2000;

        /// <summary>A blank white material (render queue 2000, the geometry queue).</summary>
        public Material()
        {
        }

        /// <summary>A copy of source (its colour, textures and render queue).</summary>
        public Material(Material source)
        {
            m_Color = source.m_Color;
            m_MainTexture = source.m_MainTexture;
            m_RenderQueue = source.m_RenderQueue;
            name = source.name;
        }

        /// <summary>The main colour ("_Color").</summary>
        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        /// <summary>The main texture ("_MainTex").</summary>
        public Texture mainTexture
        {
            get { return m_MainTexture; }
            set { m_MainTexture = value; }
        }

        public int renderQueue
        {
            get { return m_RenderQueue; }
            set { m_RenderQueue = value; }
        }
    }

    /// <summary>
    /// A renderer: shared materials, plus Unity's per-renderer copies: the first read of material or materials
    /// replaces the shared materials with copies of them that belong to this renderer.
    /// </summary>
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = new Material[0];
        [SerializeField] private int m_SortingOrder;
        private bool m_OwnsMaterials;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
                m_OwnsMaterials = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set
            {
                m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
                m_OwnsMaterials = false;
            }
        }

        /// <summary>This renderer's own copy of its first material (a new white material when it has none).</summary>
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[] { new Material() };
                    m_OwnsMaterials = true;
                }
                MakeOwnMaterials();
                return m_Materials[0];
            }
            set
            {
                sharedMaterial = value;
            }
        }

        /// <summary>This renderer's own copies of its materials (a new array each read, holding the same copies).</summary>
        public Material[] materials
        {
            get
            {
                MakeOwnMaterials();
                return (Material[])m_Materials.Clone();
            }
            set
            {
                sharedMaterials = value;
            }
        }

        private void MakeOwnMaterials()
        {
            if (m_OwnsMaterials) return;
            for (int i = 0; i < m_Materials.Length; i++)
            {
                if (m_Materials[i] != null)
                {
                    Material copy = new Material(m_Materials[i]);
                    copy.name = m_Materials[i].name + " (Instance)";
                    m_Materials[i] = copy;
                }
            }
            m_OwnsMaterials = true;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    public class TextMesh : Component
    {
        [SerializeField] private string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }
    }

    public class Skybox : Behaviour
    {
        [SerializeField] private Material m_Material;

        public Material material
        {
            get { return m_Material; }
            set { m_Material = value; }
        }
    }
}
