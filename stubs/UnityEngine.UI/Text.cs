// Stand-in for outside code: UnityEngine.UI.Text of Unity's UI package: a Graphic that shows a string.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }
}
