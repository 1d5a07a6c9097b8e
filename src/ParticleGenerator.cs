/*
 * Keeps one particle prefab instance as a child while viewBase is the top UI view. It spawns a new
 * one whenever none exists, and only while the position is inside viewRect when that is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class ParticleGenerator : MonoBehaviour
{
    public GameObject particle;
    public ViewBase viewBase;
    public Rect viewRect = Rect.zero;
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (viewBase == null)
        {
            return;
        }
        if (particle == null)
        {
            return;
        }
        if (MonoSingleton<UIManager>.Instance.IsTopView(viewBase._viewName))
        {
            // Nothing here removes children; the next spawn waits until the current instance is
            // gone.
            if(transform.childCount < 1)
            {
                if (viewRect == Rect.zero ||
                    (viewRect != Rect.zero && viewRect.Contains(transform.position)))
                {
                    Instantiate(particle, transform);
                }
            }
        }
    }
}
