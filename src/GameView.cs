using System.Collections.Generic;
using UnityEngine;

public class GameView : ViewBase
{
    public static string GetViewName() { return "GameView"; }
    public void SetChild2() { throw new System.NotImplementedException("issue 5"); }
    public void Refresh() { throw new System.NotImplementedException("issue 5"); }
    public void RefreshMission(bool isIn, bool isChange) { throw new System.NotImplementedException("issue 5"); }
    public void AddCrashCount(Vector3 point) { throw new System.NotImplementedException("issue 5"); }
    public int GetCrashCount() { throw new System.NotImplementedException("issue 5"); }
    public void GetItem(ItemObject.ItemType type, int index) { throw new System.NotImplementedException("issue 5"); }
}
