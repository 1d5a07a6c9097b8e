public class GameOptionPopup : ViewBase
{
    public static string GetViewName() { return "GameOptionPopup"; }
    public override void Initialize(System.Collections.Generic.Dictionary<string, object> options) { throw new System.NotImplementedException("issue 3"); }
}
