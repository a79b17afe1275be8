/*
 * Drives the play menu's three states: the home view with score, rank and greeting, the character
 * view and the world-select view. Start fills the labels from DataManager, wires the back and save
 * buttons to GoToPlayMenu and puts every world cube and info button into its inactive state. The
 * public Go and Back methods toggle buttons, colliders and fades, move the Players and Ranks
 * panels and run at most one ScalePlanet coroutine, tracked in _planetScale. Each transition first
 * runs SwitchInteractable, which blocks the whole CanvasGroup for a moment so a second click
 * cannot start an overlapping transition.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayMenu : MonoBehaviour
{
	/// <summary>
	/// Multiplies the lerp factor in ScalePlanet; at 2 each frame closes twice as much of the
	/// remaining gap as at 1.
	/// </summary>
	public float PlanetScaleSpeed = 1f;
	public Image RankImage;
	/// <summary>
	/// SetRankImage indexes this 0 to 9, one sprite per rank in enum order, so it needs at least
	/// ten entries.
	/// </summary>
	public Sprite[] _rankImages;

	public TextMeshProUGUI RankNumber;
	public TextMeshProUGUI ScoreNumber;
	public TextMeshProUGUI Score;
	public TextMeshProUGUI Rank;
	public TextMeshProUGUI RankName;
	public TextMeshProUGUI PlayerName;
	public Image Lens;

	public Transform WorldSelect = null;
	public GameObject BackToMainMenu = null;
	public GameObject BackToPlayMenu = null;

	public Button CharacterButton;
	public TargetPosition Players;
	public TargetPosition Ranks;
	public GameObject PlanetBack;

	public WorldSelectBehavior World;
	public GameObject[] WorldCube;

	public Button WorldButton;
	public Button ScorebordButton;
	public Button ScorebordPlayMenuButton;

	public GameObject[] WorldInfoButtons;

	public Button SaveTextButton;

	private CanvasGroup _canvasGroup = null;
	/// <summary>
	/// Handle of the running ScalePlanet coroutine, or null when none runs; callers stop it before
	/// starting another so two coroutines never write WorldSelect.localScale at once.
	/// </summary>
	private Coroutine _planetScale = null;

	public static bool ShowTuto = false;

	private void Start()
	{
		ScoreNumber.text = DataManager.INSTANCE.GetScore().ToString();

		PlayerName.text = "Welkom " + DataManager.INSTANCE.GetPlayerName();

		RankName.text = Helper.AddSpacesToSentence(DataManager.INSTANCE.GetPlayerRank().ToString());
		SetRankImage();

		BackToPlayMenu.SetActive(false);
		BackToMainMenu.SetActive(true);
		// The listener goes on the Button of the second child, so that button must stay at child
		// index 1 of BackToPlayMenu.
		BackToPlayMenu.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(GoToPlayMenu);

		SaveTextButton.onClick.AddListener(GoToPlayMenu);

		// Players can only be spun in the character view; GoToCharacter turns rotation on and
		// GoToPlayMenu turns it off again.
		Players.transform.GetComponent<PlayerRotation>().CanRotate = false;

		// Only cubes with a WorldSelection refresh their lock state, but the next loop reads a
		// Collider from every cube, so each one needs a Collider.
		for (int i = 0; i < WorldCube.Length; i++)
		{
			if (WorldCube[i].GetComponent<WorldSelection>())
			{
				WorldCube[i].GetComponent<WorldSelection>().CheckUnlock();
			}
		}

		for (int j = 0; j < WorldCube.Length; j++)
		{
			WorldCube[j].GetComponent<Collider>().enabled = false;
		}

		WorldButton.GetComponent<Collider2D>().enabled = true;

		for (int j = 0; j < WorldInfoButtons.Length; j++)
		{
			WorldInfoButtons[j].SetActive(false);
		}

		// Cached last, so SwitchInteractable, which reads this field, needs Start to have run
		// first.
		_canvasGroup = GetComponent<CanvasGroup>();
	}

	public void GoToPlay()
	{
		StartCoroutine(SwitchInteractable());

		// On any start but the first, the scoreboard button stays off until EnableScoreboardButton
		// turns it back on.
		if (!MainMenuManager.INSTANCE.IsFirstStart)
		{
			ScorebordPlayMenuButton.interactable = false;
		}
	}

	public void SetInteractable(float time)
	{
		StartCoroutine(SwitchInteractable(time));
	}

	public void GoToCharacter()
	{
		StartCoroutine(SwitchInteractable());

		ScorebordPlayMenuButton.interactable = false;
		CharacterButton.interactable = false;

		// Fades eight home-view elements out over 0.2 seconds; GoToPlayMenu fades the same eight
		// back in over 0.8 seconds.
		RankImage.CrossFadeAlpha(0f, 0.2f, false);
		RankNumber.CrossFadeAlpha(0f, 0.2f, false);
		RankName.CrossFadeAlpha(0f, 0.2f, false);

		Rank.CrossFadeAlpha(0f, 0.2f, false);
		Score.CrossFadeAlpha(0f, 0.2f, false);
		ScoreNumber.CrossFadeAlpha(0f, 0.2f, false);

		Lens.CrossFadeAlpha(0f, 0.2f, false);
		PlayerName.CrossFadeAlpha(0f, 0.2f, false);

		BackToPlayMenu.SetActive(true);
		BackToMainMenu.SetActive(false);
		PlanetBack.SetActive(false);

		Players.transform.GetComponent<PlayerRotation>().CanRotate = true;

		if (FirebaseEvents.Instance != null)
		{
			FirebaseEvents.Instance.GoToMenu("/spelen/karakter");
		}
	}

	private IEnumerator SwitchInteractable(float time = 0.6f)
	{
		// If two calls overlap, the earlier one re-enables input when its own wait ends, before
		// the later one finishes.
		_canvasGroup.interactable = false;

		yield return new WaitForSeconds(time);

		_canvasGroup.interactable = true;
	}

	public void GoToWorldSelect()
	{
		StartCoroutine(SwitchInteractable());

		ScorebordPlayMenuButton.interactable = false;

		for (int i = 0; i < WorldInfoButtons.Length; i++)
		{
			WorldInfoButtons[i].SetActive(true);
		}

		// Both the 2D collider and the interactable flag are turned off so the world button cannot
		// fire again while world select is open; BackFromWorldSelect restores both.
		WorldButton.GetComponent<Collider2D>().enabled = false;
		WorldButton.interactable = false;

		if (_planetScale != null)
		{
			StopCoroutine(_planetScale);
			_planetScale = null;
		}

		CharacterButton.interactable = false;
		// Grows the planet toward a uniform scale of 650; BackFromWorldSelect shrinks it back to
		// 500.
		_planetScale = StartCoroutine(ScalePlanet(650));

		// Players move right to x 1457 and the rank panel leaves to x -1000; on the way back
		// players return to x 557 and only the rank panel's Y is set.
		Players.SetTarget(new Vector2(1457f, -330f), TargetPosition.TargetReachedAction.Nothing, 0f);
		Ranks.SetTarget(new Vector2(-1000f, -117f), TargetPosition.TargetReachedAction.Nothing, 0f);

		PlayerName.CrossFadeAlpha(0f, 0.1f, false);
		PlanetBack.SetActive(true);

		BackToPlayMenu.SetActive(false);
		BackToMainMenu.SetActive(false);

		for (int j = 0; j < WorldCube.Length; j++)
		{
			WorldCube[j].GetComponent<Collider>().enabled = true;
		}

		GetComponent<Animator>().SetTrigger("TriggerIn");

		if (FirebaseEvents.Instance != null)
		{
			FirebaseEvents.Instance.GoToMenu("/spelen/wereld");
		}
	}

	public void BackFromWorldSelect()
	{
		StartCoroutine(SwitchInteractable());

		for (int j = 0; j < WorldCube.Length; j++)
		{
			WorldCube[j].GetComponent<Collider>().enabled = false;
		}

		GetComponent<Animator>().SetTrigger("TriggerOut");

		if (_planetScale != null)
		{
			StopCoroutine(_planetScale);
			_planetScale = null;
		}
		_planetScale = StartCoroutine(ScalePlanet(500));

		Players.SetTarget(new Vector2(557f, -330f), TargetPosition.TargetReachedAction.Nothing, 0f);
		Ranks.SetTargetY(-117f);

		PlayerName.CrossFadeAlpha(1f, 0.8f, false);
		PlanetBack.SetActive(false);

		BackToPlayMenu.SetActive(false);
		BackToMainMenu.SetActive(true);

		// Both buttons go off now and come back after 2 seconds, while the return animation plays.
		StartCoroutine(WaitAndEnableButton(BackToMainMenu.transform.GetChild(1).GetComponent<Button>(), 2f));
		StartCoroutine(WaitAndEnableButton(ScorebordPlayMenuButton, 2f));

		CharacterButton.interactable = true;
		WorldButton.interactable = true;

		WorldButton.GetComponent<Collider2D>().enabled = true;

		for (int i = 0; i < WorldInfoButtons.Length; i++)
		{
			WorldInfoButtons[i].SetActive(false);
		}
	}

	public void EnableScoreboardButton()
	{
		// The scoreboard button waits 1 second on the first start and 2 seconds otherwise.
		if (!MainMenuManager.INSTANCE.IsFirstStart)
		{
			StartCoroutine(WaitAndEnableButton(ScorebordPlayMenuButton, 2f));
		}
		else
		{
			StartCoroutine(WaitAndEnableButton(ScorebordPlayMenuButton, 1f));
		}
	}

	public void ResetPlanetRotation()
	{
		WorldSelect.transform.localEulerAngles = new Vector3(0, -25, 0);
	}

	public void GoToScoreboard()
	{
		StartCoroutine(SwitchInteractable());

		// Simulates the main-menu back click, places ScoreBord at x -1920, then simulates the
		// scoreboard click; GameObject.Find only returns active objects, so ScoreBord must be
		// active here.
		BackToMainMenu.GetComponentInChildren<Button>().onClick.Invoke();

		GameObject.Find("ScoreBord").GetComponent<RectTransform>().anchoredPosition = new Vector2(-1920, 0);

		ScorebordButton.onClick.Invoke();
	}

	private void GoToPlayMenu()
	{
		StartCoroutine(SwitchInteractable());

		ResetPlanetRotation();
		RankImage.CrossFadeAlpha(1f, 0.8f, false);
		RankNumber.CrossFadeAlpha(1f, 0.8f, false);
		RankName.CrossFadeAlpha(1f, 0.8f, false);

		Rank.CrossFadeAlpha(1f, 0.8f, false);
		Score.CrossFadeAlpha(1f, 0.8f, false);
		ScoreNumber.CrossFadeAlpha(1f, 0.8f, false);

		Lens.CrossFadeAlpha(1f, 0.8f, false);
		PlayerName.CrossFadeAlpha(1f, 0.8f, false);

		BackToMainMenu.SetActive(true);
		BackToPlayMenu.SetActive(false);
		PlanetBack.SetActive(false);

		CharacterButton.interactable = true;

		Players.transform.GetComponent<PlayerRotation>().CanRotate = false;
	}

	private IEnumerator WaitAndEnableButton(Button button, float time)
	{
		// A second call on the same button while one waits lets the earlier one re-enable it
		// first.
		button.interactable = false;

		yield return new WaitForSeconds(time);

		button.interactable = true;
	}

	/// <summary>
	/// lerpSpeed starts at 0 and rises by Time.deltaTime per frame to 0.1, reached after 0.1
	/// seconds, so the scaling eases in. At 60 fps with PlanetScaleSpeed 1, each frame then closes
	/// about 0.1 × 0.0167 ≈ 0.17% of the gap. The loop ends once the scale is within 0.001 of the
	/// target.
	/// </summary>
	private IEnumerator ScalePlanet(float target)
	{
		float lerpSpeed = 0;

		while ((WorldSelect.localScale - Vector3.one * target).magnitude > 0.001f)
		{
			WorldSelect.localScale = Vector3.Lerp(WorldSelect.localScale, Vector3.one * target, lerpSpeed * Time.deltaTime * PlanetScaleSpeed);
			lerpSpeed = Mathf.MoveTowards(lerpSpeed, 0.1f, Time.deltaTime);

			yield return null;
		}

		// Cleared so a later transition does not try to stop a finished coroutine.
		this._planetScale = null;
	}

	private void SetRankImage()
	{
		// Each of the ten ranks sets sprite index i and the label "Rang i+1"; any other value
		// leaves both unchanged.
		switch (DataManager.INSTANCE.GetPlayerRank())
		{
			case PlayerDataSerializable.PlayerRank.Kadet:
				RankImage.sprite = _rankImages[0];
				RankNumber.text = "Rang 1";
				break;
			case PlayerDataSerializable.PlayerRank.AspirantLuitenant:
				RankImage.sprite = _rankImages[1];
				RankNumber.text = "Rang 2";
				break;
			case PlayerDataSerializable.PlayerRank.Luitenant:
				RankImage.sprite = _rankImages[2];
				RankNumber.text = "Rang 3";
				break;
			case PlayerDataSerializable.PlayerRank.LuitenantCommandant:
				RankImage.sprite = _rankImages[3];
				RankNumber.text = "Rang 4";
				break;
			case PlayerDataSerializable.PlayerRank.CombatriderKapitein:
				RankImage.sprite = _rankImages[4];
				RankNumber.text = "Rang 5";
				break;
			case PlayerDataSerializable.PlayerRank.GhostWingKapitein:
				RankImage.sprite = _rankImages[5];
				RankNumber.text = "Rang 6";
				break;
			case PlayerDataSerializable.PlayerRank.KapiteinVanDeOrde:
				RankImage.sprite = _rankImages[6];
				RankNumber.text = "Rang 7";
				break;
			case PlayerDataSerializable.PlayerRank.OrionCommander:
				RankImage.sprite = _rankImages[7];
				RankNumber.text = "Rang 8";
				break;
			case PlayerDataSerializable.PlayerRank.ViceAdmiraal:
				RankImage.sprite = _rankImages[8];
				RankNumber.text = "Rang 9";
				break;
			case PlayerDataSerializable.PlayerRank.OrionVlootAdmiraal:
				RankImage.sprite = _rankImages[9];
				RankNumber.text = "Rang 10";
				break;
			default:
				break;
		}
	}

	private IEnumerator ShowOrion()
	{
		yield return null;
	}
}
