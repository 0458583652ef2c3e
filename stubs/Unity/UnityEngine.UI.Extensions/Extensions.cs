// Stand-in for Unity UI Extensions: UILineRenderer (a graphic holding its points), ReorderableList
// with ReorderableListElement (an element dragged in its list is dropped at the place of the
// sibling nearest the pointer, then OnElementDropped is raised) and ScrollSnap (the screen it
// was last asked to show).
using System;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    public class UILineRenderer : MaskableGraphic
    {
        [SerializeField] private Vector2[] m_points = new Vector2[0];

        public Vector2[] Points
        {
            get => m_points;
            set => m_points = value ?? new Vector2[0];
        }
    }

    public class ReorderableList : MonoBehaviour
    {
        [Serializable]
        public struct ReorderableListEventStruct
        {
            public GameObject DroppedObject;
            public int FromIndex;
            public int ToIndex;
        }

        [Serializable]
        public class ReorderableListHandler : UnityEvent<ReorderableListEventStruct> { }

        public ReorderableListHandler OnElementDropped = new ReorderableListHandler();
    }

    public class ReorderableListElement : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private int _fromIndex;

        public void OnBeginDrag(PointerEventData eventData) => _fromIndex = transform.GetSiblingIndex();

        public void OnDrag(PointerEventData eventData) { }

        public void OnEndDrag(PointerEventData eventData)
        {
            var list = GetComponentInParent<ReorderableList>();
            var target = transform.parent.Cast<Transform>()
                .OrderBy(t => Vector2.Distance(t.position, eventData.position)).First();
            transform.SetSiblingIndex(target.GetSiblingIndex());
            list?.OnElementDropped.Invoke(new ReorderableList.ReorderableListEventStruct
            {
                DroppedObject = gameObject, FromIndex = _fromIndex, ToIndex = transform.GetSiblingIndex()
            });
        }
    }

    public class ScrollSnap : MonoBehaviour
    {
        public int CurrentScreen { get; private set; }

        public void ChangeScreen(int screen) => CurrentScreen = screen;
    }
}
