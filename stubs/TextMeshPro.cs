// Stand-in for TextMeshPro (TMPro): texts, input fields and dropdowns keep their values and raise
// their events; no text is laid out or drawn.
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Text : Graphic
    {
        public virtual string text { get; set; } = "";
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string>
        {
        }

        public string text = "";
        public Graphic placeholder;
        public SubmitEvent onEndEdit = new SubmitEvent();
    }

    public class TMP_Dropdown : Selectable
    {
        public class DropdownEvent : UnityEvent<int>
        {
        }

        private int current;
        public DropdownEvent onValueChanged = new DropdownEvent();

        /// <summary>A changed value raises onValueChanged.</summary>
        public int value
        {
            get { return current; }
            set
            {
                if (current != value)
                {
                    current = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }
}
