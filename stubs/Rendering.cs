// Stand-in for the Unity engine's rendering and media components: nothing is drawn. Sprites and
// textures are blank placeholders, Animator and AudioSource print a line when they play.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        [SerializeField] int widthValue;
        [SerializeField] int heightValue;

        public Texture2D(int width, int height)
        {
            widthValue = width;
            heightValue = height;
        }

        public int width => widthValue;
        public int height => heightValue;
    }

    /// <summary>A blank picture: a name and the size of its texture.</summary>
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };

        internal static Sprite Placeholder(string path) => new Sprite { name = path, texture = new Texture2D(1, 1) };
    }

    public class Renderer : Component
    {
        [SerializeField] public string sortingLayerName = "Default";
        [SerializeField] public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] public Sprite sprite;
        [SerializeField] public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] List<Vector3> points = new List<Vector3>();

        /// <summary>Growing keeps the points there are and adds points at zero.</summary>
        public int positionCount
        {
            get => points.Count;
            set
            {
                while (points.Count > value) points.RemoveAt(points.Count - 1);
                while (points.Count < value) points.Add(Vector3.zero);
            }
        }

        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public Vector3 GetPosition(int index) => points[index];
    }

    public class Animator : Behaviour
    {
        public void Play(string stateName) => Debug.Log("Animator " + name + " plays " + stateName);
    }

    public class AudioSource : Behaviour
    {
        public void Play() => Debug.Log("AudioSource " + name + " plays");
    }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] public float alpha = 1;
    }
}
