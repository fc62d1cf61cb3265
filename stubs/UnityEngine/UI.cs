// Stand-in for the Unity engine: the uGUI components the game reads and writes, and SceneManagement.
namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        string value = "";

        public string text { get => value; set => this.value = value ?? ""; }
        public int fontSize { get; set; } = 14;

        /// <summary>No font: half the font size per narrow character, the full size per wide (CJK) one.</summary>
        public float preferredWidth
        {
            get
            {
                float w = 0f;
                foreach (char c in value) w += c < '\u2E80' ? 0.5f : 1f;
                return w * fontSize;
            }
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    public class InputField : Behaviour
    {
        string value = "";
        public string text { get => value; set => this.value = value ?? ""; }
    }

    public class Scrollbar : Behaviour
    {
        public float value { get; set; }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>The game imports the namespace but calls nothing in it.</summary>
    internal static class SceneManager { }
}
