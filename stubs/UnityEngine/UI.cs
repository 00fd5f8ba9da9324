// Stand-in for the Unity engine: UnityEngine.Events and the UnityEngine.UI components the game
// uses. Graphics only hold their values; the controls keep Unity's value and event rules.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> itsListeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => itsListeners.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in itsListeners.ToArray()) call();
        }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> itsListeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => itsListeners.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in itsListeners.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class RawImage : Graphic
    {
        public Texture2D texture;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite;
        public Sprite pressedSprite;
        public Sprite disabledSprite;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public SpriteState spriteState;

        public Image image => GetComponent<Image>();
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        [NonSerialized] public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        public float minValue;
        public float maxValue = 1f;
        public bool wholeNumbers;
        [SerializeField] private float itsValue;
        [NonSerialized] public SliderEvent onValueChanged = new SliderEvent();

        public float value
        {
            get => itsValue;
            set => Set(value, true);
        }

        public void SetValueWithoutNotify(float input) => Set(input, false);

        private void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, minValue, maxValue);
            if (wholeNumbers) v = Mathf.RoundToInt(v);
            if (v == itsValue) return;
            itsValue = v;
            if (sendCallback) onValueChanged.Invoke(v);
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] private string itsText = "";
        [NonSerialized] public OnChangeEvent onValueChanged = new OnChangeEvent();

        public string text
        {
            get => itsText;
            set
            {
                string v = value ?? "";
                if (v == itsText) return;
                itsText = v;
                onValueChanged.Invoke(v);
            }
        }

        public void SetTextWithoutNotify(string input) => itsText = input ?? "";
    }

    public class ScrollRect : MonoBehaviour
    {
        public Transform content;
        public float verticalNormalizedPosition;
    }

    /// <summary>
    /// Opening clones the inactive Template child into an active "Dropdown List"; closing destroys
    /// the clone, as Unity's dropdown does.
    /// </summary>
    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;
            public Sprite image;

            public OptionData(string text) { this.text = text; }
            public OptionData(Sprite image) { this.image = image; }
        }

        public class DropdownEvent : UnityEvent<int> { }

        public Transform template;
        public Text captionText;
        public List<OptionData> options = new List<OptionData>();
        [SerializeField] private int itsValue;
        [NonSerialized] public DropdownEvent onValueChanged = new DropdownEvent();
        [NonSerialized] private GameObject itsList;

        public int value
        {
            get => itsValue;
            set => Set(value, true);
        }

        public void SetValueWithoutNotify(int input) => Set(input, false);

        private void Set(int input, bool sendCallback)
        {
            int v = Mathf.Clamp(input, 0, Math.Max(options.Count - 1, 0));
            RefreshShownValue(v);
            if (v == itsValue) return;
            itsValue = v;
            if (sendCallback) onValueChanged.Invoke(v);
        }

        public void RefreshShownValue() => RefreshShownValue(itsValue);

        private void RefreshShownValue(int v)
        {
            OptionData data = v < options.Count ? options[v] : null;
            if (captionText != null) captionText.text = data?.text ?? "";
        }

        public void ClearOptions()
        {
            options.Clear();
            itsValue = 0;
            RefreshShownValue(0);
        }

        public void AddOptions(List<OptionData> list)
        {
            options.AddRange(list);
            RefreshShownValue(itsValue);
        }

        public void AddOptions(List<string> list) => AddOptions(list.ConvertAll(s => new OptionData(s)));
        public void AddOptions(List<Sprite> list) => AddOptions(list.ConvertAll(s => new OptionData(s)));

        public void Show()
        {
            if (itsList != null || !interactable || !isActiveAndEnabled || template == null) return;
            // Unity's dropdown fills the cloned list with one item per option and puts a blocker
            // behind it; this stub only clones the template as it stands.
            itsList = Instantiate(template.gameObject, transform);
            itsList.name = "Dropdown List";
            itsList.SetActive(true);
        }

        public void Hide()
        {
            // Unity fades the list out over a short delay before destroying it; this stub hands it
            // to Destroy at once.
            if (itsList != null) Destroy(itsList);
            itsList = null;
        }
    }
}
