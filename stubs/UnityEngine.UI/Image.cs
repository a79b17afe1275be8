// Stand-in for outside code: UnityEngine.UI.Image of Unity's UI package: a Graphic that shows a sprite.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }
}
