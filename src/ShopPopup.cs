public class ShopPopup : ViewBase
{
    public static string GetViewName() { return "ShopPopup"; }
    public override void Initialize(System.Collections.Generic.Dictionary<string, object> options) { throw new System.NotImplementedException("issue 3"); }
}
