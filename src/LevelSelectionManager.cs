/*
 * Drives a world's level-selection scene. Start creates DataManager if absent, or else runs the
 * Tisti tutorial check, and registers the singleton. It then sets the camera mode, unlocks and
 * colours the six level nodes from saved progress, and labels each unlocked node with its score as
 * a percentage of maxScores. It also pairs the spawn points and starts the intro fade. When a
 * level is newly unlocked, MaterialLerp clears that flag, unlocks the nodes and, after one second,
 * spawns the player at the previous pair. Nodes call back through INSTANCE.LoadScene, which fades
 * the unloading canvas in and loads the scene one second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vuforia;

public class LevelSelectionManager : MonoBehaviour {

	public CanvasGroup LoadingCanvas;
	public CanvasGroup UnLoadingCanvas;
	public Camera ARCamera;
	public Camera MainCamera;

	public PlayerDataSerializable.WorldsName WorldSelected;
	public List<MeshRenderer> Selections;

	public Material UnlockMat;
	public Material LockedMat;
	public TargetPosition Button;

	public GameObject ImageTarget;
	public GameObject PlayerMalePrefab;
	public GameObject PlayerFemalePrefab;
	public Material MaleMaterial;
	public Material FemaleMaterial;
	public List<Transform> PlayerSpawnList;
	/// <summary>
	/// Consecutive PlayerSpawnList entries form pairs: entries 0 and 1 make pair 0 (spawn point,
	/// next-level point), entries 2 and 3 make pair 1, and so on.
	/// </summary>
	private List<List<Transform>> _playerSpawn;

	/// <summary>
	/// Read by LevelSelection.LoadLevel, which loads only while this is at most 1.
	/// </summary>
	public float InputStack { get; set; }

	public DialogueBehavior Tuto;
	public DialogueManager ManagerDialogue;

	private Image _fadeOutImageStart;
	private Image _fadeOutImageUnloading;

	/// <summary>
	/// Indexed by world * MAX_LEVELS + level; Kalambi level 3 reads maxScores[8].
	/// </summary>
	public int[] maxScores;
	private const int MAX_LEVELS = 6;

	public static LevelSelectionManager INSTANCE;
	// Use this for initialization
	void Start () {
		// Adds a fresh DataManager object; CheckDialogue runs only when one already existed.
		if (DataManager.INSTANCE == null)
		{
			GameObject DataGO = new GameObject("DataManager", typeof(DataManager));
		}
		else
		{
			CheckDialogue();
		}

		//Tuto
		if (PlayMenu.ShowTuto && Tuto != null)
		{
			SetCollider(false);
			Tuto.ShowDialogue(true);
			PlayMenu.ShowTuto = false;
		}

		// Destroy(this) removes only this component from a second manager, not its GameObject.
		if (INSTANCE)
			Destroy(this);
		else
			INSTANCE = this;

		SwitchAR ();

		//Lock and unlock Button
		int levelUnlocked = DataManager.INSTANCE.GetUnlockLevel(WorldSelected); //level unlockte

		// In this branch MaterialLerp does the unlocking, so no score labels are set.
		if (DataManager.INSTANCE.GetNewLevelUnlock(WorldSelected))
		{
			StartCoroutine(MaterialLerp(levelUnlocked));
			Selections[levelUnlocked - 1].GetComponent<LevelSelection>().Selected = true;
			LevelSelection.SelectedLevel = Selections[levelUnlocked - 1].GetComponent<LevelSelection>();
		}
		else
		{
			for (int i = 0; i < levelUnlocked; i++)
			{
				Selections[i].GetComponent<LevelSelection>().Unlock = true;
				int worldIndex = 0;
				//SET WORLD AND NUMBER FOR RECUP SCORE ON DATAMANAGER
				string levelName = string.Empty;
				switch (WorldSelected)
				{
					case PlayerDataSerializable.WorldsName.Orion:
						levelName += "01_Orion_0";
						break;
					case PlayerDataSerializable.WorldsName.Kalambi:
						levelName += "02_Kalambi_0";
						worldIndex = 1;
						break;
					case PlayerDataSerializable.WorldsName.Tisti:
						levelName += "03_Tisti_0";
						worldIndex = 2;
						break;
				}
				// Tisti (2) level index 1 gives 6 * 2 + 1 = 13.
				worldIndex = (MAX_LEVELS * worldIndex) + i;
				// Appending one digit gives "01_Orion_03" for i = 2; this works because there are
				// at most six levels.
				levelName += (i + 1).ToString();
				float max = maxScores[worldIndex];
				// Capped at 100; a score of 450 against a max of 600 gives 75, shown as "75".
				float scorePercent = Mathf.Min(100, ((DataManager.INSTANCE.GetLevelScore(levelName) / max) * 100));
				Selections[i].GetComponent<LevelSelection>().SetText(scorePercent.ToString("F0"));
				Selections[i].material = UnlockMat;
			}
			// With levels still locked, it also runs MaterialLerp and selects the newest unlocked
			// node.
			if (levelUnlocked < MAX_LEVELS)
			{
				StartCoroutine(MaterialLerp(levelUnlocked));
				Selections[levelUnlocked - 1].GetComponent<LevelSelection>().Selected = true;
				LevelSelection.SelectedLevel = Selections[levelUnlocked - 1].GetComponent<LevelSelection>();
			}
		}
		// Locks the rest; Selections needs at least MAX_LEVELS entries.
		for (int i = levelUnlocked; i < MAX_LEVELS; i++)
		{
			Selections[i].GetComponent<LevelSelection>().Unlock = false;
			Selections[i].material = LockedMat;
		}
		
		// Child 0 of each canvas serves as its fade image.
		_fadeOutImageStart = LoadingCanvas.transform.GetChild(0).GetComponent<Image>();
		_fadeOutImageUnloading = UnLoadingCanvas.transform.GetChild(0).GetComponent<Image>();
		UnLoadingCanvas.gameObject.SetActive(false);

		_playerSpawn = new List<List<Transform>>();
		for (int i = 0; i < PlayerSpawnList.Count; i++)
		{
			if (i % 2 == 0)
				_playerSpawn.Add(new List<Transform>{PlayerSpawnList[i]});
			else
				_playerSpawn[_playerSpawn.Count - 1].Add(PlayerSpawnList[i]);
		}

		StartCoroutine(StartPanels());
	}
	
	// Update is called once per frame
	void Update () {

	}

	void OnEnable()
	{
	}
	void OnDisable()
	{
	}

	public void LoadScene(string sceneName)
	{
        // The image starts transparent and turns opaque over 1 s, matching the one-second wait in
        // LoadLevelCR.
        UnLoadingCanvas.gameObject.SetActive (true);
        UnLoadingCanvas.alpha = 1;
        _fadeOutImageUnloading.canvasRenderer.SetAlpha (0);
        _fadeOutImageUnloading.CrossFadeAlpha (1, 1, true);
		StartCoroutine(LoadLevelCR(sceneName));
	}

	public void SwitchAR()
	{
		// Toggles between AR and the main camera; fog is on only for the main camera, which is
		// also used when Vuforia is absent.
		if (VuforiaBehaviour.Instance != null)
		{
			if (VuforiaBehaviour.Instance.enabled)
			{
				VuforiaBehaviour.Instance.enabled = false;
				ARCamera.enabled = false;
				MainCamera.enabled = true;
				RenderSettings.fog = true;
			}
			else
			{
				VuforiaBehaviour.Instance.enabled = true;
				ARCamera.enabled = true;
				MainCamera.enabled = false;
				RenderSettings.fog = false;
			}
		}
		else
		{
			ARCamera.enabled = false;
			MainCamera.enabled = true;
			RenderSettings.fog = true;
		}
	}

	public void SetCollider(bool enabled)
	{
		for (int i = 0; i < Selections.Count; i++)
		{
			// Turned off so nodes ignore clicks while tutorial dialogue is shown.
			Selections[i].GetComponent<Collider>().enabled = enabled;
		}
	}

	void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{}

	void SpawnPlayer(Vector3 spawnPos, Vector3 nextLevelPos, Quaternion localRotation)
	{
		GameObject player = null;
		if(DataManager.INSTANCE.GetPlayerSex() == PlayerDataSerializable.PlayerSex.Male)
		{
			player = Instantiate(PlayerMalePrefab, Vector3.zero, Quaternion.identity, ImageTarget.transform);
			SkinnedMeshRenderer[] renderers = player.GetComponentsInChildren<SkinnedMeshRenderer>();    
			for (int i = 0; i < renderers.Length; i++) {
				renderers[i].material = MaleMaterial;
			}
		}
		else if(DataManager.INSTANCE.GetPlayerSex() == PlayerDataSerializable.PlayerSex.Female)
		{
			player = Instantiate(PlayerFemalePrefab, Vector3.zero, Quaternion.identity, ImageTarget.transform);
            SkinnedMeshRenderer[] renderers = player.GetComponentsInChildren<SkinnedMeshRenderer>();   

			for (int i = 0; i < renderers.Length; i++) {
				renderers[i].material = FemaleMaterial;
			}
		}

		// Positions are local to ImageTarget, the player's parent.
		player.transform.localPosition = spawnPos;
		player.transform.localRotation = localRotation;
		player.GetComponent<PlayerLevelSelection>().SpawnPlayer(nextLevelPos);
	}

	IEnumerator MaterialLerp(int levelUnlocked)
	{
		// The flag is cleared first so reopening the scene does not replay the unlock.
		DataManager.INSTANCE.SetNewLevelUnlock(false, WorldSelected);

		for (int i = 0; i < levelUnlocked; i++)
		{
			if(i == (levelUnlocked - 1))
			{
				// Only the newest node waits a second; for levelUnlocked 3 the player spawns at
				// pair 1 and heads to that pair's second point, while level 1 spawns no player.
				yield return new WaitForSeconds(1f);
				//Spawn Player
                if(i > 0)
				    SpawnPlayer(_playerSpawn[i - 1][0].localPosition, _playerSpawn[i - 1][1].localPosition, _playerSpawn[i - 1][0].localRotation);
				
				Selections[i].GetComponent<LevelSelection>().Unlock = true;
				Selections[i].material = UnlockMat;
			}
			else
			{
				Selections[i].GetComponent<LevelSelection>().Unlock = true;
				Selections[i].material = UnlockMat;
			}

		} 
	}

	// Starting level panels and animations
	IEnumerator StartPanels()
	{
		LoadingCanvas.gameObject.SetActive(true);
		yield return new WaitForSeconds(1);
		// Sequence: wait 1 s, fade the image out over 1 s, fire the animator trigger and move
		// Button to y 0, then destroy the canvas 1 s later.
		_fadeOutImageStart.canvasRenderer.SetAlpha(1);
		_fadeOutImageStart.CrossFadeAlpha(0,1, true);
		yield return new WaitForSeconds(1);
		LoadingCanvas.GetComponent<Animator>().SetTrigger("Trigger");
		Button.SetTargetY(0);
		yield return new WaitForSeconds(1);
		Destroy(LoadingCanvas.gameObject);
	}

	IEnumerator LoadLevelCR(string sceneName)
	{
		yield return new WaitForSeconds(1);
		SceneManager.LoadScene(sceneName);
	}

	void CheckDialogue()
	{
		// Only in a Tisti AreaSelect scene with just the first level unlocked: blocks node clicks,
		// shows the first tutorial dialogue and enables its skip button.
		if (SceneManager.GetActiveScene().name.Contains("AreaSelect"))
		{
			if (SceneManager.GetActiveScene().name.Contains("Tisti"))
			{
				int levelUnlocked = DataManager.INSTANCE.GetUnlockLevel(PlayerDataSerializable.WorldsName.Tisti);
				if (levelUnlocked == 1)
				{
					SetCollider(false);
					ManagerDialogue.Tuto[0].Dialogues[0].ShowDialogue(true);
					ManagerDialogue.CanShowSkipButton = true;
					if(ManagerDialogue.SkipDialogueButton != null)
						ManagerDialogue.SkipDialogueButton.SetTargetDelay(new Vector2(-100, 50), TargetPosition.TargetReachedAction.Nothing);
				}
			}
		}
	}
}
