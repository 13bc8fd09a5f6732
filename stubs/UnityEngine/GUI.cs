// Stands in for the Unity engine (UnityEngine): the immediate-mode GUI (GUI.Label, GUIStyle, GUIStyleState) and RectOffset.
namespace UnityEngine
{
    public static class GUI
    {
        /// <summary>The text of the last GUI.Label drawn (null before any); tests and the host read it.</summary>
        public static string LastLabel;

        /// <summary>The rectangle of the last GUI.Label drawn.</summary>
        public static Rect LastLabelRect;

        /// <summary>Nothing is drawn; the text and rectangle are kept in LastLabel and LastLabelRect.</summary>
        public static void Label(Rect position, string text)
        {
            LastLabel = text;
            LastLabelRect = position;
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            Label(position, text);
        }
    }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        private GUIStyleState m_Normal = new GUIStyleState();

        /// <summary>0 means the default font size.</summary>
        public int fontSize;

        public GUIStyleState normal
        {
            get { return m_Normal; }
            set { m_Normal = value; }
        }
    }

    /// <summary>Offsets from the four sides of a rectangle (padding of layouts and styles).</summary>
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;

        public RectOffset()
        {
        }

        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }

        /// <summary>left + right.</summary>
        public int horizontal { get { return left + right; } }
    }
}
