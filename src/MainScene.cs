/*
 * Scene controller for the main scene: on start it destroys every child of its own object, resets
 * the UI through UIManager.Cleanse and shows MainView.
 */
using UnityEngine;

public class MainScene : MonoBehaviour
{
    public static string GetScenePath()
    {
        return "Scene/Main";
    }
    public MainScene()
    {
    }

    // Use this for initialization
    void Start()
    {
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(transform.GetChild(i).gameObject);
        }
        MonoSingleton<UIManager>.Instance.Cleanse();
        MonoSingleton<UIManager>.Instance.Show<MainView>();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
