// Stand-in for Unity UI (UnityEngine.UI): Graphic and Image (colour, sprite, material), the
// selectables (Button clicks only when active and interactable, Toggle and Slider raise
// onValueChanged when their value changes), ScrollRect, Scrollbar and GridLayoutGroup, which lays
// its active children out in cells from the top left, row by row.
using System;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : UIBehaviour
    {
        private static Material _defaultMaterial;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Material m_Material;
        [SerializeField] private bool m_RaycastTarget = true;

        public static Material defaultGraphicMaterial => _defaultMaterial ??= new Material((Shader)null) { name = "Default UI Material" };

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public virtual Material material
        {
            get => m_Material != null ? m_Material : defaultGraphicMaterial;
            set => m_Material = value;
        }

        public virtual Material materialForRendering => material;

        public virtual bool raycastTarget
        {
            get => m_RaycastTarget;
            set => m_RaycastTarget = value;
        }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour, IPointerClickHandler
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }

        // Parent canvas groups can make a control non-interactable or let clicks pass through it.
        protected bool Clickable()
        {
            if (!isActiveAndEnabled || !m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
                if (t.GetComponents<CanvasGroup>().Any(g => g.enabled && (!g.interactable || !g.blocksRaycasts)))
                    return false;
            return true;
        }

        public virtual void OnPointerClick(PointerEventData eventData) { }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick => m_OnClick;

        public override void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer button clicks here, while Unity's Button and Toggle answer only the left
            // button.
            if (Clickable()) m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            if (Clickable()) isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1;
        [SerializeField] private float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public float minValue
        {
            get => m_MinValue;
            set => m_MinValue = value;
        }

        public float maxValue
        {
            get => m_MaxValue;
            set => m_MaxValue = value;
        }

        public SliderEvent onValueChanged => m_OnValueChanged;

        public float value
        {
            get => m_Value;
            set
            {
                var clamped = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (m_Value == clamped) return;
                m_Value = clamped;
                m_OnValueChanged.Invoke(clamped);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        public float value;
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
    }

    [RequireComponent(typeof(RectTransform))]
    public class GridLayoutGroup : UIBehaviour
    {
        [SerializeField] private Vector2 m_CellSize = new Vector2(100, 100);
        [SerializeField] private Vector2 m_Spacing;

        public Vector2 cellSize
        {
            get => m_CellSize;
            set => m_CellSize = value;
        }

        public Vector2 spacing
        {
            get => m_Spacing;
            set => m_Spacing = value;
        }

        private void OnEnable() => Layout();

        private void LateUpdate() => Layout();

        /// <summary>
        /// Padding, start corner, axis, constraint and child alignment are not modelled: cells
        /// start at the top left, fill rows, and as many columns as fit are used.
        /// </summary>
        private void Layout()
        {
            var rect = ((RectTransform)transform).rect;
            int columns = Math.Max(1, Mathf.FloorToInt((rect.width + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x)));
            // A child whose LayoutElement ignores layout still takes a cell here, unlike in Unity.
            var cells = transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).OfType<RectTransform>().ToList();
            for (int i = 0; i < cells.Count; i++)
            {
                var cell = cells[i];
                cell.anchorMin = cell.anchorMax = new Vector2(0, 1);
                cell.sizeDelta = m_CellSize;
                float x = i % columns * (m_CellSize.x + m_Spacing.x), y = i / columns * (m_CellSize.y + m_Spacing.y);
                cell.anchoredPosition = new Vector2(x + cell.pivot.x * m_CellSize.x, -(y + (1 - cell.pivot.y) * m_CellSize.y));
            }
        }
    }
}
