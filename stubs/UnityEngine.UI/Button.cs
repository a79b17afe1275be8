// Stand-in for outside code: UnityEngine.UI.Selectable, Button, ColorBlock and SpriteState of Unity's UI
// package. The EventSystem sends no pointer events here: a button is clicked when code invokes its onClick.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color pressedColor { get; set; }
    }

    [Serializable]
    public struct SpriteState
    {
        public Sprite pressedSprite { get; set; }
    }

    public class Selectable : Behaviour
    {
        Graphic m_TargetGraphic;

        public bool interactable { get; set; } = true;
        public ColorBlock colors { get; set; } = new ColorBlock { pressedColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 1f) };
        public SpriteState spriteState { get; set; }

        /// <summary>The Graphic the selectable tints or swaps; when none was set, the Graphic on its own object,
        /// as the editor sets it when the component is added.</summary>
        public Graphic targetGraphic
        {
            get { return m_TargetGraphic != null ? m_TargetGraphic : GetComponent<Graphic>(); }
            set { m_TargetGraphic = value; }
        }

        public Image image => targetGraphic as Image;
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }
}
