// Stand-in for Unity's UI (UnityEngine.UI: Graphic, Image, Text, Selectable, Button, GridLayoutGroup) and the
// rendering components the scripts touch (Canvas, Camera, GL, Renderer, MeshRenderer). Nothing is drawn: they keep
// their state and compute what the scripts read (sizes, projection, screen-to-world points).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        Color _color = Color.white;
        public virtual Color color { get { return _color; } set { _color = value; } }
        public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public Texture mainTexture { get { return sprite != null ? sprite.texture : null; } }

        // The sprite's pixel size becomes the rect's size.
        public void SetNativeSize()
        {
            if (sprite == null || rectTransform == null) return;
            rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class Text : Graphic
    {
        public Text() { color = new Color(50f / 255f, 50f / 255f, 50f / 255f, 1f); }
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;

        // One line per '\n'-separated line (no wrapping), each fontSize * 1.15 high.
        public float preferredHeight
        {
            get { return string.IsNullOrEmpty(text) ? 0f : text.Split('\n').Length * fontSize * 1.15f; }
        }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
        // The target graphic: the Image on the same object.
        public Image image { get { return GetComponent<Image>(); } }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent _onClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return _onClick; } }

        // A click reaches onClick only on an active, enabled and interactable button, as in Unity.
        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable) onClick.Invoke();
        }
    }

    public class GridLayoutGroup : MonoBehaviour { }
}

namespace UnityEngine
{
    public class Canvas : Behaviour { }

    public static class GL
    {
        public static bool invertCulling { get; set; }
    }

    public class Renderer : Component
    {
        public Material material { get; set; }
    }

    public class MeshRenderer : Renderer { }

    // A perspective camera looking along its transform's forward axis over the whole screen.
    public class Camera : Behaviour
    {
        Matrix4x4? _projection;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;

        // Unity's OpenGL-style perspective matrix unless a script set its own.
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (_projection.HasValue) return _projection.Value;
                float c = 1f / MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2f), n = nearClipPlane, f = farClipPlane;
                return new Matrix4x4
                {
                    m00 = c * Screen.height / Screen.width, m11 = c,
                    m22 = -(f + n) / (f - n), m23 = -2f * f * n / (f - n), m32 = -1f,
                };
            }
            set { _projection = value; }
        }

        public void ResetProjectionMatrix() { _projection = null; }
        // The view always follows the transform here: there is no custom world-to-camera matrix to drop.
        public void ResetWorldToCameraMatrix() { }

        // Screen pixels (origin bottom-left) and a depth in world units in front of the camera to a world point.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float h = position.z * MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            float w = h * Screen.width / Screen.height;
            Vector3 local = new Vector3((position.x / Screen.width * 2f - 1f) * w, (position.y / Screen.height * 2f - 1f) * h, position.z);
            return transform.position + transform.rotation * local;
        }
    }
}
