using UnityEngine;
using UnityEngine.UI;

public class MoreButton : MonoBehaviour
{
    public Image _imgShadow;
    public Image _imgIcon;
    public Image _imgGotIt;
    public string packageInfo;
}
