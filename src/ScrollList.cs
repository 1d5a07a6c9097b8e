/*
 * Drives a paged stage list that the user drags along one axis, with inertia and snapping to the
 * nearest page. Drag events move a scroll offset. Update decays the leftover speed and then eases
 * the offset onto a page. Each of these changes calls Refresh, which works out which pages overlap
 * the viewport, positions their ScrollItems and parks the rest in a pool. Refresh matches items to
 * pages by each item's page number, reusing pooled items before cloning the template child.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScrollList : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public ScrollItem _item;
    public bool _horizontal;
    public bool _vertical;
    public bool _reverse;

    /// <summary>
    /// Number of pages: stages divided by items per page, rounded up, so 20 stages at 6 per page
    /// gives 4.
    /// </summary>
    private int _indexCount;
    private bool _isClick = false;
    private float _listLength = 1.0f;
    private float _itemLength = 1.0f;
    /// <summary>
    /// Scroll offset in local units. Page n is centred when this equals n times _itemLength.
    /// </summary>
    private float _scrollPoint = 0.0f;
    /// <summary>
    /// Last drag step, kept after release as the fling speed that Update decays.
    /// </summary>
    private float _deltaPoint = 0.0f;

    /// <summary>
    /// Inactive items whose page was reset to -1, waiting for reuse.
    /// </summary>
    private List<ScrollItem> _stackItem = new List<ScrollItem>();

    // Use this for initialization
    void Start()
    {
        _indexCount = Mathf.CeilToInt((float)MainManager.Instance.GetStageCount() / Consts.MetaInfo.scrollItemCount);
        SetObject();
    }

    // Update is called once per frame
    void Update()
    {
        // Any left mouse press, even outside this list, halts the fling so a new touch stops the
        // motion.
        if (Input.GetMouseButtonDown(0))
        {
            _isClick = true;
            _deltaPoint = 0;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            _isClick = false;
        }

        if (!_isClick)
        {
            int index = GetCenterIndex();

            // Fast flings shrink by 5% per frame, or by 95% once the centre page is beyond either
            // end so overscroll stops quickly. Moderate speeds fall by 100 units per second
            // without crossing zero. Anything within 10 units is zeroed, which hands over to
            // snapping.
            if (_deltaPoint > 100.0f)
            {
                if (index < 0 || index >= _indexCount)
                {
                    _deltaPoint *= 0.05f;
                }
                else
                {
                    _deltaPoint *= 0.95f;
                }
            }
            else if (_deltaPoint < -100.0f)
            {
                if (index < 0 || index >= _indexCount)
                {
                    _deltaPoint *= 0.05f;
                }
                else
                {
                    _deltaPoint *= 0.95f;
                }
            }
            else if (_deltaPoint > 10.0f)
            {
                _deltaPoint = Mathf.Clamp(_deltaPoint - Time.deltaTime * 100.0f, 0.0f, _deltaPoint);
            }
            else if (_deltaPoint < -10.0f)
            {
                _deltaPoint = Mathf.Clamp(_deltaPoint + Time.deltaTime * 100.0f, _deltaPoint, 0.0f);
            }
            else
            {
                _deltaPoint = 0;
            }

            if (_deltaPoint != 0)
            {
                _scrollPoint += _deltaPoint;
                Refresh();
            }
            else
            {
                // Snapping starts only once the speed is zero. The target page is clamped, so
                // overscroll springs back to the first or last page.
                int clampIndex = Mathf.Clamp(index, 0, _indexCount - 1);
                float changePos = clampIndex * _itemLength;

                if (Mathf.Abs(changePos - _scrollPoint) > 1.0f)
                {
                    // Halves the remaining distance each frame, e.g. 130 toward 100 gives 115,
                    // then 107.5, until within one unit.
                    _scrollPoint = Mathf.Lerp(_scrollPoint, changePos, 0.5f);
                    Refresh();
                }
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        _isClick = true;
        _deltaPoint = 0;

        Debug.Log(gameObject.name + " Was Clicked.");
    }

    public void OnDrag(PointerEventData eventData)
    {
        _deltaPoint = 0;

        // If both flags were set, the vertical delta would win; SetObject leaves exactly one set.
        if (_horizontal)
        {
            _deltaPoint = eventData.delta.x;
        }
        if (_vertical)
        {
            _deltaPoint = eventData.delta.y;
        }
        if (_reverse)
        {
            _deltaPoint *= -1;
        }

        _scrollPoint += _deltaPoint;

        Refresh();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        _isClick = false;
        Debug.Log(gameObject.name + " Was Uped.");
    }

    private void SetObject()
    {
        if (_item == null)
        {
            // Without an assigned template, the first child is used.
            _item = transform.GetChild(0).GetComponent<ScrollItem>();
        }

        if (_item == null)
        {
            return;
        }

        // Selecting both axes or neither falls back to horizontal.
        if (_horizontal == _vertical)
        {
            _horizontal = true;
            _vertical = false;
        }

        if (_horizontal)
        {
            _listLength = GetComponent<RectTransform>().sizeDelta.x;
        }

        if (_vertical)
        {
            _listLength = GetComponent<RectTransform>().sizeDelta.y;
        }

        if (_horizontal)
        {
            _itemLength = _item.GetComponent<RectTransform>().sizeDelta.x;
        }

        if (_vertical)
        {
            _itemLength = _item.GetComponent<RectTransform>().sizeDelta.y;
        }

        // A template inside the list is hidden so Refresh's active-child pass skips it, and its
        // page of -1 never matches a real page.
        if (_item.transform.parent == transform)
        {
            _item.gameObject.SetActive(false);
        }

        // Integer division picks the page holding the next unplayed stage, so 7 cleared stages at
        // 6 per page opens on page 1.
        _scrollPoint = _itemLength * (MainManager.Instance.GetUserInfo().starList.Count / Consts.MetaInfo.scrollItemCount);
        Refresh();

    }

    public void Refresh()
    {
        Dictionary<int, float> itemPosDict = GetItemPosList();

        foreach (KeyValuePair<int, float> itemPos in itemPosDict)
        {
            Refresh_Item(itemPos.Key, itemPos.Value);
        }

        // Any active child whose page is no longer listed is reset to -1, pooled and hidden, so
        // later lookups by page cannot match it.
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).gameObject.activeSelf == false)
                continue;

            bool isFind = false;

            foreach (KeyValuePair<int, float> itemPos in itemPosDict)
            {
                if (transform.GetChild(i).GetComponent<ScrollItem>().GetIndex() == itemPos.Key)
                {
                    isFind = true;
                    break;
                }
            }

            if (!isFind)
            {
                transform.GetChild(i).GetComponent<ScrollItem>().SetData(-1);
                _stackItem.Add(transform.GetChild(i).GetComponent<ScrollItem>());
                transform.GetChild(i).gameObject.SetActive(false);
            }
        }
    }

    private void Refresh_Item(int index, float pos)
    {
        ScrollItem item = null;

        // Reuse order: first the item already showing this page, keeping its content without
        // calling SetData again, then a pooled item, then a new clone of the template.
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).GetComponent<ScrollItem>().GetIndex() == index)
            {
                item = transform.GetChild(i).GetComponent<ScrollItem>();
                item.gameObject.SetActive(true);
                break;
            }
        }

        if (item == null && _stackItem.Count > 0)
        {
            item = _stackItem[0];
            item.gameObject.SetActive(true);
            item.SetData(index);
            _stackItem.RemoveAt(0);
        }

        if (item == null)
        {
            GameObject obj = Instantiate(_item.gameObject, transform);
            obj.gameObject.SetActive(true);
            item = obj.GetComponent<ScrollItem>();
            item.SetData(index);
        }

        if (_horizontal)
        {
            item.transform.localPosition = new Vector3(pos, 0.0f, 0.0f);
        }

        if (_vertical)
        {
            item.transform.localPosition = new Vector3(0.0f, pos, 0.0f);
        }
    }

    private Dictionary<int, float> GetItemPosList()
    {
        // Maps page number to the item's offset from the viewport centre, keeping only pages whose
        // extent overlaps a viewport _listLength wide centred on zero.
        Dictionary<int, float> retList = new Dictionary<int, float>();

        int centerIndex = 0;

        if (_listLength == 0 || _itemLength == 0)
        {
            return retList;
        }

        centerIndex = GetCenterIndex();

        // Adds the centre page first, then up to _listLength/_itemLength neighbours on each side.
        for (int i = 0; i < 1; i++)
        {
            int index = centerIndex;

            if (index < 0)
                continue;

            if (index >= _indexCount)
                continue;

            float itemPos = _itemLength * index - _scrollPoint;

            if (itemPos + _itemLength / 2.0f < (-_listLength) / 2.0f)
            {
                continue;
            }

            if (itemPos - _itemLength / 2.0f > (_listLength) / 2.0f)
            {
                continue;
            }

            retList.Add(index, itemPos);
        }

        for (int i = 0; i < _listLength / _itemLength; i++)
        {
            int index = centerIndex + (i + 1);

            if (index < 0)
                continue;

            if (index >= _indexCount)
                continue;

            // Example with list 300, item 100 and offset 120: centre page 1 sits at -20 and page 2
            // at 80. Page 3 at 180 is kept because its near edge 130 is inside 150, while page 4
            // at 280 is dropped. Page 0 at -120 is kept.
            float itemPos = _itemLength * index - _scrollPoint;

            if (itemPos + _itemLength / 2.0f < (-_listLength) / 2.0f)
            {
                continue;
            }

            if (itemPos - _itemLength / 2.0f > (_listLength) / 2.0f)
            {
                continue;
            }

            retList.Add(index, itemPos);
        }

        for (int i = 0; i < _listLength / _itemLength; i++)
        {
            int index = centerIndex - (i + 1);
            if (index < 0)
                continue;

            if (index >= _indexCount)
                continue;

            float itemPos = _itemLength * index - _scrollPoint;
            if (itemPos + _itemLength / 2.0f < (-_listLength) / 2.0f)
            {
                continue;
            }

            if (itemPos - _itemLength / 2.0f > (_listLength) / 2.0f)
            {
                continue;
            }

            retList.Add(index, itemPos);
        }

        return retList;
    }

    private int GetCenterIndex()
    {
        // Page whose slot is nearest the current offset. It can fall outside 0.._indexCount-1
        // while overscrolled.
        return Mathf.RoundToInt(_scrollPoint / _itemLength);
    }
}
