public class GaragePopup : ViewBase
{
    public static string GetViewName() { return "GaragePopup"; }
    public override void Initialize(System.Collections.Generic.Dictionary<string, object> options) { throw new System.NotImplementedException("issue 3"); }
}
