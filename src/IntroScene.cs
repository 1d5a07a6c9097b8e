using UnityEngine;

public class IntroScene : MonoBehaviour
{
    public static string GetScenePath()
    {
        return "Scene/Intro";
    }
    public IntroScene()
    {
    }

    // Use this for initialization
    void Start()
    {
        MonoSingleton<MainManager>.Instance.Init();
        MonoSingleton<UIManager>.Instance.Cleanse();
        MonoSingleton<UIManager>.Instance.Show<IntroView>();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
