// The engine's part of the start: the scenes the game names, built from the game's own components
// the way the engine loads them from scene data, with every serialized field the code reads filled.
using System;
using System.Linq;
using System.Reflection;
using Assets._Scripts;
using Assets._Scripts.Animation;
using Assets._Scripts.Control;
using Assets._Scripts.Data;
using Assets._Scripts.GameServices;
using Assets._Scripts.Level;
using Assets._Scripts.Obstacles;
using Assets._Scripts.Pack;
using Assets._Scripts.Player;
using Assets._Scripts.Player.Actor;
using Assets._Scripts.Popup;
using Assets._Scripts.Store;
using Assets._Scripts.Tester;
using Assets._Scripts.Util;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// Builds every scene in code, the way scene data would: each builder makes GameObjects with
    /// Obj, attaches components with Add, which writes the named private fields by reflection and
    /// then lets Fill give every still-null serialized reference a fresh child object. Because Fill
    /// skips fields that already hold a value, explicit values must be set before Fill runs. Set
    /// and Field look fields up by exact name, so a renamed field in a game class makes the lookup
    /// throw.
    /// </summary>
    public static class GameScenes
    {
        /// <summary>
        /// These counts drive both the scene names Boot registers and the arrays Intro and PackItem
        /// build: with 2 packs of 4 levels, Boot registers eight level scenes, Pack0Level0 through
        /// Pack1Level3.
        /// </summary>
        public const int PackCount = 2;
        public const int LevelCount = 4;
        /// <summary>Level units from LevelStart to LevelEnd; the actors run 8 units a second.</summary>
        public const float LevelLength = 40;
        /// <summary>Where a level's hedgehog stands; jump 1 to 1.2 seconds after the start to clear it.</summary>
        public const float HedgehogX = 12;

        /// <summary>
        /// DeclaredOnly lets Fields ask each class in the hierarchy only for its own fields, so
        /// private fields of base classes are found too and no field is returned twice.
        /// </summary>
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>Registers every scene, builds the persistent controllers, then loads the trailer.</summary>
        public static void Boot()
        {
            // Registering only stores a builder under a name; nothing is built until LoadScene is
            // called for that name.
            Host.RegisterScene("Persistent", Persistent);
            Host.RegisterScene("TrailerScene", Trailer);
            Host.RegisterScene("IntroScene", Intro);
            Host.RegisterScene("GameScene", Game);
            Host.RegisterScene("ThankYouScene", ThankYou);
            for (int p = 0; p < PackCount; p++)
            {
                for (int l = 0; l < LevelCount; l++)
                {
                    // Fresh copies for each pass, because a C# for-loop variable is one variable
                    // shared by all passes; capturing p and l directly would make every lambda see
                    // their final values, 2 and 4.
                    int pack = p, level = l;
                    Host.RegisterScene("Pack" + p + "Level" + l, () => Level(pack, level));
                }
            }
            // Persistent is loaded before the trailer so its controllers already exist when the
            // trailer scene starts.
            Host.LoadScene("Persistent");
            Host.LoadScene("TrailerScene");
        }

        public static void Persistent()
        {
            // Each persistent controller sits on its own root object; the tuples after the object
            // are field values written before Fill runs.
            Add<GeneralController>(Obj("GeneralController"));
            Add<ApplicationController>(Obj("ApplicationController"));
            Add<UserData>(Obj("UserData"));
            Add<AudioController>(Obj("AudioController"));
            Add<GesturesController>(Obj("GesturesController"), ("_minDelta", 10f));
            Add<EconomyController>(Obj("EconomyController"));
            Add<AnalyticsController>(Obj("AnalyticsController"));
            Add<AdController>(Obj("AdController"), ("_publisherId", "publisher"), ("_attemptCountForAd", 3),
                ("_interstitialCloseCountForShownPopupRemoveAds", 2), ("_dieCountForVideo", 2));
            Add<NativesController>(Obj("NativesController"));
            Add<InAppPurchaseController>(Obj("InAppPurchaseController"));
            Add<AchievementsController>(Obj("AchievementsController"));
            Add<LeaderboardController>(Obj("LeaderboardController"));
            Add<GooglePlaySaveController>(Obj("GooglePlaySaveController"));
            Add<ICloudSaveController>(Obj("ICloudSaveController"));
            Add<RecordController>(Obj("RecordController"));
            Add<SocialController>(Obj("SocialController"));
            Add<FPSDisplay>(Obj("FPSDisplay"));
            Add<EventSystem>(Obj("EventSystem"));
            // The three tester components share one parent, so only Tester is a root object.
            GameObject tester = Obj("Tester");
            Add<TesterController>(tester);
            Add<TestPopupController>(Obj("TestPopups", tester));
            Add<TestLanguageController>(Obj("TestLanguages", tester));

            // Each Popup call builds a ready prefab; the alias pairs name a method or button and
            // the controller field it fills, e.g. ("RestartButton", "_replayButton") wires the
            // controller's RestartButton method to a button stored in _replayButton.
            GameObject canvas = Canvas("PopupCanvas");
            Add<PopupController>(Obj("PopupController"), ("CanvasObject", canvas.GetComponent<Canvas>()),
                ("LoadingPopup", Popup<PopupEndTutorialController>("LoadingPopup")),
                ("_popupFail", Popup<PopupLevelFailController>("PopupLevelFail", ("RestartButton", "_replayButton"), ("SwitchTransparency", "_eyeButton"))),
                ("_popupWin", Popup<PopupLevelCompleteController>("PopupLevelComplete", ("NextLevelButton", "_nextButton"))),
                ("_popupPause", Popup<PopupPauseController>("PopupPause")),
                ("_popupRevive", Popup<PopupReviveController>("PopupRevive", ("ButtonFreeRevive", "_buttonReviveFree"))),
                ("_popupRate", Popup<PopupRateController>("PopupRate")),
                ("_popupCrossPromo", Popup<PopupCrossPromoController>("PopupCrossPromo")),
                ("_popupSettings", Popup<PopupSettingsController>("PopupSettings")),
                ("_popupPurchaseCoins", Popup<PopupPurchaseCoinsController>("PopupPurchaseCoins")),
                ("_popupTutorialEnd", Popup<PopupEndTutorialController>("PopupTutorialEnd", ("CloseButton", "_mainButton"))),
                ("_popupTutorialHedgehogJump", Popup<PopupTutorialHedgehogJump>("PopupTutorialHedgehogJump")),
                ("_popupRemoveAds", Popup<PopupRemoveAdsController>("PopupRemoveAds")));

            // LoadingScreen is a child of the popup canvas and gets a Fade image and a LevelTitle
            // text, both handed to LoadingScreenController.
            GameObject loading = Obj("LoadingScreen", canvas);
            Add<LoadingScreenController>(Obj("LoadingScreenController"), ("_loadingScreen", loading),
                ("_image", Add<Image>(Obj("Fade", loading))), ("_text", Add<Text>(Obj("LevelTitle", loading))));
            // Only root objects are marked, since DontDestroyOnLoad acts on a whole root
            // hierarchy; this covers every root Host.Live yields at this point, the canvases
            // included.
            foreach (GameObject root in Host.Live().Where(g => g.transform.parent == null))
            {
                Object.DontDestroyOnLoad(root);
            }
        }

        public static void Trailer()
        {
            Add<TrailerController>(Obj("TrailerController"));
        }

        /// <summary>
        /// All fields are set before the final Fill, so Fill creates objects only for the
        /// controller references left unset.
        /// </summary>
        public static void Intro()
        {
            GameObject canvas = Canvas("Canvas");
            GameObject intro = Obj("IntroController");
            IntroController controller = intro.AddComponent<IntroController>();
            GameObject ui = Obj("UIButtons", canvas);
            Button[] packButtons = new Button[PackCount];
            GameObject[] packItems = new GameObject[PackCount];
            for (int p = 0; p < PackCount; p++)
            {
                int pack = p;
                // pack is copied per pass so each pack button calls PackButtonClickHandler with
                // its own index.
                packButtons[p] = Button("Pack" + p, canvas, () => controller.PackButtonClickHandler(pack));
                packItems[p] = PackItem(p, canvas, controller);
            }
            // RemoveAds, Quit and Leaderboard are drawn by a SkeletonGraphic, so Listen adds a
            // bare Button without Button's Image for the clicks.
            GameObject removeAds = Obj("RemoveAds", ui);
            Add<SkeletonGraphic>(removeAds);
            Listen(removeAds, controller.ButtonRemoveAdsPressedActionListener);
            GameObject quit = Obj("Quit", ui);
            Add<SkeletonGraphic>(quit);
            Listen(quit, controller.QuitButtonPressedHandler);
            GameObject leaderboard = Obj("Leaderboard", ui);
            Add<SkeletonGraphic>(leaderboard);
            Add<LeaderboardButton>(leaderboard);
            // The leaderboard controller is looked up when the click happens, not while the scene
            // is built.
            Listen(leaderboard, () => Object.FindObjectOfType<LeaderboardController>().Show());
            Button("Settings", ui, controller.ShowSettingsPopup);
            Button("DeleteData", ui, controller.LockAllPacksButtonClickHandler);
            Set(controller, "_packButtons", packButtons);
            Set(controller, "_packItems", packItems);
            Set(controller, "UIButtons", ui);
            Set(controller, "_canvasObject", canvas.GetComponent<Canvas>());
            Set(controller, "_skeletonButtonRemoveAds", removeAds.GetComponent<SkeletonGraphic>());
            Set(controller, "_quitButton", quit.GetComponent<SkeletonGraphic>());
            Set(controller, "_buttonPopupPurchaseCoins", Button("Coins", ui, controller.ButtonPopupPurchaseCoinsPressedListener));
            Set(controller, "_buttonRoofbotCrossPromo", Button("CrossPromo", ui, controller.ButtonRoofbotPromoPressedListener));
            Set(controller, "_buttonRate", Button("Rate", ui, controller.Rate));
            // The test and language buttons start deactivated but stay in the controller's fields.
            Set(controller, "_buttonTestPopups", Inactive(Button("TestPopups", ui, controller.ButtonTestPopupPressedActionListener)));
            Set(controller, "_buttonLanguage", Inactive(Button("Language", ui, controller.ButtonTestLanguagePressedActionListener)));
            Set(controller, "_buttonPremiumVersion", Button("Premium", ui, controller.ButtonPurchasePremiumPressedActionListener));
            Set(controller, "_textLanguage", Add<Text>(Obj("LanguageText", ui)));
            Set(controller, "_textCoins", Add<Text>(Obj("CoinsText", ui)));
            Fill(controller);
        }

        /// <summary>
        /// Lays out a pack screen: the FirstScene with its Play button at x 0, then pages one
        /// screen width apart that hold two level buttons each.
        /// </summary>
        private static GameObject PackItem(int pack, GameObject canvas, IntroController intro)
        {
            GameObject item = Obj("Pack" + pack + "Item", canvas);
            ((RectTransform)item.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            GameObject content = Obj("Content", item);
            GameObject first = Obj("FirstScene", content);
            Button("Play", first, intro.MainScreenClickedHandler);
            Button[] levels = new Button[LevelCount];
            GameObject page = null;
            for (int l = 0; l < LevelCount; l++)
            {
                // A new page is made on even l only: l 0 and 1 go on Page1 at Screen.width, l 2
                // and 3 on Page2 at 2 × Screen.width.
                page = l % 2 == 0 ? Obj("Page" + (1 + l / 2), content, Screen.width * (1 + l / 2)) : page;
                // No listener is added to level buttons here.
                levels[l] = Button("Level" + l, page, null);
                // Each level button gets its own Close button and an UnlockLabel whose text is
                // written through the auto-property's backing field, because Set writes only
                // fields.
                Add<LevelButtonController>(levels[l].gameObject, ("_closeButton", Button("Close", levels[l].gameObject, null)),
                    ("_unlockContentLabel", Add<Text>(Obj("UnlockLabel", levels[l].gameObject), ("<text>k__BackingField", "Pass level # to unlock"))));
            }
            // The pack controller receives the pack index, an initial unlocked count of 1 and the
            // level buttons in level order.
            Add<PackController>(item, ("_firstScene", first), ("_packId", pack), ("_unlockedLevelInitialCount", 1), ("_levelButtons", levels));
            Add<ScrollSnapRect>(item, ("_content", (RectTransform)content.transform));
            // Only pack 0's item starts active.
            item.SetActive(pack == 0);
            return item;
        }

        /// <summary>
        /// Two actors stand 1.2 units apart under one Player object that holds the
        /// PlayerController.
        /// </summary>
        public static void Game()
        {
            GameObject canvas = Canvas("Canvas");
            GameObject controllerObject = Obj("GameController");
            GameController game = controllerObject.AddComponent<GameController>();
            GameObject player = Obj("Player");
            ActorController actor1 = Actor("Actor1", player, -0.6f);
            ActorController actor2 = Actor("Actor2", player, 0.6f);
            PlayerController playerController = Add<PlayerController>(player, ("_actor1", actor1), ("_actor2", actor2), ("_jumpDuration", 1f));
            // The best-distance marker is turned into a prefab from a sprite object.
            LevelController level = Add<LevelController>(Obj("LevelController"),
                ("_bestDistancePoint", Host.MakePrefab(Sprite(Obj("BestDistance")))));
            Add<LevelBackgroundController>(Obj("Background"));
            // The camera gets the MainCamera tag.
            GameObject camera = Obj("Main Camera", null, 0, 0, "MainCamera");
            Add<Camera>(camera);
            Set(game, "_playerController", playerController);
            Set(game, "_levelController", level);
            Set(game, "_canvas", canvas.GetComponent<Canvas>());
            Set(game, "_leftButton", Button("Left", canvas, game.LeftButtonClick));
            Set(game, "_rightButton", Button("Right", canvas, game.RightButtonClick));
            // The immortal button is built inactive, and the controller stores its GameObject, not
            // the Button.
            Set(game, "_immortalButton", Inactive(Button("Immortal", canvas, game.ImmortalButtonPressHandler)).gameObject);
            Button("Pause", canvas, game.PauseGame);
        }

        /// <summary>
        /// The actor object is tagged with its own name and stands at (x, -3) with a 0.8 × 2 box
        /// collider; its sprites sit on a Body child, and ActorController's transform and renderer
        /// fields point at that child rather than at the actor itself.
        /// </summary>
        private static ActorController Actor(string tag, GameObject player, float x)
        {
            GameObject actor = Obj(tag, player, x, -3, tag);
            Add<Rigidbody2D>(actor);
            Add<BoxCollider2D>(actor, ("<size>k__BackingField", new Vector2(0.8f, 2)));
            GameObject body = Sprite(Obj("Body", actor));
            ActorController controller = Add<ActorController>(actor, ("_actorTransform", body.transform), ("_actorRenderer", body.GetComponent<SpriteRenderer>()));
            GameObject defaultState = Obj("DefaultState", body);
            GameObject jugglerState = Obj("JugglerState", body);
            // Each state object holds its own skeleton animation; the dissolve sprites,
            // silhouettes and particle effect are built inactive.
            Add<ActorAnimationController>(actor, ("_defaultState", defaultState), ("_jugglerState", jugglerState),
                ("_defaultAnimation", Add<SkeletonAnimation>(Obj("DefaultSkeleton", defaultState))),
                ("_jugglerAnimation", Add<SkeletonAnimation>(Obj("JugglerSkeleton", jugglerState))),
                ("_defaultDissolve", Sprite(Inactive(Obj("DefaultDissolve", body))).GetComponent<SpriteRenderer>()),
                ("_jugglerDissolve", Sprite(Inactive(Obj("JugglerDissolve", body))).GetComponent<SpriteRenderer>()),
                ("_defaultSilouhette", Inactive(Obj("DefaultSilhouette", body)).transform),
                ("_jugglerSilouhette", Inactive(Obj("JugglerSilhouette", body)).transform),
                ("DissolveParticle", Add<ParticleSystem>(Inactive(Obj("DissolveParticle", actor)))));
            return controller;
        }

        /// <summary>
        /// A level: LevelStart at 0 and LevelEnd (the level end line) at LevelLength. Levels 0 and 1 of the
        /// first pack are the tutorials; the others hold each obstacle kind and a switcher.
        /// </summary>
        public static void Level(int pack, int level)
        {
            // Every object below is positioned along x in level units, relative to this root at 0.
            GameObject root = Obj("Level", null, 0, 0, "Level");
            // Only pack 0, levels 0 and 1 take the tutorial branch: level 0 teaches switching and
            // level 1 jumping.
            bool tutorial = pack == 0 && level <= 1;
            Add<LevelProperties>(root, ("_isJumpEnabled", true), ("_cameraBgColor", new Color(0.2f, 0.3f, 0.5f)));
            Obj("LevelStart", root);
            // LevelEnd is at 40; the Exit trigger is 4 units further, at 44.
            Trigger(Obj("LevelEnd", root, LevelLength, 0, "LevelEnd"));
            Trigger(Obj("Exit", root, LevelLength + 4, 0, "Exit"));
            GameObject obstacles = Obj("Obstacles", root, 0, 0, "Obstacles");
            if (tutorial)
            {
                bool isSwitch = level == 0;
                // The tutorial's popup prefab is named after the level, PopupTutorial0 or
                // PopupTutorial1.
                Add<TutorialController>(Obj("TutorialController", root), ("_tutorialName", isSwitch ? Tutorial.Switch : Tutorial.Jump),
                    ("_popup", Popup<PopupTutorialController>("PopupTutorial" + level)));
                GameObject screen = Host.MakePrefab(Obj(isSwitch ? "TutorialSwitchScreen" : "TutorialJumpScreen"));
                Add<Text>(screen, ("<text>k__BackingField", isSwitch ? "Tap the right button to switch" : "Tap the left button to jump"));
                // The TutorialProperties trigger at x 8 carries the screen prefab; the right
                // button is enabled only in the switch tutorial.
                Add<TutorialProperties>(Trigger(Obj("TutorialProperties", root, 8, 0, "TutorialProperties")),
                    ("_tutorialPrefab", screen), ("_isRightButtonEnabled", isSwitch));
                Trigger(Obj("TutorialStopLine", root, 10, 0, "TutorialStopLine"));
                Trigger(Obj("TutorialEnd", root, 24, 0, "TutorialEnd"));
                // A blinking arrow at (10, 2) marks the stop line: linear ease, alpha 0.2, half a
                // second.
                Add<SpriteBlinkAnimationController>(Sprite(Obj("Arrow", root, 10, 2)),
                    ("_ease", Ease.Linear), ("_alpha", 0.2f), ("_duration", 0.5f));
                if (!isSwitch)
                {
                    // Only the jump tutorial gets an obstacle, a hedgehog at 11.8, just before the
                    // standard HedgehogX.
                    Obstacle<HedgehogObstacleCantroller>(obstacles, "Hedgehog", 11.8f, -3.5f, "Obstacle");
                }
                // Returning here keeps the tutorials free of the other obstacles and the switcher.
                return;
            }
            Obstacle<HedgehogObstacleCantroller>(obstacles, "Hedgehog", HedgehogX, -3.5f, "Obstacle");
            // Passing LevelItemsActivityController as T adds no controller to the obstacle, so the
            // fire gets FireObstacleController added on the returned object instead.
            Add<FireObstacleController>(Obstacle<LevelItemsActivityController>(obstacles, "Fire", 36, 0, "Obstacle"));
            // At x 20 the switcher turns the actors into jugglers, 4 units before the juggler
            // obstacle at 24, which is left untagged.
            Add<StateProperties>(Trigger(Obj("Switcher", root, 20, 0, "Switcher")), ("_playerState", Mode.Juggler));
            Obstacle<JugglerObstacleController>(obstacles, "Juggler", 24, -3, "Untagged");
            Obstacle<BatObstacleController>(obstacles, "Bat", 28, 3, "Obstacle");
            Obstacle<SpiderObstacleController>(obstacles, "Spider", 32, 3, "Obstacle");
        }

        /// <summary>An obstacle in its own activity group at level x, with a 1x1 trigger at height y.</summary>
        private static GameObject Obstacle<T>(GameObject obstacles, string name, float x, float y, string tag) where T : Component
        {
            // The group stands at x along the level; the obstacle itself sits at (0, y) inside it.
            GameObject group = Obj(name + "Group", obstacles, x);
            Add<LevelItemsActivityController>(group);
            GameObject obstacle = Sprite(Obj(name, group, 0, y, tag));
            Add<BoxCollider2D>(obstacle);
            // The group already carries LevelItemsActivityController, so that type is not added a
            // second time.
            if (typeof(T) != typeof(LevelItemsActivityController))
            {
                Add<T>(obstacle);
            }
            return obstacle;
        }

        public static void ThankYou()
        {
            GameObject canvas = Canvas("Canvas");
            ThankYouController controller = Add<ThankYouController>(Obj("ThankYouController"));
            Button("Map", canvas, controller.GoMap);
        }

        /// <summary>
        /// SetParent with worldPositionStays false keeps local values, and localPosition is set
        /// afterwards, so x and y are always relative to the parent, or to the world when there is
        /// none.
        /// </summary>
        private static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, string tag = null)
        {
            GameObject go = new GameObject(name);
            if (tag != null)
            {
                go.tag = tag;
            }
            if (parent != null)
            {
                go.transform.SetParent(parent.transform, false);
            }
            go.transform.localPosition = new Vector3(x, y, 0);
            return go;
        }

        /// <summary>
        /// Accepts a GameObject or any Component; for a component, its whole GameObject is
        /// deactivated. The same object is returned so calls can be chained.
        /// </summary>
        private static T Inactive<T>(T target) where T : Object
        {
            ((target as GameObject) ?? (target as Component).gameObject).SetActive(false);
            return target;
        }

        private static GameObject Canvas(string name)
        {
            GameObject canvas = Obj(name);
            canvas.AddComponent<Canvas>();
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            return canvas;
        }

        private static GameObject Sprite(GameObject go)
        {
            go.AddComponent<SpriteRenderer>();
            return go;
        }

        /// <summary>A tall trigger across the whole height of the level.</summary>
        private static GameObject Trigger(GameObject go)
        {
            // The size is written through the auto-property's backing field, because Set writes
            // only fields.
            Add<BoxCollider2D>(go, ("<size>k__BackingField", new Vector2(1, 20)));
            return go;
        }

        private static Button Button(string name, GameObject parent, UnityAction onClick)
        {
            GameObject go = Obj(name, parent);
            // The Image is added before the Button; a null onClick leaves the button with no
            // listener.
            Add<Image>(go);
            Button button = go.AddComponent<Button>();
            if (onClick != null)
            {
                button.onClick.AddListener(onClick);
            }
            return button;
        }

        private static void Listen(GameObject go, UnityAction onClick)
        {
            // A Button with no Image of its own, for objects drawn by another component.
            go.AddComponent<Button>().onClick.AddListener(onClick);
        }

        /// <summary>
        /// Listed fields are written first and Fill runs last, so Fill creates objects only for
        /// references still null.
        /// </summary>
        private static T Add<T>(GameObject go, params (string Field, object Value)[] fields) where T : Component
        {
            T component = go.AddComponent<T>();
            foreach (var (field, value) in fields)
            {
                Set(component, field, value);
            }
            Fill(component);
            return component;
        }

        /// <summary>
        /// A popup prefab: the controller on an image, its serialized fields filled, and a button for each
        /// public listener, named after it ("ButtonClosePressedListener" is "ButtonClose"), or the listener
        /// (or another method the aliases name) put on the serialized button that the aliases name.
        /// </summary>
        private static GameObject Popup<T>(string name, params (string Button, string Field)[] aliases) where T : MonoBehaviour
        {
            // The controller sits on an Image-backed root; Fill runs after the buttons are wired,
            // so it never replaces them.
            GameObject popup = Obj(name);
            Add<Image>(popup);
            T controller = popup.AddComponent<T>();
            // Chosen methods are public, have no parameters and are declared in the game's own
            // assembly, so inherited engine methods are left out; names ending in Listener
            // qualify, and so does any name an alias gives as its Button.
            foreach (MethodInfo method in typeof(T).GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .Where(m => m.DeclaringType.Assembly == typeof(T).Assembly && (m.Name.EndsWith("Listener") || aliases.Any(a => a.Button == m.Name)) && m.GetParameters().Length == 0))
            {
                // Example: ButtonRevivePressedActionListener loses ActionListener, then Pressed,
                // and becomes ButtonRevive.
                string buttonName = method.Name.Replace("ActionListener", "").Replace("Listener", "").Replace("Pressed", "");
                // An alias wins; otherwise the first field whose name without leading underscores
                // matches ignoring case, e.g. _buttonClose for ButtonClose.
                string field = aliases.Where(a => a.Button == buttonName).Select(a => a.Field).FirstOrDefault()
                    ?? Fields(typeof(T)).Select(f => f.Name).FirstOrDefault(f => f.TrimStart('_').Equals(buttonName, StringComparison.OrdinalIgnoreCase));
                // Reading the field first lets a second method that maps to the same field add its
                // listener to the button already made, instead of creating another one.
                Button button = field == null ? null : (Button)Field(typeof(T), field).GetValue(controller);
                if (button == null)
                {
                    button = Button(buttonName, popup, null);
                    if (field != null)
                    {
                        Set(controller, field, button);
                    }
                }
                // The delegate binds the method to this controller instance.
                button.onClick.AddListener((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), controller, method));
            }
            Fill(controller);
            return Host.MakePrefab(popup);
        }

        /// <summary>Gives each serialized reference the code reads and the scene left unset an object of its own.</summary>
        public static void Fill(Component component)
        {
            foreach (FieldInfo f in Fields(component.GetType()))
            {
                // A field counts as serialized if it is marked SerializeField, or if it is public
                // and its type comes from the engine assembly.
                bool serialized = f.IsDefined(typeof(SerializeField)) || (f.IsPublic && f.FieldType.Assembly == typeof(GameObject).Assembly);
                // Only null references to Unity objects are filled; values, non-Object fields and
                // references already set are left as they are.
                if (!serialized || !typeof(Object).IsAssignableFrom(f.FieldType) || (Object)f.GetValue(component) != null)
                {
                    continue;
                }
                GameObject child = Obj(f.Name.TrimStart('_'), component.gameObject);
                // The abstract Renderer and Collider2D types are replaced with SpriteRenderer and
                // BoxCollider2D so AddComponent gets a concrete type.
                Type type = f.FieldType == typeof(Renderer) ? typeof(SpriteRenderer) : f.FieldType == typeof(Collider2D) ? typeof(BoxCollider2D) : f.FieldType;
                // A GameObject field gets the child, any Transform field gets the child's
                // transform, and every other type gets a new component on the child.
                object value = type == typeof(GameObject) ? child
                    : typeof(Transform).IsAssignableFrom(type) ? child.transform
                    : child.AddComponent(type);
                if (value is Text text)
                {
                    // A new Text shows its child's name, e.g. LevelTitle.
                    text.text = child.name;
                }
                // Only components from the game's assembly are filled in turn; engine components
                // get no children.
                if (value is Component made && type.Assembly == typeof(GameController).Assembly)
                {
                    Fill(made);
                }
                f.SetValue(component, value);
            }
        }

        private static System.Collections.Generic.IEnumerable<FieldInfo> Fields(Type type)
        {
            // Walks from the given type up to, but not including, MonoBehaviour or Component, so
            // only fields declared by game classes are returned, most derived class first.
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    yield return f;
                }
            }
        }

        private static FieldInfo Field(Type type, string name)
        {
            // First throws if no field has that exact name.
            return Fields(type).First(f => f.Name == name);
        }

        private static void Set(object target, string field, object value)
        {
            // The field is looked up on the runtime type of target.
            Field(target.GetType(), field).SetValue(target, value);
        }
    }
}
