/*
 * Keeps a stack of open views under the UIRoot object. Show gets the view name from T's static
 * GetViewName, then either reactivates an inactive child of that name or instantiates the prefab.
 * It pushes the view and calls Initialize. Hide removes the latest entry with that name and
 * deactivates or destroys it. IsTopView and the Escape handler in Update first drop destroyed
 * views, then act on the top entry.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class UIManager : MonoSingleton<UIManager>
{
    private List<ViewBase> _viewStack = new List<ViewBase>();

    public Transform uiRootTransform
    {
        // Looked up on every access; with no active object named UIRoot, Find gives null and this
        // throws.
        get { return GameObject.Find("UIRoot").transform; }
    }

    public List<ViewBase> Views
    {
        get { return _viewStack; }
    }

    public T Show<T>() where T : ViewBase
    {
        return Show<T>(new Dictionary<string, object>());
    }

    public T Show<T>(Dictionary<string, object> options) where T : ViewBase
    {
        // For example, Show<ShopPopup>() gives "ShopPopup"; a type without a public static
        // GetViewName makes GetMethod return null and Invoke throw.
        string viewName = (string)typeof(T).GetMethod("GetViewName", BindingFlags.Public | BindingFlags.Static).Invoke(null, null);

        GameObject obj = null;
        foreach (Transform child in uiRootTransform)
        {
            // Only an inactive copy is reused, so showing a view that is already open instantiates
            // a second copy.
            if (child.name == viewName && !child.gameObject.activeSelf)
            {
                obj = child.gameObject;
                obj.SetActive(true);
                break;
            }
        }

        if (obj == null)
        {
            obj = Instantiate(ResourceManager.Instance.Load("Prefabs/UI/" + viewName) as GameObject, uiRootTransform);
            // Instantiate appends "(Clone)" to the name, so it is reset for the name lookup above.
            obj.name = viewName;
        }

        T view = obj.GetComponent<T>();
        view._viewName = viewName;
        // Pushed before Initialize, so IsTopView already holds for this view during Initialize.
        _viewStack.Add(view);
        view.Initialize(options != null ? options : new Dictionary<string, object>());

        return view;
    }

    public void Hide(string viewName)
    {
        Hide(viewName, false);
    }

    public void Hide(string viewName, bool isDestroy)
    {
        // Takes the latest entry with that name, which may not be the top; an unknown name does
        // nothing.
        int index = _viewStack.FindLastIndex(view => view != null && view._viewName == viewName);
        if (index < 0)
        {
            return;
        }

        ViewBase target = _viewStack[index];
        _viewStack.RemoveAt(index);

        if (isDestroy)
        {
            Destroy(target.gameObject);
        }
        else
        {
            target.gameObject.SetActive(false);
        }
    }

    public bool IsTopView(string viewName)
    {
        // Destroyed views compare equal to null under Unity's equality and are pruned here.
        _viewStack.RemoveAll(view => view == null);
        return _viewStack.Count > 0 && _viewStack[_viewStack.Count - 1]._viewName == viewName;
    }

    public T GetView<T>() where T : ViewBase
    {
        return (T)_viewStack.FindLast(view => view != null && view is T);
    }

    public void Cleanse()
    {
        // Empties the stack only; the view objects stay as they are.
        _viewStack.Clear();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            _viewStack.RemoveAll(view => view == null);
            if (_viewStack.Count > 0)
            {
                // Only the top view receives the back key.
                _viewStack[_viewStack.Count - 1].BackKeyAction();
            }
        }
    }
}
