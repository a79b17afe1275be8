/*
 * Handles one clickable level node. The first click selects it, deselecting the previous node
 * through the shared static SelectedLevel, and Update glides the arrow toward it. A second click
 * on an unlocked node reports a menu path, records the Orion start and asks LevelSelectionManager
 * to load the level, once per node. SetText shows a score percentage that fades in after a delay.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;

public class LevelSelection : MonoBehaviour
{
    #region REFERENCES
	public string LevelToLoad;
	public bool Unlock;
	public AudioSource MyAudioSource;
    private bool _clickOnce;
	#endregion
	#region Variables

	[SerializeField]
	public bool Selected = false;

	/// <summary>
	/// Shared by all nodes, so only one is selected at a time.
	/// </summary>
	public static LevelSelection SelectedLevel;
	public Transform Arrow;
	public Text LevelText;
	#endregion

	// Use this for initialization
	public void Start ()
	{
		// The label and its background start invisible until WaitAndSetText fades them in.
		LevelText.GetComponent<CanvasRenderer> ().SetAlpha (0);
        LevelText.transform.parent.GetComponent<CanvasRenderer>().SetAlpha(0);
	}
	// Update is called once per frame
	public void Update ()
	{
		if (Selected)
		{
			// Moves 20% of the remaining distance each frame, so the arrow slows as it arrives.
			Arrow.position = Vector3.Lerp (Arrow.position, this.transform.position, 0.2f);
		}
	}

	void OnMouseDown ()
	{
		if (Selected == false)
		{
			if (SelectedLevel)
				SelectedLevel.Selected = false;
			SelectedLevel = this;
			Selected = true;
		}
		else if (Unlock && !_clickOnce)
		{
            // Cuts three characters from each end. Assuming Helper.Reverse reverses its input,
            // "01_Orion_01" becomes "Orion_01", then "10_noirO", then "noirO", then "Orion".
            string worldName = LevelToLoad;
            worldName = worldName.Remove(0, 3);
            worldName = Helper.Reverse(worldName);
            worldName = worldName.Remove(0, 3);
            worldName = Helper.Reverse(worldName);
            if (FirebaseEvents.Instance != null)
                FirebaseEvents.Instance.GoToMenu("/spelen/wereld/" + worldName.ToLower() + "/" + Helper.GetNumbers(LevelToLoad).Remove(0, 2));
            if (LevelToLoad == "01_Orion_01" && !PlayerPrefs.HasKey("OrionStarted"))
            {
                PlayerPrefs.SetInt("OrionStarted", 1);
            }
            LoadLevel(LevelToLoad);
            // Blocks repeated load requests from further clicks.
            _clickOnce = true;
		}
	}

	#region LOAD LEVEL
	void LoadLevel (string levelToLoad)
	{
		// Loads only while the manager's InputStack is at most 1.
		if (LevelSelectionManager.INSTANCE.InputStack <= 1 && Unlock)
		{
			LevelSelectionManager.INSTANCE.LoadScene(levelToLoad);
		}
	}
	#endregion

	public void SetText (string text)
	{
		// A score of "0" shows no label.
		if (text != "0")
			StartCoroutine (WaitAndSetText (text + "%"));
	}

	IEnumerator WaitAndSetText (string text)
	{
		// The background starts fading in after 2 s and the text after 3 s, each over 1 s.
		yield return new WaitForSeconds (2);
		LevelText.transform.parent.gameObject.SetActive (true);
        LevelText.transform.parent.GetComponent<Image>().CrossFadeAlpha(1, 1, true);
        yield return new WaitForSeconds(1);
		LevelText.text = text;
		LevelText.CrossFadeAlpha (1, 1, true);
	}
}
