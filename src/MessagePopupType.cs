/// <summary>
/// Value of the "type" option for MessagePopup; both popups here use MP_TYPE_OK.
/// </summary>
public enum MessagePopupType
{
    MP_TYPE_OK,
    MP_TYPE_YESNO,
}
