// Stand-in for outside code: the canvas side of Unity's UI in the engine module: Canvas, CanvasGroup,
// CanvasRenderer, Sprite and the legacy GUIText. Nothing is drawn; they keep the values the game sets.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }

    public class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class CanvasRenderer : Component
    {
        float alpha = 1f;

        public void SetAlpha(float alpha) { this.alpha = alpha; }
        public float GetAlpha() { return alpha; }
    }

    public class Sprite : Object
    {
    }

    public class GUIText : Behaviour
    {
        public string text { get; set; } = "";
    }
}
