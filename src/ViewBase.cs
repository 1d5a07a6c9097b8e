/*
 * Base for views in UIManager's stack; subclasses override its hooks, and their tap handlers
 * honour lockButton.
 */
using System.Collections.Generic;
using UnityEngine;

public class ViewBase : MonoBehaviour
{
    public string _viewName;
    public bool lockButton;

    protected virtual void SetChild()
    {
    }

    public virtual void Initialize(Dictionary<string, object> options)
    {
    }

    public virtual void BackKeyAction()
    {
    }
}
