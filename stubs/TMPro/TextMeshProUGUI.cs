// Stand-in for outside code: TMPro.TextMeshProUGUI of the TextMesh Pro package: a UI Graphic that shows a
// string with the material of its font. Nothing is drawn.
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : Graphic
    {
        public string text { get; set; } = "";
    }
}
