// Stand-in for the Unity engine: rendering data (textures, sprites, renderers, the camera).
// Nothing is drawn; the data is kept for the scripts to read and change.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum FilterMode
    {
        Point,
        Bilinear
    }

    public sealed class Texture2D : Object
    {
        readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public int width { get; }
        public int height { get; }
        public FilterMode filterMode = FilterMode.Bilinear;

        /// <summary>
        /// Out-of-range coordinates are always clamped to the edge here, while Unity clamps or
        /// repeats them according to the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];

        public Color[] GetPixels() => (Color[])pixels.Clone();

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            var block = new Color[blockWidth * blockHeight];
            for (int row = 0; row < blockHeight; row++) Array.Copy(pixels, (y + row) * width + x, block, row * blockWidth, blockWidth);
            return block;
        }

        public void SetPixels(Color[] colors) => SetPixels(0, 0, width, height, colors);

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            if (colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
            for (int row = 0; row < blockHeight; row++) Array.Copy(colors, row * blockWidth, pixels, (y + row) * width + x, blockWidth);
        }

        void CheckBlock(int x, int y, int w, int h)
        {
            if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > width || y + h > height)
            {
                throw new ArgumentException($"Texture rectangle is out of bounds ({x},{y},{w},{h}) for {width}x{height}");
            }
        }

        // Apply uploads the pixels to the graphics card; the stand-in draws nothing, so there is
        // nothing to upload.
        public void Apply()
        {
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        /// <summary>The pivot is given from 0 to 1 and kept in pixels.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit
            };
        }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            // Any name yields a shader here, created and cached on first request, while Unity's
            // Shader.Find returns null for a name it cannot find.
            if (!shaders.TryGetValue(name, out Shader s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public sealed class Material : Object
    {
        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader.name;
        }

        public Shader shader { get; }
    }

    public class Renderer : Behaviour
    {
        public Material material;
        /// <summary>
        /// The layer name and ID are independent fields here, while in Unity setting one updates
        /// the other.
        /// </summary>
        public string sortingLayerName = "Default";
        public int sortingLayerID;
        public int sortingOrder;
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public enum LineAlignment
    {
        View
    }

    public sealed class LineRenderer : Renderer
    {
        [SerializeField] List<Vector3> m_Positions = new List<Vector3> { Vector3.zero, Vector3.zero };

        public float startWidth = 1f;
        public float endWidth = 1f;
        public Color startColor = Color.white;
        public Color endColor = Color.white;
        public bool useWorldSpace = true;
        public int numCornerVertices;
        public int numCapVertices;
        public LineAlignment alignment;

        public int positionCount
        {
            get => m_Positions.Count;
            set
            {
                while (m_Positions.Count > value) m_Positions.RemoveAt(m_Positions.Count - 1);
                while (m_Positions.Count < value) m_Positions.Add(Vector3.zero);
            }
        }

        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;

        public Vector3 GetPosition(int index) => m_Positions[index];

        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < Math.Min(positions.Length, positionCount); i++) m_Positions[i] = positions[i];
        }
    }

    public sealed class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;

        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        // Both conversions are for an orthographic camera: the view is 2 * orthographicSize high.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // The orthographic flag is never read, so a perspective camera is converted as if it
            // were orthographic, unlike Unity.
            var local = new Vector3((p.x / Screen.width - 0.5f) * 2f * orthographicSize * aspect, (p.y / Screen.height - 0.5f) * 2f * orthographicSize, p.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3((local.x / (2f * orthographicSize * aspect) + 0.5f) * Screen.width, (local.y / (2f * orthographicSize) + 0.5f) * Screen.height, local.z);
        }
    }

    /// <summary>Editor drawing: nothing is drawn outside the editor.</summary>
    public static class Gizmos
    {
        public static Color color;

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }
}
