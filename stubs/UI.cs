// Stand-in for the Unity engine's UI components (UnityEngine.UI): they hold what a screen would
// show, so the host can print it. Nothing is drawn and no pointer events are raised.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        [SerializeField] public Color color = Color.white;

        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Text : Graphic
    {
        [SerializeField] public string text = string.Empty;
    }

    public class Image : Graphic
    {
        [SerializeField] public Sprite sprite;

        /// <summary>Takes the size of the sprite's texture.</summary>
        public void SetNativeSize()
        {
            if (sprite != null) rectTransform.sizeDelta = new Vector2(sprite.texture.width, sprite.texture.height);
        }
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] Image targetImage;

        public Image image
        {
            get => targetImage != null ? targetImage : GetComponent<Image>();
            set => targetImage = value;
        }

        public void Select() { }
    }

    public class Button : Selectable { }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public OptionData(string text) { this.text = text; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] int selectedIndex;
        [SerializeField] public List<OptionData> options = new List<OptionData>();
        [SerializeField] public DropdownEvent onValueChanged = new DropdownEvent();

        /// <summary>Setting another index tells onValueChanged; the index is kept within the options.</summary>
        public int value
        {
            get => selectedIndex;
            set
            {
                int index = options.Count == 0 ? 0 : Math.Max(0, Math.Min(value, options.Count - 1));
                if (index == selectedIndex && options.Count > 0) return;
                selectedIndex = index;
                onValueChanged.Invoke(index);
            }
        }

        public void ClearOptions()
        {
            options.Clear();
            selectedIndex = 0;
        }

        public void AddOptions(List<string> names)
        {
            foreach (var optionName in names) options.Add(new OptionData(optionName));
        }
    }
}
