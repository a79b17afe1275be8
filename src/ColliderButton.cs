/*
 * Lets a UI Button be fired once through a 2D collider's mouse press: the Button starts disabled,
 * and the first press invokes its click handlers when interactable, then hands input back to the
 * Button.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColliderButton : MonoBehaviour
{
    private Button _button;
    private Sprite _buttonSprite;
    
	// Use this for initialization
	void Start ()
    {
        _button = GetComponent<Button>();
        _button.enabled = false;
        _buttonSprite = GetComponent<Image>().sprite;
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    void OnMouseDown()
    {
        if(_button.spriteState.pressedSprite != null && _button.interactable)
            _button.image.sprite = _button.spriteState.pressedSprite;

        if (_button.interactable)
        {
            if (_buttonSprite != null)
                _button.image.sprite = _buttonSprite;

            _button.onClick.Invoke();
        }

        // Disabling the collider and enabling the Button makes this path run only once; later
        // clicks go through the Button itself.
        GetComponent<Collider2D>().enabled = false;

        _button.enabled = true;
    }

    void OnMouseUpAsButton()
    {
    }
}
