// Stand-in for the Unity engine: IMGUI labels, textures and sprites (pixel storage only: there is no renderer).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        /// <summary>Stand-in only: the texts labelled during the last OnGUI phase (the loop clears it before each).</summary>
        public static readonly List<string> labels = new List<string>();

        /// <summary>
        /// Only records the text for Host's look command. Unity's GUI.Label draws it, while this
        /// stub ignores position and style.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) => labels.Add(text);
    }

    public class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public int fontSize { get; set; }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
        public Texture2D background { get; set; }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        readonly Color[] pixels;

        /// <summary>Starts clear (0,0,0,0).</summary>
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        int Index(int x, int y)
        {
            x = x < 0 ? 0 : x >= width ? width - 1 : x;
            y = y < 0 ? 0 : y >= height ? height - 1 : y;
            return y * width + x;
        }

        public Color GetPixel(int x, int y) => pixels.Length == 0 ? Color.clear : pixels[Index(x, y)];

        public void SetPixel(int x, int y, Color color)
        {
            if (pixels.Length > 0) pixels[Index(x, y)] = color;
        }

        /// <summary>
        /// Does nothing in this stub. Unity's Apply uploads the changes made by SetPixel to the
        /// GPU.
        /// </summary>
        public void Apply() { }

        /// <summary>No renderer: the read area becomes clear pixels.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    if (destX + x >= 0 && destX + x < width && destY + y >= 0 && destY + y < height)
                        pixels[(destY + y) * width + destX + x] = Color.clear;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : "" };
        }
    }
}
