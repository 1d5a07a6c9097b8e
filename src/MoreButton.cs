/*
 * One icon slot of the more-games screen. UIMoregames sets its images and the package id; a tap
 * opens that package's store page.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoreButton : MonoBehaviour
{
    public Image _imgShadow;
    public Image _imgIcon;
    public Image _imgGotIt;
    public string packageInfo;

    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(OnClickStore);
    }

    private void OnClickStore()
    {
        Utils.PlayClickSound("Sounds/SFX/Sn5");
        Application.OpenURL("market://details?id=" + packageInfo);
    }
}
