// Stand-in for UnityEngine.UI (not Unity's UI): widget state only; CrossFadeAlpha fades the colour's alpha frame by frame.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        float fadeFrom, fadeTo, fadeStart, fadeDuration = -1;
        public Color color { get; set; } = Color.white;

        /// <summary>
        /// ignoreTimeScale is ignored and color.a itself is changed; Unity fades the
        /// CanvasRenderer's alpha and leaves color as it was.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            fadeFrom = color.a;
            fadeTo = alpha;
            fadeStart = Time.time;
            fadeDuration = duration;
            Update();
        }

        void Update()
        {
            if (fadeDuration < 0) return;
            float t = fadeDuration <= 0 ? 1 : Mathf.Clamp01((Time.time - fadeStart) / fadeDuration);
            color = new Color(color.r, color.g, color.b, Mathf.Lerp(fadeFrom, fadeTo, t));
            if (t >= 1) fadeDuration = -1;
        }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Button : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class ScrollRect : MonoBehaviour
    {
        public Vector2 normalizedPosition { get; set; }
    }
}
