public class GameCenterPopup : ViewBase
{
    public static string GetViewName() { return "GameCenterPopup"; }
    public override void Initialize(System.Collections.Generic.Dictionary<string, object> options) { throw new System.NotImplementedException("issue 3"); }
}
