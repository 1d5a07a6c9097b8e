/*
 * UI helpers: click sounds through AudioManager, a press bounce tweened with DOTween, and loading
 * an image file into an Image.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public static class Utils
{
    public static void PlayClickSound(string path)
    {
        MonoSingleton<AudioManager>.Instance.PlaySFX(path);
    }

    public static void PlayClickAction(this Transform target)
    {
        // Stops a running bounce and resets scale so rapid taps start from 1. The tween goes 1 to
        // 0.9 and back over 0.1 s on unscaled time.
        target.DOKill();
        target.localScale = Vector3.one;
        target.DOScale(0.9f, 0.05f).SetLoops(2, LoopType.Yoyo).SetUpdate(true);
    }

    public static void loadTextureFromFile(ref Image image, string path)
    {
        // A 2x2 placeholder; LoadImage resizes it to the file's size.
        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(System.IO.File.ReadAllBytes(path));
        image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }
}
