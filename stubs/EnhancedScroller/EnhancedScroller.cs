// Stand-in for the EnhancedScroller list plug-in (plain, not the vendor's code): a small working list.
// Setting Delegate schedules a reload on the next Update; ReloadData asks the delegate for the count and sizes and
// builds a cell view for every row (lists are small, so every row counts as visible) under the ScrollRect's content,
// in row order.
// Lists scroll vertically (the only direction src uses); ScrollPosition is clamped to 0..ScrollSize; a change fires
// scrollerScrolled.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EnhancedUI.EnhancedScroller
{
    public delegate void ScrollerScrolledDelegate(EnhancedScroller scroller, Vector2 val, float scrollPosition);

    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);
        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);
        EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }

    public class EnhancedScrollerCellView : MonoBehaviour
    {
        public string cellIdentifier;
        [System.NonSerialized] public int dataIndex;
        [System.NonSerialized] public bool active;
    }

    [RequireComponent(typeof(ScrollRect))]
    public class EnhancedScroller : MonoBehaviour
    {
        public enum ScrollDirectionEnum { Vertical }

        public ScrollDirectionEnum scrollDirection;
        public ScrollerScrolledDelegate scrollerScrolled;

        IEnhancedScrollerDelegate _delegate;
        bool _reloadData;
        float _scrollPosition;
        float _contentSize;
        readonly List<EnhancedScrollerCellView> _activeCellViews = new List<EnhancedScrollerCellView>();
        readonly List<EnhancedScrollerCellView> _recycledCellViews = new List<EnhancedScrollerCellView>();

        public IEnhancedScrollerDelegate Delegate
        {
            get { return _delegate; }
            set { _delegate = value; _reloadData = true; }
        }

        // The ScrollRect on this object; it gets a content object when it has none, to hold the cell views.
        public ScrollRect ScrollRect
        {
            get
            {
                ScrollRect scrollRect = GetComponent<ScrollRect>();
                if (scrollRect != null && scrollRect.content == null)
                {
                    GameObject content = new GameObject("Content");
                    scrollRect.content = content.AddComponent<RectTransform>();
                    content.transform.SetParent(transform, false);
                }
                return scrollRect;
            }
        }

        float ViewportSize
        {
            get
            {
                RectTransform rt = GetComponent<RectTransform>();
                if (rt == null) return 0f;
                return rt.rect.height;
            }
        }

        public float ScrollSize { get { return Mathf.Max(_contentSize - ViewportSize, 0f); } }

        public float ScrollPosition
        {
            get { return _scrollPosition; }
            set
            {
                value = Mathf.Clamp(value, 0f, ScrollSize);
                if (value == _scrollPosition) return;
                _scrollPosition = value;
                if (scrollerScrolled != null)
                {
                    float normalized = ScrollSize > 0f ? _scrollPosition / ScrollSize : 0f;
                    scrollerScrolled(this, new Vector2(0f, 1f - normalized), _scrollPosition);
                }
            }
        }

        void Update()
        {
            if (_reloadData) ReloadData();
        }

        public void ReloadData(float scrollPositionFactor = 0f)
        {
            _reloadData = false;
            _contentSize = 0f;
            int count = _delegate != null ? _delegate.GetNumberOfCells(this) : 0;
            for (int i = 0; i < count; i++) _contentSize += _delegate.GetCellViewSize(this, i);
            _scrollPosition = Mathf.Clamp(scrollPositionFactor * ScrollSize, 0f, ScrollSize);
            _ResetVisibleCellViews();
        }

        // Recycles the shown cell views and builds one for every row again.
        public void _ResetVisibleCellViews()
        {
            foreach (EnhancedScrollerCellView cellView in _activeCellViews)
            {
                if (cellView == null) continue;
                cellView.active = false;
                cellView.gameObject.SetActive(false);
                _recycledCellViews.Add(cellView);
            }
            _activeCellViews.Clear();
            if (_delegate == null) return;

            Transform container = ScrollRect != null ? (Transform)ScrollRect.content : transform;
            int count = _delegate.GetNumberOfCells(this);
            for (int i = 0; i < count; i++)
            {
                EnhancedScrollerCellView cellView = _delegate.GetCellView(this, i, i);
                cellView.dataIndex = i;
                cellView.active = true;
                cellView.transform.SetParent(container, false);
                cellView.transform.SetAsLastSibling();
                _activeCellViews.Add(cellView);
            }
        }

        // A recycled cell view with the prefab's identifier, or a new copy of the prefab.
        public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
        {
            _recycledCellViews.RemoveAll(c => c == null);
            EnhancedScrollerCellView cellView = _recycledCellViews.Find(c => c.cellIdentifier == cellPrefab.cellIdentifier);
            if (cellView != null)
            {
                _recycledCellViews.Remove(cellView);
                cellView.gameObject.SetActive(true);
                return cellView;
            }
            GameObject go = Instantiate(cellPrefab.gameObject) as GameObject;
            go.transform.SetParent(ScrollRect != null ? (Transform)ScrollRect.content : transform, false);
            return go.GetComponent<EnhancedScrollerCellView>();
        }
    }
}
