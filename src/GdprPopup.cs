/*
 * A two-page consent popup view that always resets to the first page when enabled; one button
 * moves to the second page. Agreeing records consent through GdprManager and hides the view, while
 * disagreeing records refusal and quits the app. The back key also hides the view, and the detail
 * button hands off to GdprManager.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GdprPopup : ViewBase
{
    [SerializeField] private GameObject _firstPage;
    [SerializeField] private GameObject _secondPage;

    public static string GetViewName()
    {
        return "GdprPopup";
    }

    private void OnEnable()
    {
        _firstPage.SetActive(true);
        _secondPage.SetActive(false);
    }

    public void setAgree()
    {
        GdprManager.Instance.setAgree();
        MonoSingleton<UIManager>.Instance.Hide(GdprPopup.GetViewName(), false);
    }

    public void setDisagree()
    {
        GdprManager.Instance.setDisAgree();
        Application.Quit();
    }

    public void viewDetail()
    {
        GdprManager.Instance.goDetailView();
    }

    public void viewSeconePage()
    {
        _firstPage.SetActive(false);
        _secondPage.SetActive(true);
    }

    public override void BackKeyAction()
    {
        base.BackKeyAction();
        MonoSingleton<UIManager>.Instance.Hide(GdprPopup.GetViewName(), false);
    }
}
