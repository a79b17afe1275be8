using UnityEngine;
using UnityEngine.UI;

public class JalmetiaInfo : MonoBehaviour
{

	public string Url;

	public Button URLButton;

	// Use this for initialization
	void Start () {
		URLButton.onClick.AddListener(LoadURL);
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void LoadURL()
	{
		if (WebView.INSTANCE != null)
		{
			WebView.INSTANCE.UrlToOpen = Url;
			WebView.INSTANCE.SetVisible(true);
			WebView.INSTANCE.BackgroundInfo.SetActive(true);
		}
	}
}
