// Stands in for the Unity engine (UnityEngine): TextAsset, a text file of Resources (.xml, .txt).
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        [SerializeField] private string m_Text = "";

        /// <summary>An empty text asset.</summary>
        public TextAsset()
        {
        }

        public TextAsset(string text)
        {
            m_Text = text ?? "";
        }

        public string text { get { return m_Text; } }

        /// <summary>The text as UTF-8 bytes.</summary>
        public byte[] bytes { get { return Encoding.UTF8.GetBytes(m_Text); } }

        public override string ToString()
        {
            return m_Text;
        }
    }
}
