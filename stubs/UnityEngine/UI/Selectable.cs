// Stand-in for the Unity engine's UI controls (no engine here): Button, Toggle and InputField, driven by the click and type commands.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public partial class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
        public Graphic targetGraphic;
    }

    public partial class Toggle : MonoBehaviour
    {
        public bool isOn;
    }

    public partial class InputField : MonoBehaviour
    {
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
        string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (value == m_Text)
                    return;
                m_Text = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
