/*
 * Adds a Text to its own object and writes frame time and FPS into it. The unscaled delta is
 * smoothed by moving a tenth of the way toward each new frame, so from 0.020 s a 0.030 s frame
 * gives 0.021 s.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSDisplayScript : MonoSingleton<FPSDisplayScript>
{
    private Text _lblFps;
    private float _deltaTime;

    public void Start()
    {
        if (_lblFps == null)
        {
            _lblFps = gameObject.AddComponent<Text>();
        }
    }

    void Update()
    {
        if (_lblFps == null || Time.unscaledDeltaTime <= 0)
        {
            return;
        }
        _deltaTime += (Time.unscaledDeltaTime - _deltaTime) * 0.1f;
        _lblFps.text = string.Format("{0:0.0} ms ({1:0.} fps)", _deltaTime * 1000f, 1f / _deltaTime);
    }
}
