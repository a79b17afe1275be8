// Stand-in for outside code: UnityEngine.UI.Graphic of Unity's UI package, the base of every UI element that
// draws. Nothing is drawn: it keeps its colour and material, and CrossFadeAlpha moves the alpha of its
// CanvasRenderer to the target over the duration, frame by frame.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(CanvasRenderer))]
    public class Graphic : Behaviour
    {
        Material m_Material = new Material();
        float fadeFrom, fadeTo, fadeDuration, fadeElapsed;
        bool fading, fadeIgnoreTimeScale;

        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>();

        /// <summary>The RectTransform of the element; null when its object was made with a plain Transform.</summary>
        public RectTransform rectTransform => transform as RectTransform;

        public Material materialForRendering => m_Material;

        /// <summary>Fades the CanvasRenderer's alpha from its current value to alpha over duration seconds.</summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            fading = false;
            if (canvasRenderer == null) return;
            if (duration <= 0f || !gameObject.activeInHierarchy)
            {
                canvasRenderer.SetAlpha(alpha);
                return;
            }
            fadeFrom = canvasRenderer.GetAlpha();
            fadeTo = alpha;
            fadeDuration = duration;
            fadeElapsed = 0f;
            fadeIgnoreTimeScale = ignoreTimeScale;
            fading = true;
        }

        internal override void EngineFrame()
        {
            if (!fading) return;
            if (canvasRenderer == null)
            {
                fading = false;
                return;
            }
            fadeElapsed += fadeIgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
            float t = Mathf.Clamp01(fadeElapsed / fadeDuration);
            canvasRenderer.SetAlpha(fadeFrom + (fadeTo - fadeFrom) * t);
            if (t >= 1f) fading = false;
        }
    }
}
