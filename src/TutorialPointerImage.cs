/*
 * Shows a looping tutorial pointer at a world position. The first child pulses outward while
 * fading, and the second child is turned toward an offset and bounces to it and back. Hide turns
 * the canvas off.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class TutorialPointerImage : MonoBehaviour {

    Vector3 _centerPos = Vector3.zero;
    Vector3 _jumpPos = Vector3.zero;

    public void SetTarget(Vector3 centerPos, Vector3 jumpPos, bool isReverse = false)
    {
        // Repeating the same target returns early so running tweens are not restarted. Hide clears
        // the stored pair, so the next call always restarts.
        if ( _centerPos == centerPos && _jumpPos == jumpPos)
        {
            return;
        }

        GetComponent<Canvas>().enabled = true;

        _centerPos = centerPos;
        _jumpPos = jumpPos;

        transform.position = centerPos;

        transform.GetChild(0).localScale = Vector3.one;
        // Killing existing tweens before each new one stops earlier loops from stacking on the
        // same child.
        transform.GetChild(0).DOKill();
        transform.GetChild(0).DOScale(2, 1).SetLoops(-1).SetEase(Ease.OutQuad);

        transform.GetChild(0).GetComponent<Image>().color = Color.white;
        transform.GetChild(0).GetComponent<Image>().DOKill();
        transform.GetChild(0).GetComponent<Image>().DOFade(0, 1).SetLoops(-1).SetEase(Ease.OutQuad);

        if (!isReverse)
        {
            transform.GetChild(1).eulerAngles = new Vector3(0, 0, Mathf.Atan2(jumpPos.y, jumpPos.x) * 180 / Mathf.PI + 90 - 31.0f);
            transform.GetChild(1).localScale = Vector3.one;
        }
        else
        {
            transform.GetChild(1).eulerAngles = new Vector3(0, 0, (Mathf.Atan2(jumpPos.y, jumpPos.x) * 180 / Mathf.PI + 90 - 31.0f) * -1);
            // Reverse mirrors the second child with a negated angle and flipped Y scale.
            transform.GetChild(1).localScale = new Vector3(1, -1, 1);
        }
        transform.GetChild(1).localPosition = Vector3.zero;
        transform.GetChild(1).DOKill();
        transform.GetChild(1).DOLocalMove(jumpPos, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutQuad);

    }

    public void Hide()
    {
        GetComponent<Canvas>().enabled = false;

        _centerPos = Vector3.zero;
        _jumpPos = Vector3.zero;
    }
}
