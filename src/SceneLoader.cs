/*
 * Loads scenes asynchronously in a coroutine while a loading popup shows and game time is frozen.
 * Afterwards it hands stage setup to GameScene, or reports a multiplayer return when going back to
 * the main scene. The option dictionary carries extra data to both of these steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoSingleton<SceneLoader>
{
    public SceneLoader()
    {
        
    }

    public void SceneLoad(string path, int sceneNumber = 0, GameMode gm = GameMode.GM_STAGE, bool delay = false, System.Collections.Generic.Dictionary<string, object> option = null)
    {
        AudioManager.Instance.StopSFXAll();

        StartCoroutine(LoadAsynchronously(path, sceneNumber, gm, delay, option));
    }

    IEnumerator LoadAsynchronously(string path, int sceneIndex, GameMode gm = GameMode.GM_STAGE, bool delay = false, System.Collections.Generic.Dictionary<string, object> option = null)
    {
        if(delay)
        {
            // A realtime wait, so it still runs while timeScale is 0.
            yield return new WaitForSecondsRealtime(Consts.MetaInfo.adsFullSceneChangeDelayTime);
        }
        AsyncOperation operation = SceneManager.LoadSceneAsync(path);

        UIManager.Instance.Show<LoadingPopup>();
        Time.timeScale = 0f;

        while (!operation.isDone) {

            // Activation is held back until progress passes 0.8. Unity stops progress at 0.9 while
            // activation is off, so this lets the load finish.
            operation.allowSceneActivation = operation.progress > .8;

            yield return null;
        }

        Time.timeScale = 1f;

        if (path.CompareTo(GameScene.GetScenePath()) == 0) 
        {
            StartCoroutine(GameObject.Find("UIRoot").GetComponent<GameScene>().SetStage( gm, sceneIndex, option));
        }

        // The "isMulti" entry must hold a bool, since it is cast directly.
        if( path.CompareTo(MainScene.GetScenePath()) == 0 && option != null && option.ContainsKey("isMulti") && (bool)option["isMulti"] )
        {
            AdaptManager.Instance.SendMultiplay();
        }
    }
}
