/*
 * Builds a card-game scene in code and drives it with simulated pointer input, one fixed frame at
 * a time. The constructor first clears the static Engine, DOTween and UIView state. It then
 * creates a tutorial card and a main card through MakeCard and sets their serialized fields by
 * reflection through Inspect. It makes one character for each new first tag and one background for
 * each new second tag in the ink text, connects events between the card, the Inker and the
 * BackgroundManager, and loads the engine. The input methods then send pointer calls to whichever
 * card Current and Target pick, while Drag and RunUntilIdle advance frames by Step. Because the
 * engine state is static, only the most recently built scene receives frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Doozy.Engine.UI;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The engine host's part: builds what the Unity scene holds, wires it as the scene's Inspector
/// would, runs frames and delivers pointer events to the card under the pointer.
/// </summary>
public class GameScene
{
    /// <summary>
    /// Seconds of game time per frame; at 0.02 the 10 s cap in RunUntilIdle comes to about 500
    /// frames.
    /// </summary>
    public const float Step = 0.02f;

    public Inker inker;
    public BackgroundManager backgroundManager;
    public CardControllerTutorial tutorial;
    public CardController card;
    public CardParts tutorialParts, cardParts;
    public GameObject storyBox, storyBoxTutorial;
    public TextMeshProUGUI instructions;

    /// <summary>
    /// Keyed by a story's first tag; a character not listed here gets an empty description through
    /// GetValueOrDefault.
    /// </summary>
    static readonly Dictionary<string, string> descriptions = new Dictionary<string, string>
    {
        { "Hermit", "He has kept the pass for forty winters and trusts no one who hurries." },
        { "Wanderer", "She walks the mountains alone and knows every storm by its smell." },
        { "Merchant", "He sells maps of roads that may not exist, always at a fair price." },
    };

    /// <summary>
    /// Reads Story.ink from the executable's folder on each access, so a missing file throws when
    /// the property is read.
    /// </summary>
    public static string ShippedStory => File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Story.ink"));

    /// <summary>
    /// Builds and loads the scene for an ink story, then runs it until it settles.
    /// </summary>
    public GameScene(string story)
    {
        // Engine, DOTween and UIView hold static state, so clearing them here drops any earlier
        // scene's objects, coroutines, tweens and views before anything new is registered.
        Engine.Clear();
        DOTween.KillAll();
        UIView.Visible.Clear();

        GameObject game = new GameObject("Game");
        inker = game.AddComponent<Inker>();
        backgroundManager = game.AddComponent<BackgroundManager>();
        GameObject gameView = new GameObject("GameView");
        storyBoxTutorial = Make("StoryBoxTutorial", gameView);
        // Kept as a field so Program can print these instructions while the tutorial story box is
        // the one showing.
        instructions = Text(storyBoxTutorial, "Swipe the card right to begin, or left to leave. Tap it to turn it over.");
        storyBox = Make("StoryBox", gameView, false);
        tutorialParts = MakeCard<CardControllerTutorial, RotateAgainTutorial>("TutorialCard", gameView, inker);
        cardParts = MakeCard<CardController, RotateAgain>("Card", gameView, inker);
        tutorial = (CardControllerTutorial)tutorialParts.controller;
        card = (CardController)cardParts.controller;

        tutorialParts.title.text = "How to play";
        tutorialParts.image.sprite = new Sprite { name = "Tutorial" };
        tutorialParts.description.text = "Tap again to turn the card back.";
        tutorialParts.right.text = "Begin";
        tutorialParts.left.text = "Leave";
        Inspect(tutorial, ("card", cardParts.root), ("storyBox", storyBox), ("storyBoxTutorial", storyBoxTutorial),
            ("tutorialCard", tutorialParts.root), ("cardflyawaySound", "event:/Sfx/CardFlyAway"), ("tutorialAmbient", "event:/Ambience/Tutorial"));
        Inspect(card, ("cardBackgroundSprite", new Sprite { name = "CardBack" }), ("cardslideSound", "event:/Sfx/CardSlide"));
        // Hidden only after its fields are set; Current reads this flag to decide whether the
        // story has started.
        cardParts.root.SetActive(false);

        Dictionary<string, Characters.Characters> characters = new Dictionary<string, Characters.Characters>();
        Dictionary<string, Backgrounds.Backgrounds> backgrounds = new Dictionary<string, Backgrounds.Backgrounds>();
        // Each line holding '#' is scanned. "Hi #Hermit #Cave" splits to "Hi ", "Hermit ", "Cave",
        // drops the text and appends "Null", giving Hermit, Cave, Null: a character and a
        // background. "Hi #Hermit" gives Hermit, Null, so the appended "Null" keeps tags[1] in
        // range and no background is made. A tag spelled Null is never registered, and choice
        // lines with tags count too.
        foreach (string line in story.Split('\n').Where(l => l.Contains('#')))
        {
            string[] tags = line.Split('#').Skip(1).Select(tag => tag.Trim()).Append("Null").ToArray();
            if (tags[0] != "Null" && !characters.ContainsKey(tags[0]))
            {
                // The first line naming a tag creates its entry and later lines reuse it; the tag
                // serves as the name, title and sprite name.
                characters[tags[0]] = new Characters.Characters
                {
                    name = tags[0], tileName = tags[0], tileTitle = tags[0], tileSprite = new Sprite { name = tags[0] },
                    tileDescription = descriptions.GetValueOrDefault(tags[0], "")
                };
            }
            if (tags[1] != "Null" && !backgrounds.ContainsKey(tags[1]))
                backgrounds[tags[1]] = new Backgrounds.Backgrounds { name = tags[1], backgroundName = tags[1], backgroundSprite = new Sprite { name = tags[1] } };
        }
        // The story box's text label is created here, so storyText exists only through this
        // wiring.
        Inspect(inker, ("inkData", new TextAsset(story)), ("characterTiles", characters.Values.ToList()),
            ("backgroundTiles", backgrounds.Values.ToList()), ("storyText", Text(storyBox, "")), ("rightSwipe", cardParts.right),
            ("leftSwipe", cardParts.left), ("cardImage", cardParts.image), ("cardTitle_one", cardParts.title),
            ("cardTitle_two", cardParts.titleBack), ("cardBack", cardParts.description), ("card", cardParts.root),
            ("music", "event:/Music"), ("ambient", "event:/Ambience"));
        backgroundManager.storyBox = storyBox;

        // AddComponent has already filled these UnityEvent fields, so adding listeners cannot meet
        // a null event.
        card.choiceConfirmed.AddListener(inker.MakeChoice);
        card.resetCard.AddListener(inker.ReadTagData);
        inker.TranceEvent.AddListener(backgroundManager.CatchView);
        // Program prints card details only while this view is in UIView.Visible.
        UIView.ShowView("General", "CardView");

        // Load must follow all the Inspect calls, because it runs Awake; the frames in
        // RunUntilIdle then run Start and the first coroutine steps.
        Engine.Load();
        RunUntilIdle();
    }

    /// <summary>
    /// The objects of one card, as its prefab holds them.
    /// </summary>
    public class CardParts
    {
        public GameObject root, front, back, roleBox, roleBoxBack, backText, answerBox, rightAnswer, leftAnswer, ghostClicker;
        public TextMeshProUGUI title, titleBack, description, right, left;
        public Image image;
        public Component controller, rotateAgain;
    }

    /// <summary>
    /// Six children (back, backText, roleBoxBack, both answers and the ghost clicker) start
    /// inactive, so a new card shows only its front, role box and answer box.
    /// </summary>
    static CardParts MakeCard<TCard, TRotate>(string name, GameObject gameView, Inker inker)
        where TCard : Component, new() where TRotate : Component, new()
    {
        CardParts p = new CardParts { root = Make(name, gameView) };
        ((RectTransform)p.root.transform).sizeDelta = new Vector2(580, 780);
        p.front = Make("Front", p.root);
        p.image = p.front.AddComponent<Image>();
        p.back = Make("Back", p.root, false);
        p.back.AddComponent<Image>();
        p.backText = Make("BackText", p.back, false);
        p.description = Text(p.backText, "");
        p.roleBox = Make("RoleBox", p.root);
        p.title = Text(p.roleBox, "");
        p.roleBoxBack = Make("RoleBoxBack", p.root, false);
        p.titleBack = Text(p.roleBoxBack, "");
        p.answerBox = Make("AnswerBox", p.root);
        ((RectTransform)p.answerBox.transform).anchoredPosition3D = new Vector3(0, 190, 0);
        p.rightAnswer = Make("RightAnswer", p.answerBox, false);
        p.right = Text(p.rightAnswer, "");
        p.leftAnswer = Make("LeftAnswer", p.answerBox, false);
        p.left = Text(p.leftAnswer, "");
        p.ghostClicker = Make("GhostClicker", p.root, false);
        // The controller is added after every child exists so Inspect can hand it all of them; no
        // Awake runs here because the engine is not loaded yet.
        p.controller = p.root.AddComponent<TCard>();
        p.rotateAgain = p.ghostClicker.AddComponent<TRotate>();
        Inspect(p.controller, ("cardFront", p.front), ("cardBack", p.back), ("roleBox", p.roleBox), ("roleBoxBack", p.roleBoxBack),
            ("backText", p.backText), ("answerBox", p.answerBox), ("rightAnswer", p.rightAnswer), ("leftAnswer", p.leftAnswer),
            ("ghostClicker", p.ghostClicker), ("gameView", gameView), ("ink", inker), ("maxHorizontalDistance", 400f),
            ("cardflipSound", "event:/Sfx/CardFlip"));
        // The rotate component sits on the ghost clicker but turns the card's root and refers back
        // to its controller.
        Inspect(p.rotateAgain, ("cardTransf", p.root), ("card", p.controller), ("cardflipSound", "event:/Sfx/CardFlip"));
        return p;
    }

    static GameObject Make(string name, GameObject parent, bool active = true)
    {
        GameObject made = new GameObject(name);
        // activeInHierarchy follows this parent chain, so a child made active under an inactive
        // parent still counts as inactive.
        made.transform.parent = parent.transform;
        // Before Engine.Load, SetActive(true) wakes nothing, so building the scene runs no Awake.
        made.SetActive(active);
        return made;
    }

    static TextMeshProUGUI Text(GameObject holder, string text)
    {
        TextMeshProUGUI label = holder.AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// Sets serialized fields by name, private ones included, as the Inspector does.
    /// </summary>
    static void Inspect(object target, params (string field, object value)[] values)
    {
        // GetField sees only the runtime type's own and public inherited instance fields, not a
        // base class's private ones. A misspelled or missing name therefore makes GetField return
        // null, and SetValue then throws; a value of the wrong type also throws.
        foreach ((string field, object value) in values)
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    /// <summary>
    /// The card in play: the main card once the story has started, else the tutorial card.
    /// </summary>
    public CardParts Current => cardParts.root.activeSelf ? cardParts : tutorialParts;

    /// <summary>
    /// The ghost clicker lies over its flipped card and takes the pointer while it is active.
    /// </summary>
    GameObject Target => Current.ghostClicker.activeInHierarchy ? Current.ghostClicker : Current.root;

    /// <summary>
    /// The first component on Target that handles pointer-down receives an event with zero delta;
    /// if none does, this throws. No frame runs.
    /// </summary>
    public void Press() => Target.GetComponent<IPointerDownHandler>().OnPointerDown(new PointerEventData());

    public void Release() => Target.GetComponent<IPointerUpHandler>().OnPointerUp(new PointerEventData());

    /// <summary>
    /// One drag event, then one frame.
    /// </summary>
    public void Drag(float x, float y)
    {
        // The delta is applied as a single event; the frame after it lets the card's Update and
        // coroutines react.
        Target.GetComponent<IDragHandler>().OnDrag(new PointerEventData { delta = new Vector2(x, y) });
        Engine.Frame(Step);
    }

    public void Tap()
    {
        // Press and release with no frame and no drag between them.
        Press();
        Release();
    }

    /// <summary>
    /// Drags one way a frame at a time until the card is past the dead zone, then lets go.
    /// </summary>
    public void Swipe(int direction)
    {
        // Stops after 50 drags, which is one second at Step, even if the card never leaves the
        // dead zone. The dead zone is read from the main card's controller even while the tutorial
        // card is in play.
        Press();
        for (int i = 0; i < 50 && Mathf.Abs(Current.root.transform.localPosition.x) <= card.deadZone; i++)
            Drag(direction * 20, 0);
        Release();
    }

    /// <summary>
    /// A drag that stays inside the dead zone; gives where the card was when let go.
    /// </summary>
    public Vector3 ShortDrag(float x, float y)
    {
        // Three drags advance three frames; the position is read before Release so it shows where
        // the pointer left the card.
        Press();
        for (int i = 0; i < 3; i++)
            Drag(x, y);
        Vector3 released = Current.root.transform.localPosition;
        Release();
        return released;
    }

    /// <summary>
    /// Runs frames until no coroutine is running, tweens aside, for at most 10 s of game time,
    /// calling afterFrame after each.
    /// </summary>
    public void RunUntilIdle(Action afterFrame = null)
    {
        // The time == 0 test forces one frame even when nothing is busy. Busy counts only
        // coroutines and unstarted components, so a looping tween such as the card's pulse does
        // not keep this loop running.
        for (float time = 0; time < 10 && (time == 0 || Engine.Busy); time += Step)
        {
            Engine.Frame(Step);
            afterFrame?.Invoke();
        }
    }
}
