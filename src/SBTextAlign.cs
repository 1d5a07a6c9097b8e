/*
 * Scrolls a long list of texts by showing three labels at a time and moving this object's vertical
 * anchored position. When the position passes a threshold, the window of texts moves by one and
 * the labels are laid out again. Pointer callbacks and raw mouse input set the drag flag, and
 * OnDrag moves the content and stores the last delta. The refreshScroll coroutine, started on
 * enable, handles inertia, spring-back at both ends, shifting the window and clamping on every
 * frame. The texts array needs at least as many entries as there are labels.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[ExecuteInEditMode]
public class SBTextAlign : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    [SerializeField] bool _isSpring = true;
    [SerializeField] float _springValue = 50.0f;

    /// <summary>
    /// Set when the content is pulled past an end with spring on; while out of bounds the pull is
    /// renewed every frame, and the flag clears once the limit is reached and the position is
    /// snapped to it.
    /// </summary>
    bool _isSpringBackZero = false;
    bool _isSpringBackMax = false;

    RectTransform _content = null;
    [SerializeField] RectTransform _viewPort = null;
    [SerializeField] RectTransform[] _txtLabels = new RectTransform[3];
    RectTransform _rectTransform = null;

    [SerializeField, TextArea]  string[] _texts = null;
    bool _isDrag = false;
    /// <summary>
    /// _realIndex is the text shown in the first label; _applyIndex is the index the labels were
    /// last laid out for, and a difference between them triggers a relayout.
    /// </summary>
    int _applyIndex = 0;
    int _realIndex = 0;
    int _maxIndex = 0;
    float _deltaValue = 0f;
    const float SCROLL_SHIFT_OFFSET = 50.0f;

    RectTransform rectTransform
    {
        get
        {
            if (_rectTransform == null)
            {
                _rectTransform = GetComponent<RectTransform>();
            }

            return _rectTransform;
        }
    }

    void OnEnable()
    {
        _content = GetComponent<RectTransform>();
        // Highest first-label index that still fills all three labels; for example, 10 texts give
        // 7.
        _maxIndex = _texts.Length - 3;
        StartCoroutine(refreshScroll());
    }

    void resetTextBox()
    {
        Vector2 pos = Vector2.zero;

        // Stacks the labels top-down, each sized to its text's preferred height, and sets the
        // content height to their total.
        for (int i = 0; i < _txtLabels.Length; i++)
        {
            _txtLabels[i].anchoredPosition = pos;
            _txtLabels[i].GetComponent<Text>().text = _texts[_realIndex + i];
            _txtLabels[i].sizeDelta = new Vector2(0, _txtLabels[i].GetComponent<Text>().preferredHeight);
            pos.y -= _txtLabels[i].GetComponent<Text>().preferredHeight;
        }

        _content.sizeDelta = new Vector2(pos.x, -pos.y);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        _isDrag = true;
        _deltaValue = 0f;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        _isDrag = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Dragging moves the content directly, and the coroutine reads the new position on the
        // next frame; the last delta is kept as the release speed.
        rectTransform.anchoredPosition += new Vector2(0f, eventData.delta.y);
        _deltaValue = eventData.delta.y;
    }

    IEnumerator refreshScroll()
    {
        yield return new WaitForSeconds(0.1f);
        resetTextBox();
        yield return null;

        float scrollPosY = rectTransform.anchoredPosition.y;

        while (true)
        {
            scrollPosY = rectTransform.anchoredPosition.y;

            // Global mouse checks catch presses anywhere, not only on this object, so any press
            // stops the inertia.
            if (Input.GetMouseButtonDown(0))
            {
                _isDrag = true;
                _deltaValue = 0f;
            }
            else if (Input.GetMouseButtonUp(0))
            {
                _isDrag = false;
            }

            if (!_isDrag)
            {
                // After release the last drag delta keeps moving the content and decays by 2% per
                // frame, for example 10, then 9.8, then 9.604.
                scrollPosY += _deltaValue;
                _deltaValue *= 0.98f;
            }

            if (_isSpringBackZero && scrollPosY >= 0)
            {
                _isSpringBackZero = false;
                _deltaValue = 0f;
                scrollPosY = 0f;
            }

            if (_isSpringBackMax)
            {
                if (scrollPosY <= rectTransform.rect.height - _viewPort.rect.height)
                {
                    _isSpringBackMax = false;
                    _deltaValue = 0f;
                    scrollPosY = rectTransform.rect.height - _viewPort.rect.height;
                }
            }

            // Shift thresholds with a 50-unit margin. With label heights of 100 and 80, posTop is
            // 50 and posBottom is 230, so a position of 240 moves the window down one text and
            // drops the position by the first text's height to 140.
            float posTop = (_txtLabels[0].sizeDelta.y - SCROLL_SHIFT_OFFSET);
            float posBottom = (_txtLabels[0].sizeDelta.y + _txtLabels[1].sizeDelta.y + SCROLL_SHIFT_OFFSET);

            if (_realIndex < _maxIndex && scrollPosY > posBottom)
            {
                _realIndex++;
                scrollPosY -= _txtLabels[1].sizeDelta.y;
            }
            else if (_realIndex > 0 && scrollPosY < posTop)
            {
                _realIndex--;
                scrollPosY += _txtLabels[1].sizeDelta.y;
            }

            if(_realIndex < 0)
            {
                _realIndex = 0;
            }
            else if(_realIndex > _maxIndex)
            {
                _realIndex = _maxIndex;
            }

            // When the window has moved, the position is taken relative to the old threshold, the
            // labels are laid out again, and the position is re-based on the new threshold, so the
            // texts stay where they were on screen; one end-of-frame wait follows.
            if (_applyIndex != _realIndex)
            {
                if (_applyIndex > _realIndex)
                {
                    scrollPosY -= posBottom;
                }
                else
                {
                    scrollPosY -= posTop;
                }

                resetTextBox();

                float newTop = (_txtLabels[0].sizeDelta.y - SCROLL_SHIFT_OFFSET);
                float newBottom = (_txtLabels[0].sizeDelta.y + _txtLabels[1].sizeDelta.y + SCROLL_SHIFT_OFFSET);

                if (_applyIndex > _realIndex)
                {
                    scrollPosY += newBottom;
                }
                else
                {
                    scrollPosY += newTop;
                }

                _applyIndex = _realIndex;

                yield return new WaitForEndOfFrame();
            }

            // Past the top, spring mode replaces the inertia with a steady push of _springValue
            // per frame back toward zero; without spring the position is clamped at once.
            if (scrollPosY < 0f)
            {
                if (_isSpring)
                {
                    _isSpringBackZero = true;
                    _deltaValue = _springValue;
                }
                else
                {
                    scrollPosY = 0f;
                }
            }

            // Content taller than the viewport can scroll up to the height difference; shorter
            // content is pinned at zero.
            if (_viewPort.rect.height < rectTransform.rect.height)
            {
                if (scrollPosY > rectTransform.rect.height - _viewPort.rect.height)
                {
                    if (_isSpring)
                    {
                        _isSpringBackMax = true;
                        _deltaValue = -_springValue;
                    }
                    else
                    {
                        scrollPosY = rectTransform.rect.height - _viewPort.rect.height;
                    }
                }
            }
            else
            {
                if (scrollPosY > 0f)
                {
                    scrollPosY = 0f;
                }
            }

            rectTransform.anchoredPosition = new Vector2(0f, scrollPosY);
            yield return null;
        }
    }
}
