// Stand-in for TextMesh Pro's text and input widgets: they hold their text; nothing is drawn, so the
// rendered size is estimated from the text: its longest line's length by its number of lines.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string m_text = string.Empty;
        public float fontSize = 36f;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value ?? string.Empty; }
        }

        public float renderedWidth
        {
            get { return m_text.Split('\n').Max(line => line.Length) * fontSize * 0.5f; }
        }

        public float renderedHeight
        {
            get { return m_text.Length == 0 ? 0f : (m_text.Split('\n').Length) * fontSize; }
        }

        public Bounds bounds
        {
            get { return new Bounds(Vector3.zero, new Vector3(renderedWidth, renderedHeight, 0f)); }
        }

        public void ForceMeshUpdate()
        {
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField] private string m_Text = string.Empty;
        public OnChangeEvent onValueChanged = new OnChangeEvent();

        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? string.Empty;
                if (m_Text == value)
                {
                    return;
                }
                m_Text = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
