// Stand-in for Unity's rendering side (Renderer, SpriteRenderer, MeshRenderer, LineRenderer, ParticleSystem,
// Animator, TextMesh, GL, Shader, Material, UnityEngine.Rendering enums): components keep their state and
// draw nothing.
namespace UnityEngine.Rendering
{
    public enum BlendMode { Zero, OneMinusDstColor }
    public enum CullMode { Off }
    public enum CompareFunction { Always }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        // Centred on the transform: the sprite's world size times the transform's scale.
        public Bounds bounds
        {
            get
            {
                Vector3 size = sprite != null ? sprite.bounds.size : Vector3.zero;
                Vector3 scale = transform.lossyScale;
                // Rotation is ignored here, whereas Unity's renderer bounds are a world-space box
                // that encloses the rotated sprite.
                return new Bounds(transform.position, new Vector3(size.x * System.Math.Abs(scale.x), size.y * System.Math.Abs(scale.y), 0.2f));
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        Vector3[] mPositions = new Vector3[0];

        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;

        public int positionCount
        {
            get { return mPositions.Length; }
            set { System.Array.Resize(ref mPositions, value); }
        }

        public void SetPositions(Vector3[] positions)
        {
            System.Array.Copy(positions, mPositions, System.Math.Min(positions.Length, mPositions.Length));
        }

        public Vector3 GetPosition(int index) { return mPositions[index]; }
    }

    public class ParticleSystem : Component
    {
        public void Stop() { }
    }

    public class Animator : Behaviour
    {
        public void Play(string stateName) { }
        public void SetTrigger(string name) { }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    public static class GL
    {
        public const int LINES = 1;

        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Vertex3(float x, float y, float z) { }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader in this stub; Unity returns null for a shader it can't find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Material(Shader shader) { }

        public void SetInt(string name, int value) { }
        public bool SetPass(int pass) { return true; }
    }
}
