/*
 * Gives pressed feedback through mouse events: pressing tints the button image with its pressed
 * colour and turns on the text glow keyword, while releasing restores white, removes the glow and
 * asks ColorSelector for a random colour.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RandomColor : MonoBehaviour
{
    public CircleRotation ColorSelector = null;

    private Button _button = null;

    public TextMeshProUGUI RandomText = null;

    void Start()
    {
        _button = GetComponent<Button>();

        RandomText.materialForRendering.DisableKeyword("GLOW_ON");
    }

    void Update()
    {
        
    }

    private void OnMouseDown()
    {
        _button.image.color = _button.colors.pressedColor;

        RandomText.materialForRendering.EnableKeyword("GLOW_ON");
    }

    private void OnMouseUp()
    {
        _button.image.color = Color.white;

        RandomText.materialForRendering.DisableKeyword("GLOW_ON");

        ColorSelector.SelectRandomColor();
    }
}
