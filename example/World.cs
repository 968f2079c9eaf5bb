/*
 * Builds the game's scenes and prefabs in code. Start registers a builder for each scene name with
 * Engine, then loads Main. Main's builder makes GameManager, SoundManager, the effect prefabs and
 * every window prefab, with buttons wired to the windows they open or close. MainMenu, Loading and
 * MapContain get a UI root, camera and show vehicle, a loading marker, or nothing. All 21 level
 * scenes share BuildLevel, which makes a follow camera, the vehicle with four wheels and camera
 * mounts, the HUD and its controls, two goals and three cars. The Node, Place and Label helpers
 * create named objects with a parent, tag, local position, component or text.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The engine's assets, made in code: the scenes ("Main", "Loading", "MainMenu", "LevelNNN",
/// "MapContain") and the prefabs, holding only the objects, tags, components and field values that
/// the scripts look up.
/// </summary>
public static class World
{
    /// <summary>
    /// Level scenes run from Level001 to Level021, and the level-selection window gets one play
    /// button for each, numbered from 1.
    /// </summary>
    public const int LevelCount = 21;

    /// <summary>
    /// Both are set while building Main and read by BuildLevel, so Main must be built before any
    /// level.
    /// </summary>
    static GameObject scoreTextPrefab;
    static GameObject slipPrefab;

    /// <summary>
    /// Registers the scenes and loads the first one, whose GameManager starts on the next frame.
    /// </summary>
    public static void Start()
    {
        // An existing WWW_ROOT is kept; otherwise it is set to a folder beside the program.
        if (Environment.GetEnvironmentVariable("WWW_ROOT") == null)
        {
            Environment.SetEnvironmentVariable("WWW_ROOT", Path.Combine(AppContext.BaseDirectory, "promo"));
        }
        Engine.RegisterScene("Main", BuildMain);
        Engine.RegisterScene("Loading", () => Node("UI Root", Node("Loading", null, "LOADING"), "UIROOT"));
        Engine.RegisterScene("MapContain", () => { });
        Engine.RegisterScene("MainMenu", BuildMainMenu);
        for (int i = 1; i <= LevelCount; i++)
        {
            // ToString("000") pads to three digits, so 7 gives Level007; every level gets the same
            // layout from BuildLevel.
            Engine.RegisterScene("Level" + i.ToString("000"), BuildLevel);
        }
        // Main is loaded only after all scenes are registered, so any scene switch started from it
        // finds its builder.
        Application.LoadLevel("Main");
    }

    /// <summary>
    /// A null parent leaves the object at the scene root, and a null tag leaves its tag unset.
    /// </summary>
    static GameObject Node(string name, GameObject parent = null, string tag = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.parent = parent.transform;
        }
        if (tag != null)
        {
            go.tag = tag;
        }
        return go;
    }

    /// <summary>
    /// Sets the position relative to the parent; the component overload below builds on it, and
    /// camera mounts use it directly.
    /// </summary>
    static Transform Place(string name, GameObject parent, Vector3 localPosition)
    {
        Transform t = Node(name, parent).transform;
        t.localPosition = localPosition;
        return t;
    }

    /// <summary>
    /// Returns the added component rather than the object, so callers can set its fields at once;
    /// the position defaults to the parent's origin.
    /// </summary>
    static T Node<T>(string name, GameObject parent, Vector3 localPosition = default(Vector3)) where T : Component
    {
        return Place(name, parent, localPosition).gameObject.AddComponent<T>();
    }

    static UILabel Label(string name, GameObject parent, string text)
    {
        UILabel label = Node<UILabel>(name, parent);
        label.text = text;
        return label;
    }

    static void BuildMain()
    {
        // GameManager is made first and its prefabs are filled in below, within this build, before
        // the next frame when its Start runs.
        GameManager gameManager = Node<GameManager>("GameManager", null);
        Node<SoundManager>("SoundManager", null);

        Prefabs prefabs = gameManager.prefabs;
        prefabs.fxCrash = Effect("FxCrash");
        prefabs.fxGoal = Effect("FxGoal");
        prefabs.fxPipeSmoke = Effect("FxPipeSmoke");
        prefabs.fxTrail = Effect("FxTrail");
        // The score text and slip-mark prefabs are kept in this class's statics rather than on
        // Prefabs; BuildLevel hands them to ScoreShow and the wheels.
        scoreTextPrefab = Engine.Prefab(Node<UILabel>("ScoreText", null).gameObject);
        slipPrefab = Effect("SlipMark");

        // The windows are built as live objects so that buttons can be added as children; they
        // become prefabs only at the end of this method.
        prefabs.windowMainMenu = Node<WindowMainMenu>("WindowMainMenu", null).gameObject;
        prefabs.windowVehicleSelection = Node<WindowVehicleSelection>("WindowVehicleSelection", null).gameObject;
        prefabs.windowLevelSelection = Node<WindowLevelSelection>("WindowLevelSelection", null).gameObject;
        prefabs.windowVictory = Node<WindowVictory>("WindowVictory", null).gameObject;
        prefabs.windowFailure = Node<WindowFailure>("WindowFailure", null).gameObject;
        prefabs.windowPreClose = Node<WindowPreClose>("WindowPreClose", null).gameObject;
        prefabs.popUpRateMe = Node<PopUpRateMe>("PopupRateMe", null).gameObject;

        GameObject window = prefabs.windowMainMenu;
        // Each navigation button is given the window it belongs to, and forward or back buttons
        // also get the window to show next.
        ButtonNext start = Node<ButtonNext>("ButtonStart", window);
        start.parentWindow = window;
        start.nextWindow = prefabs.windowVehicleSelection;
        ButtonSound sound = Node<ButtonSound>("ButtonSound", window);
        sound.spriteOn = Node<UISprite>("SoundOn", sound.gameObject);
        sound.spriteOff = Node<UISprite>("SoundOff", sound.gameObject);
        Node<ButtonOpenLink>("ButtonMoreGames", window).link = "market://search?q=pub:Example";

        window = prefabs.windowVehicleSelection;
        for (int i = 0; i < 2; i++)
        {
            // Vehicle and colour indexes start at 0: two vehicles and three colours, matching the
            // three entries RotatingTractor.colors receives in MainMenu.
            Node<ButtonSelectVehicle>("Vehicle" + (i + 1), window).vehicleIndex = i;
        }
        for (int i = 0; i < 3; i++)
        {
            Node<ButtonChooseColor>("Color" + (i + 1), window).colorIndex = i;
        }
        Node<ButtonAccept>("ButtonAccept", window).parentWindow = window;
        ButtonBack back = Node<ButtonBack>("ButtonBack", window);
        back.parentWindow = window;
        back.backWindow = prefabs.windowMainMenu;

        window = prefabs.windowLevelSelection;
        window.GetComponent<WindowLevelSelection>().parentWindow = window;
        for (int i = 1; i <= LevelCount; i++)
        {
            // Level buttons are numbered from 1, like the scene names, and each gets a Lock sprite
            // child.
            ButtonPlay play = Node<ButtonPlay>("Level" + i, window);
            play.parentWindow = window;
            play.levelIndex = i;
            play.lockedSprite = Node<UISprite>("Lock", play.gameObject).gameObject;
        }
        back = Node<ButtonBack>("ButtonBack", window);
        back.parentWindow = window;
        back.backWindow = prefabs.windowMainMenu;

        // The victory and failure buttons are given no window references here.
        Node<ButtonNextLevel>("ButtonNextLevel", prefabs.windowVictory);
        Node<ButtonBackToMenu>("ButtonBackToMenu", prefabs.windowVictory);
        Node<ButtonRetry>("ButtonRetry", prefabs.windowFailure);
        Node<ButtonBackToMenu>("ButtonBackToMenu", prefabs.windowFailure);

        window = prefabs.windowPreClose;
        window.GetComponent<WindowPreClose>().parentWindow = window;
        Node<ButtonNext>("ButtonResume", window).parentWindow = window;
        Node<ButtonCloseGame>("ButtonCloseGame", window);
        // The rate button in the pre-close window skips the confirm step; the one in the rate
        // pop-up gets both an ask sprite and a confirm sprite.
        Node<ButtonRateMe>("ButtonRate", window).requireConfirm = false;
        for (int i = 1; i <= 3; i++)
        {
            // Banner ids run from 1 to 3, and each banner sits on an image widget.
            Node<UITexture>("PreBanner" + i, window).gameObject.AddComponent<PreBanner>().bannerID = i;
        }

        window = prefabs.popUpRateMe;
        ButtonRateMe rate = Node<ButtonRateMe>("ButtonRateMe", window);
        rate.parentWindow = window;
        rate.spriteTextOne = Node<UISprite>("AskText", rate.gameObject);
        rate.spriteTextTwo = Node<UISprite>("ConfirmText", rate.gameObject);
        Node<ButtonCloseWindow>("ButtonNo", window).parentWindow = window;

        // Each window becomes a prefab only after its children and references are set.
        foreach (GameObject prefab in new[] { prefabs.windowMainMenu, prefabs.windowVehicleSelection, prefabs.windowLevelSelection, prefabs.windowVictory, prefabs.windowFailure, prefabs.windowPreClose, prefabs.popUpRateMe })
        {
            Engine.Prefab(prefab);
        }
    }

    static GameObject Effect(string name)
    {
        // An effect is a bare particle system, made a prefab at once because nothing else is
        // attached to it.
        return Engine.Prefab(Node<ParticleSystem>(name, null).gameObject);
    }

    static void BuildMainMenu()
    {
        Node("UI Root", null, "UIROOT");
        // The camera's tag is set through the returned component, which shares its object's tag.
        Node<Camera>("Camera", null).tag = "MainCamera";
        RotatingTractor show = Node<RotatingTractor>("ShowVehicle", null);
        show.tag = "ROTATING";
        show.chassis = Node<Renderer>("Chassis", show.gameObject);
        // GameManager's current colour index picks from these three, so it must stay between 0 and
        // 2.
        show.colors = new[] { Color.red, Color.green, new Color(0f, 0f, 1f) };
    }

    static void BuildLevel()
    {
        GameObject cameraObject = Node("Main Camera", null, "MainCamera");
        cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<SmoothFollow>().offset = new Vector3(0f, 3f, 6f);

        // The vehicle comes before the goals, as its Start clears the list that theirs fill, and
        // before the HUD, as ButtonSwitchCamera's Start restores the saved view over its chase target.
        GameObject body = Node("Vehicle", null, "VEHICLE");
        // Physics, driving (PlayerVehicle), camera mounts (Vehicle) and the tunnelling check all
        // share this one object tagged VEHICLE.
        body.AddComponent<Rigidbody>();
        body.AddComponent<Collider>();
        PlayerVehicle player = body.AddComponent<PlayerVehicle>();
        Vehicle vehicle = body.AddComponent<Vehicle>();
        body.AddComponent<DontGoThroughThings>();
        // Five gear ratios, largest first.
        player.GearRatio = new[] { 4.3f, 2.7f, 1.9f, 1.4f, 1.1f };
        player.centerOfMass = Node("CenterOfMass", body).transform;
        // The centre of mass sits 0.3 below the body's origin.
        player.centerOfMass.localPosition = new Vector3(0f, -0.3f, 0f);
        string[] wheelNames = { "FrontLeft", "FrontRight", "BackLeft", "BackRight" };
        WheelCollider[] wheels = new WheelCollider[4];
        player.wheelTransforms = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            // Even indexes sit on the left at x -0.8 and odd ones on the right at 0.8. The first
            // two are at the front (z 1.2) and the last two at the back (z -1.2), so index 2 lands
            // at (-0.8, 0, -1.2).
            Vector3 place = new Vector3(i % 2 == 0 ? -0.8f : 0.8f, 0f, i < 2 ? 1.2f : -1.2f);
            wheels[i] = Node<WheelCollider>(wheelNames[i] + "Wheel", body, place);
            // Wheels start grounded; the wheels command can change that.
            wheels[i].isGrounded = true;
            // Each visible wheel hangs under its own pivot at its collider's position, follows
            // that collider and drops slip marks from the prefab built with Main.
            WheelAlignScript align = Node<WheelAlignScript>(wheelNames[i] + "Mesh", Node(wheelNames[i] + "Pivot", body), place);
            align.CorrespondingCollider = wheels[i];
            align.SlipPrefab = slipPrefab;
            player.wheelTransforms[i] = align.transform;
        }
        // Same order as wheelNames, which the wheels command also follows.
        player.FrontLeftWheel = wheels[0];
        player.FrontRightWheel = wheels[1];
        player.BackLeftWheel = wheels[2];
        player.BackRightWheel = wheels[3];
        // The trails sit at the two back-wheel positions.
        player.leftTrail = Node<TrailRenderer>("LeftTrail", body, new Vector3(-0.8f, 0f, -1.2f));
        player.rightTrail = Node<TrailRenderer>("RightTrail", body, new Vector3(0.8f, 0f, -1.2f));
        player.trailHolderLeft = Node("TrailHolderLeft", body);
        player.trailHolderRight = Node("TrailHolderRight", body);
        // Three camera mounts: behind and above, at the driver's seat, and over the hood.
        vehicle.cameraTransform1 = Place("ChaseMount", body, new Vector3(0f, 3f, -6f));
        vehicle.cameraTransform2 = Place("DriverMount", body, new Vector3(0f, 1.5f, 0.3f));
        vehicle.cameraTransform3 = Place("HoodMount", body, new Vector3(0f, 1.2f, 1.5f));
        vehicle.cameraTarget = Place("CameraTarget", body, new Vector3(0f, 1f, 0f));
        vehicle.cameraTargetReverse = Place("CameraTargetReverse", body, new Vector3(0f, 1f, 0f));
        // The reverse target is turned 180 degrees about the vertical axis, so it faces backwards.
        vehicle.cameraTargetReverse.localRotation = Quaternion.Euler(0f, 180f, 0f);

        GameObject root = Node("UI Root", null, "UIROOT");

        // The timer gets a label on its own object.
        Node<Timer>("Timer", root).gameObject.AddComponent<UILabel>();

        GameObject scoreObject = Node("ScoreShow", root, "SCORESHOW");
        scoreObject.AddComponent<UILabel>();
        ScoreShow score = scoreObject.AddComponent<ScoreShow>();
        // ScoreShow gets the score text prefab from Main, with red as noColor and green as
        // yesColor.
        score.scoreObject = scoreTextPrefab;
        score.noColor = Color.red;
        score.yesColor = Color.green;
        score.arrow = Node<UISprite>("ScoreArrow", scoreObject);

        GameObject carsObject = Node("CarsShow", root);
        carsObject.AddComponent<UISprite>();
        CarsShow cars = carsObject.AddComponent<CarsShow>();
        cars.label = Label("CarsLabel", carsObject, string.Empty);
        cars.noColor = Color.red;
        cars.yesColor = Color.green;
        cars.arrow = Node<UISprite>("CarsArrow", carsObject);

        TipText tips = Node<TipText>("TipText", root);
        // Each row pairs a tip type with its text. The type, label and arrow lists are filled in
        // step, so one index picks all three.
        string[,] hints = {
            { "accelerator", "Hold the pedal to drive" }, { "break", "Hold the brake to reverse" },
            { "camera", "Tap the camera to change the view" }, { "steering", "Drag the wheel to steer" },
            { "gearbox", "Tap the gearbox to shift" }, { "timed", "Reach the goals" } };
        for (int i = 0; i < hints.GetLength(0); i++)
        {
            tips.types.Add(hints[i, 0]);
            UILabel hint = Label("Tip" + i, tips.gameObject, hints[i, 1]);
            tips.labels.Add(hint);
            tips.arrows.Add(Node<UISprite>("TipArrow" + i, hint.gameObject));
        }

        // The on-screen controls all sit under the UI root; look lists any that declare tap
        // handlers as buttons.
        Node<Accelerator>("Accelerator", root);
        Node<Brake>("Brake", root);
        Node<SteerLeft>("SteerLeft", root);
        Node<SteerRight>("SteerRight", root);
        Node<SteeringWheel>("SteeringWheel", root);
        Wheelie wheelie = Node<Wheelie>("Wheelie", root);
        wheelie.label = Label("Recharge", wheelie.gameObject, string.Empty);
        // The recharge label also serves as the object to show or hide.
        wheelie.rechargeLabel = wheelie.label.gameObject;
        Node<AutoAccelerate>("AutoAccelerate", root);
        ButtonShiftBox shift = Node<ButtonShiftBox>("ButtonShiftBox", root);
        shift.forward = Node<UISprite>("Forward", shift.gameObject);
        shift.reverse = Node<UISprite>("Reverse", shift.gameObject);
        Node<ShiftForward>("ShiftForward", root);
        Node<ShiftReverse>("ShiftReverse", root);
        Node<ButtonSwitchCamera>("ButtonSwitchCamera", root);

        // Goal1 needs a score of 100 and Goal2 two crashed cars. Each adds itself to goalAreas in
        // Start, so creation order sets course order.
        Node<GoalArea>("Goal1", null, new Vector3(0f, 0f, 100f)).scoreRequired = 100;
        Node<GoalArea>("Goal2", null, new Vector3(0f, 0f, 200f)).carCrashesRequired = 2;
        // The cars stand at x 3 and z 140, 160 and 180, between the goals at 100 and 200.
        for (int i = 1; i <= 3; i++)
        {
            Node<CrashCar>("Car" + i, null, new Vector3(3f, 0f, 120f + 20f * i));
        }
    }
}
