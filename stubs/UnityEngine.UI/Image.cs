// Stand-in for outside code: UnityEngine.UI.Image of Unity's UI package: a Graphic that shows a sprite.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        float m_FillAmount = 1f;

        public Sprite sprite { get; set; }

        /// <summary>Kept within 0 to 1, as the engine clamps it.</summary>
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }
}
