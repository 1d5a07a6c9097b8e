/// <summary>
/// Four modes, valued 0 to 3 in declaration order by default.
/// </summary>
public enum GameMode
{
    GM_NORMAL,
    GM_STAGE,
    GM_CHALLENGE,
    GM_MULTI,
}
