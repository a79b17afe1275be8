// The presentation objects of a level's scene, with the values their inspectors would hold: in every level the
// AR camera's Vuforia behaviour (off until AR is switched on) and the camera rig's angle range (the height the
// camera target may take above the locator); the tutorial
// dialogues under their DialogueManager (DialogueLevel), the intro's dolly cart, its skip button, the hand-hint
// prefab and a hint zone (CameraIntro, whose intro timeline is Resources/Animation/CameraIntro), a
// camera-focus zone, and the end cinematic with its cameras, fades, boss and teleport (03_Tisti_06).
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.UI;
using Vuforia;

public partial class LevelScene
{
    public DialogueManager Dialogues { get; private set; }
    public DollyCartSetter DollyCart { get; private set; }
    /// <summary>The intro's skip button (PlayerInput.InteruptCinematic).</summary>
    public Button SkipCinematicButton { get; private set; }
    public GameObject CameraFocusZone { get; private set; }
    public EndCinematique EndCinematic { get; private set; }

    void PlacePresentation(string levelName)
    {
        // the AR camera is tagged as Vuforia's is, so it is Camera.main while AR is on
        GameObject arCamera = RootNamed("ARCamera");
        arCamera.tag = "MainCamera";
        arCamera.AddComponent<VuforiaBehaviour>().enabled = false;
        SetField(Player.GetComponent<PlayerInput>(), "_cameraMaxAngle", 3f);

        switch (levelName)
        {
            case "DialogueLevel":
                // the ID_Info00 trigger opens a sequence of two dialogues, the ID_Info01 trigger a dialogue that ends the level
                Dialogues = Root("DialogueCanvas", true).AddComponent<DialogueManager>();
                Dialogues.CanShowSkipButton = true;
                Dialogues.SkipDialogueButton = Child(Dialogues.gameObject, "SkipDialogueButton", Vector3.zero, 1f, true).AddComponent<TargetPosition>();
                Dialogues.SkipDialogueButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(-395f, -1300f);
                DialogueBehavior second = Dialogue("Tuto Uitleg", 0, "Tik op een tegel om te lopen", TutoBehavior.DialogType.Simple, null);
                DialogueBehavior first = Dialogue("Tuto Welkom", ActionableBehavior.ID.ID_Info00, "Welkom aan boord", TutoBehavior.DialogType.TriggerAnotherOnClick, second);
                DialogueBehavior end = Dialogue("Tuto Einde", ActionableBehavior.ID.ID_Info01, "Goed gedaan", TutoBehavior.DialogType.EndLevel, null);
                Dialogues.Tuto.Add(new DialogueManager.DialogueList { Dialogues = new List<DialogueBehavior> { first, second } });
                Dialogues.Tuto.Add(new DialogueManager.DialogueList { Dialogues = new List<DialogueBehavior> { end } });

                CameraFocusZone = Child(Level, "CameraFocus", new Vector3(0.5f, 1.5f, 0.5f), 1f);
                CameraFocusZone.transform.localEulerAngles = new Vector3(40f, 180f, 0f);
                CameraFocusZone.transform.localScale = new Vector3(0.3f, 3f, 0.3f);
                CameraFocusZone.AddComponent<Collider>().isTrigger = true;
                break;

            case "CameraIntro":
                GameObject introCamera = Root("CMvcam1_Intro");
                introCamera.AddComponent<CinemachineDollyCart>();
                GameObject cart = Root("DollyCart");
                cart.AddComponent<CinemachineDollyCart>();
                DollyCart = cart.AddComponent<DollyCartSetter>();
                DollyCart.VirtualCamera = introCamera.AddComponent<CinemachineVirtualCamera>();
                DollyCart.TimeBeforeStart = 0.5f;
                DollyCart.CinematiqueDuration = 1f;

                GameObject canvas = Root("CinematicCanvas", true);
                SkipCinematicButton = Ui<Button>(canvas, "ButtonSkipCine");
                TargetPosition skipMove = SkipCinematicButton.gameObject.AddComponent<TargetPosition>();
                SkipCinematicButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 100f);
                SkipCinematicButton.onClick.AddListener(Player.GetComponent<PlayerInput>().InteruptCinematic);
                SkipCinematicButton.onClick.AddListener(() => skipMove.SetTargetY(-300f));

                Game.TutoPrefab = Host.Prefab(HandHint);
                GameObject hintZone = Child(Level, "TutorialTrigger", new Vector3(0.35f, 0f, 0f), 1f);
                hintZone.transform.localScale = new Vector3(0.28f, 1f, 0.28f);
                hintZone.AddComponent<Collider>().isTrigger = true;
                hintZone.AddComponent<TutorialTrigger>();
                break;

            case "03_Tisti_06":
                BuildEndCinematic();
                break;
        }
    }

    // a dialogue box: its actionable (shown by a trigger of that ID), text, character image and slide, and the
    // button over the box whose click shows the whole text, then closes it (ShowAllText(true) in the inspector)
    DialogueBehavior Dialogue(string name, ActionableBehavior.ID id, string text, TutoBehavior.DialogType type, DialogueBehavior next)
    {
        GameObject box = Child(Dialogues.gameObject, name, Vector3.zero, 1f, true);
        ActionableBehavior actionable = box.AddComponent<ActionableBehavior>();
        actionable.Type = ActionableBehavior.ActionableType.Tuto;
        actionable.IdMask = id;
        TargetPosition slide = box.AddComponent<TargetPosition>();
        slide.StartOrigin = new Vector2(0f, -600f);
        slide.Delay = 0.2f;

        DialogueBehavior dialogue = box.AddComponent<DialogueBehavior>();
        dialogue.Texts.Add(text);
        dialogue.Type = type;
        dialogue.Character = TutoBehavior.Characters.Buck;
        dialogue.CharacterSprites.AddRange(new[] { "Player", "Buck", "Jim", "Drone", "Lankey" }.Select(n => new Sprite { name = n }));
        dialogue.CharacterImage = Ui<Image>(box, "Character");
        dialogue.TextBox = Ui<Text>(box, "Text");
        dialogue.TextBox.text = text;
        if (next != null)
        {
            dialogue.actionable = next.GetComponent<ActionableBehavior>();
        }

        TextAnimator animator = box.AddComponent<TextAnimator>();
        animator.TextType = TextAnimator.TextTypes.Dialog;
        animator.SpecialChars = new[] { "#", "%", "&" };
        animator.DelayBetweenSpecialChars = 0.02f;
        animator.DelayBetweenLetters = 0.02f;
        box.AddComponent<Image>();
        box.AddComponent<Button>().onClick.AddListener(() => animator.ShowAllText(true));
        return dialogue;
    }

    // the hand hint that the intro's tutorial places: a hand and a line of text
    static GameObject HandHint()
    {
        GameObject hint = new GameObject("TutoHint", typeof(RectTransform));
        TutoManager manager = hint.AddComponent<TutoManager>();
        manager.HandImage = Child(hint, "Hand", Vector3.zero, 1f, true).AddComponent<Image>();
        manager.IndicationText = Child(hint, "Indication", Vector3.zero, 1f, true).AddComponent<TextMeshProUGUI>();
        manager.IndicationText.text = "Tik op een tegel om erheen te lopen";
        return hint;
    }

    void BuildEndCinematic()
    {
        TargetPosition buttons = Menu.Buttons.AddComponent<TargetPosition>();
        buttons.StartOrigin = new Vector2(0f, -300f);

        GameObject drone = Root("Drone");
        drone.AddComponent<AudioSource>();
        Game.Drone = drone;

        GameObject cinematic = Root("EndCinematic");
        TimelineAsset timeline = ScriptableObject.CreateInstance<TimelineAsset>();
        timeline.name = "EndCine";
        timeline.duration = 20d;
        cinematic.AddComponent<PlayableDirector>().playableAsset = timeline;
        EndCinematic = cinematic.AddComponent<EndCinematique>();
        EndCinematic.EndCine = timeline;
        EndCinematic.CameraBrain = Camera.GetComponent<CinemachineBrain>();
        EndCinematic.CameraV1 = Child(cinematic, "CMvcam1", Vector3.zero, 1f).AddComponent<CinemachineVirtualCamera>();
        EndCinematic.CameraV2 = Child(cinematic, "CMvcam2", Vector3.zero, 1f).AddComponent<CinemachineVirtualCamera>();
        EndCinematic.CameraV3 = Child(cinematic, "CMvcam3", Vector3.zero, 1f).AddComponent<CinemachineVirtualCamera>();
        EndCinematic.CameraV4 = Child(cinematic, "CMvcam4", Vector3.zero, 1f).AddComponent<CinemachineVirtualCamera>();
        EndCinematic.PlayerMaleMat = new Material { name = "PlayerMale" };
        EndCinematic.PlayerFemaleMat = new Material { name = "PlayerFemale" };

        GameObject boss = Child(Level, "Boss", new Vector3(130f, 20.5f, -1.5f), 1f);
        boss.AddComponent<Rigidbody>().useGravity = false;
        EndCinematic.EnemyBoss = boss.transform;
        EndCinematic.Teleport = Child(Level, "Teleport", new Vector3(130f, 20.5f, -1.5f), 1f).transform;

        GameObject canvas = Child(cinematic, "CreditsCanvas", Vector3.zero, 1f, true);
        EndCinematic.BlackFade = Child(canvas, "BlackFade", Vector3.zero, 1f, true).AddComponent<CanvasGroup>();
        EndCinematic.BlackFade.alpha = 0f;
        EndCinematic.BlackFade.interactable = false;
        EndCinematic.CreditCanvasGroup = Child(canvas, "Credits", Vector3.zero, 1f, true).AddComponent<CanvasGroup>();
        EndCinematic.CreditCanvasGroup.interactable = false;
        EndCinematic.CreditCanvasGroup.blocksRaycasts = false;
        Ui<Button>(EndCinematic.CreditCanvasGroup.gameObject, "SkipCreditButton").onClick.AddListener(EndCinematic.SkipCredit);
        EndCinematic.AccelerationButton = Ui<Button>(EndCinematic.CreditCanvasGroup.gameObject, "AccelerationButton");
    }
}
