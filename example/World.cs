// What the engine's scenes, prefabs and Resources would hold, registered on the stand-in host.
// Art is a blank placeholder: empty textures and named clips of some length.
using System;
using Eltalix;
using MelteRel;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Registers the whole world on the host: named layers, Resources entries, the player rig prefab
/// and a builder for each scene build index. Program.Boot calls Register after Host.Reset and
/// before Host.Start.
/// </summary>
public static class World
{
    /// <summary>
    /// MovementLayer is where floors live and what the raycaster's movement mask selects (1
    /// &lt;&lt; 8). CrouchLayer holds the low ceiling.
    /// </summary>
    public const int MovementLayer = 8, CrouchLayer = 9;

    /// <summary>
    /// One FontStyles asset is shared as fontStyles and glowBeamColors by the narration trigger,
    /// the collectibles and the collectible manager.
    /// </summary>
    public static FontStyles Styles;
    // The 360 video's render texture: one asset, drawn into by the site's player and shown by the rig's video skybox.
    static RenderTexture VideoTexture;

    public static void Register()
    {
        Host.Layer("MovementColliders", MovementLayer);
        Host.Layer("CrouchColliders", CrouchLayer);
        Styles = ScriptableObject.CreateInstance<FontStyles>();
        // A new texture is made on every Register call. Rig and Site both read this field, so
        // Register must set it before either builder runs.
        VideoTexture = new RenderTexture(1024, 512, 0) { name = "Cliff Palace Texture" };

        Host.Resource("PlayerRig", Host.Prefab(Rig));
        Host.Resource("NexusManager", Host.Prefab(() => { var go = new GameObject("NexusManager"); go.AddComponent<NexusManager>(); return go; }));
        Host.Resource("Venus Mixer", Host.Mixer("Venus Mixer", new[] { "Master", "SFX" }, new[] { "Default", "Video" }));
        Host.Resource("Audio Player", Host.Prefab(() => new GameObject("Audio Player", typeof(AudioPlayer))));
        Host.Resource("ShaderCollection-Mobile", new ShaderVariantCollection { name = "ShaderCollection-Mobile" });
        // Each pano gets an _L and an _R texture. Chunk and Collectible build matching paths, e.g.
        // Chunk("Noravank", 2) asks for Panos/Noravank1_L through Panos/Noravank2_R, so any new
        // site or count needs entries here.
        foreach (var pano in new[] { "Panos/Pottery", "Panos/Ladder", "Panos/Chalice", "Panos/Noravank1", "Panos/Noravank2", "Panos/Areni1" })
            foreach (var eye in new[] { "_L", "_R" }) Host.Resource(pano + eye, new Texture2D(8, 4) { name = pano + eye });

        // The first scene holds a gallery and a requestor that asks for the intro scene on start.
        Host.Scene(0, "Boot", () =>
        {
            Obj("Gallery").AddComponent<GalleryManager>();
            Add<LevelLoadRequestor>(Obj("Intro Request"), "Index", SceneIndices.Scene.INTRO, "_requestOnStart", true);
        });
        Host.Scene(SceneIndices.INTRO, "Intro", Intro);
        Host.Scene(SceneIndices.NEX, "Nexus", Nexus);
        // Build indices 5 and 6 are the chunk scenes. The Nexus ChunkLoader lists them as {5, 6},
        // so its chunk 1 is Areni.
        Host.Scene(5, "Nexus Chunk Noravank", () => { Chunk("Noravank", 2); NoravankCollectible(); });
        Host.Scene(6, "Nexus Chunk Areni", () => Chunk("Areni", 1));
        Host.Scene(SceneIndices.MEV, "MesaVerde", Site);
    }

    // ---- helpers: objects, serialized fields, placeholders ----
    public static GameObject Obj(string name, Transform parent = null, Vector3 position = default, int layer = 0)
    {
        // The layer is set at creation. SetParent keeps local values, so position is relative to
        // the parent, or to the world when there is none.
        var go = new GameObject(name) { layer = layer };
        if (parent) go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    public static T Add<T>(GameObject go, params object[] fields) where T : Component => With(go.AddComponent<T>(), fields);

    /// <summary>Sets serialized fields given as name, value pairs.</summary>
    public static T With<T>(T target, params object[] fields)
    {
        // Fields come in pairs: even entries are names cast to string, odd entries are values. An
        // odd-length array throws when the last name has no value.
        for (int i = 0; i < fields.Length; i += 2) Host.Set(target, (string)fields[i], fields[i + 1]);
        return target;
    }

    static Material Mat(string name) => new Material(Shader.Find("Standard")) { name = name };

    /// <summary>A skybox material: the engine's skybox shaders all have an exposure.</summary>
    static Material Sky(string name)
    {
        var m = new Material(Shader.Find("Skybox/6 Sided")) { name = name };
        // Every skybox gets exposure 1.
        m.SetFloat("_Exposure", 1f);
        return m;
    }

    static T Asset<T>(params object[] fields) where T : ScriptableObject => With(ScriptableObject.CreateInstance<T>(), fields);

    static GameObject Box(string name, Transform parent, Vector3 position, Vector3 size, int layer = 0)
    {
        var go = Obj(name, parent, position, layer);
        go.AddComponent<BoxCollider>().size = size;
        return go;
    }

    static T Text<T>(string name, Transform parent, string text = "") where T : TMP_Text
    {
        var t = Obj(name, parent).AddComponent<T>();
        t.text = text;
        return t;
    }

    /// <summary>A world-space button: an interactable box whose onInteract calls target.method.</summary>
    public static Interactable Button(string name, Transform parent, Vector3 position, UnityEngine.Object target, string method, object argument = null)
    {
        var go = Box(name, parent, position, new Vector3(0.3f, 0.15f, 0.05f));
        var i = go.AddComponent<Interactable>();
        if (target) Host.Listen(i, "onInteract", target, method, argument);
        return i;
    }

    /// <summary>A screen-space element the event system hands pointer-downs to.</summary>
    static SelectableEventBus ScreenButton(string name, Transform parent, UnityEngine.Object target, string method)
    {
        var go = Obj(name, parent);
        go.AddComponent<Image>();
        var bus = go.AddComponent<SelectableEventBus>();
        if (target) Host.Listen(bus, "PointerDownEvent", target, method);
        return bus;
    }

    static Renderer Glow(string name, Transform parent)
    {
        // The glow sits 2 m above its parent and carries two materials, the second named Glow.
        var r = Obj(name, parent, new Vector3(0, 2, 0)).AddComponent<MeshRenderer>();
        r.sharedMaterials = new[] { Mat("Column"), Mat("Glow") };
        return r;
    }

    static GameObject Floor(Transform parent, Vector3 centre, float size)
    {
        var floor = Box("Floor", parent, centre, new Vector3(size, 0.2f, size), MovementLayer);
        // The floor box is 0.2 thick and is lowered by half that, so its top face lies at
        // centre.y. For example, centre 0 spans -0.2 to 0.
        floor.transform.localPosition = centre - new Vector3(0, 0.1f, 0);
        return floor;
    }

    // ---- the player rig (Resources/PlayerRig) ----
    static GameObject Rig()
    {
        var rig = Obj("PlayerRig");
        var root = rig.transform;
        // Game sits on the rig root. Program passes Game's assembly to Host.Start.
        rig.AddComponent<Game>();
        var body = rig.AddComponent<SphereCollider>();
        body.center = new Vector3(0, 1, 0);
        body.radius = 0.3f;
        // The rig is on built-in layer 2 (Ignore Raycast). Its body sphere has radius 0.3 and is
        // centred 1 m up.
        rig.layer = 2;
        // The one platform material pairs a Terrain material and a mobile diffuse shader with a
        // Standard default shader, set through its serialized field.
        var materials = Asset<PlatformDependentMaterials>("Materials", new[] { With(new PlatformDependentMaterial { Material = Mat("Terrain"), MobileShader = Shader.Find("Mobile/Diffuse") }, "_defaultShader", Shader.Find("Standard")) });
        var floor = Obj("Floor Offset", root);
        // The module, movement, raycast and menu prefabs are each built here once as separate
        // top-level objects, not as children of the rig.
        Add<PlayerManager>(rig, "_playerModulePrefab", Module(), "_movementControllerPrefab", Movement(), "_raycastControllerPrefab", Raycaster(),
            "_playerMenuPrefab", Menu(), "platformDependentMaterials", materials, "playerCollider", body, "floor", floor.transform);
        rig.AddComponent<InteractionController>();

        var input = Obj("Input", root);
        var adapter = Add<FB_GvrInputAdapter>(input, "_touchRaycastTransform", Obj("Touch Ray", input.transform).transform);
        Add<InputManager>(input, "_adapter", adapter);
        var screen = Obj("Screen UI", root).transform;
        // Program.Press finds this object by name and sends it the pointer-down, which calls the
        // adapter's touch handler.
        ScreenButton("Touch Area", screen, adapter, "__TouchAreaPressed");
        var toggle = ScreenButton("VR Toggle", screen, null, null).gameObject;
        var toggler = toggle.AddComponent<VRToggler>();
        // The VR Toggle bus is made unwired because its handler, the VRToggler, only exists once
        // it has been added to the same object.
        Host.Listen(toggle.GetComponent<SelectableEventBus>(), "PointerDownEvent", toggler, "__PressToggle");

        var cameras = Obj("Eyes", root, new Vector3(0, 1.6f, 0)).transform;
        Camera Eye(string n, StereoTargetEyeMask mask)
        {
            var go = Obj(n, cameras);
            // Each eye gets its own skybox material.
            go.AddComponent<Skybox>().material = Sky(n + " Skybox");
            var cam = go.AddComponent<Camera>();
            cam.stereoTargetEye = mask;
            return cam;
        }
        var left = Eye("Left Eye", StereoTargetEyeMask.Left);
        var right = Eye("Right Eye", StereoTargetEyeMask.Right);
        var videoSky = Sky("Video Skybox");
        videoSky.mainTexture = VideoTexture;
        // The hidden mask is layer 0 (Default). The video skybox material shares the render
        // texture that the site's video player draws into.
        Add<SkyboxViewer>(Obj("Skybox Viewer", root), "m_LeftEyeCamera", left, "m_RightEyeCamera", right,
            "m_LeftEyeSkybox", left.GetComponent<Skybox>(), "m_RightEyeSkybox", right.GetComponent<Skybox>(),
            "m_HiddenInSkybox", (LayerMask)(1 << 0), "videoMaterial", videoSky);
        // The chained assignment disables both eye skyboxes at start.
        left.GetComponent<Skybox>().enabled = right.GetComponent<Skybox>().enabled = false;

        var fader = Obj("Fader", root);
        // The fade effects list holds the CustomImageEffects added to the fader itself.
        Add<CameraFader>(fader, "_material", Mat("Fade"), "_fadeEffects", new[] { fader.AddComponent<CustomImageEffects>() });
        var subtitle = Obj("Subtitles", root, new Vector3(0, 1.2f, 1.5f));
        var subtitleText = Text<TextMeshPro>("Subtitle Text", subtitle.transform);
        subtitleText.gameObject.SetActive(false);
        Add<SubtitleManager>(subtitle, "subtitleSpawn", subtitle.transform, "subtitleText", subtitleText);

        var tutorialMenu = Obj("Tutorial Menu", root);
        tutorialMenu.SetActive(false);
        // The tutorial menu starts inactive. Only the second item is marked VRToggleable.
        var textTutorial = Add<TextTutorialManager>(Obj("Text Tutorial", root), "_tutorialMenu", tutorialMenu,
            "_tutorialText", Text<TextMeshProUGUI>("Tutorial Text", tutorialMenu.transform),
            "_tutorialItems", new System.Collections.Generic.List<TextTutorialItem> {
                new TextTutorialItem { Text = "Tap to look around." },
                new TextTutorialItem { Text = "Press Escape to put on the headset.", VRToggleable = true } });
        Button("Tutorial Next", tutorialMenu.transform, new Vector3(0.3f, 0, 0), textTutorial, "NextTutorialItem");

        // Each cue is a SoundEffect holding one 0.5 s clip named after it.
        SoundEffect Cue(string n) => Asset<SoundEffect>("_clips", new[] { new AudioClipSettings { AudioClip = Host.Clip(n, 0.5f) } });
        Add<AudioManager>(rig, "discoveredObject", Cue("Discovered"), "audioPlaybackPlay", Cue("Playback Play"), "audioPlaybackStop", Cue("Playback Stop"),
            "moveCancelled", Cue("Move Cancelled"), "infoClosed", Cue("Info Closed"), "panoExited", Cue("Pano Exited"));

        var overlay = Obj("Overlay", root);
        var loading = Obj("Loading Screen", overlay.transform);
        // The loading screen starts hidden.
        loading.SetActive(false);
        Add<FB_OVROverlayController>(overlay, "_loadingScreenMobile", loading);
        return rig;
    }

    static GvrPlayerModule Module()
    {
        var module = Obj("GvrPlayerModule");
        var eye = Obj("Main Eye", module.transform, new Vector3(0, 1.6f, 0));
        // The MainCamera tag is what Camera.main looks for. On layer 2, the eye's small sphere
        // collider is ignored by default raycasts.
        eye.tag = "MainCamera";
        eye.layer = 2;
        eye.AddComponent<SphereCollider>().radius = 0.1f;
        var cam = eye.AddComponent<Camera>();
        var confirmation = Obj("Reticle Confirmation", eye.transform, new Vector3(0, 0, 1));
        confirmation.SetActive(false);
        var alwaysOn = Obj("Always On Menu", module.transform);
        // The EventSystem sits under the always-on menu.
        alwaysOn.AddComponent<UnityEngine.EventSystems.EventSystem>();
        var gvr = Add<GvrPlayerModule>(module, "_mainEye", cam, "_reticleConfirmation", confirmation.transform, "_alwaysOnMenu", alwaysOn);
        ScreenButton("Menu Button", alwaysOn.transform, gvr, "__UseAlwaysOnMenu");
        // The rotation reset button is wired to the module and also stored as its
        // _rotationResetButton.
        var reset = ScreenButton("Rotation Reset", alwaysOn.transform, gvr, "__ResetMagicWindowRotation").gameObject;
        Host.Set(gvr, "_rotationResetButton", reset);
        return gvr;
    }

    static MovementController Movement()
    {
        var go = Obj("MovementController");
        // The linear curve maps 0 to 0 and 1 to 1.
        var culler = Add<TelemeshCuller>(Obj("Telemesh Culler", go.transform), "_fillToScaleCurve", AnimationCurve.Linear(0, 0, 1, 1));
        return Add<MovementController>(go, "_telemeshCuller", culler);
    }

    static RaycastController Raycaster()
    {
        var go = Obj("RaycastController");
        var avatar = Obj("Avatar", go.transform);
        MeshRenderer Part(string n) => Obj(n, avatar.transform).AddComponent<MeshRenderer>();
        var crouch = Part("Crouch Torso");
        crouch.gameObject.SetActive(false);
        var avatarManager = Add<AvatarManager>(avatar, "avatarhead", Part("Head"), "crouchTorso", crouch, "uncrouchTorso", Part("Torso"),
            "valid", Mat("Valid"), "invalid", Mat("Invalid"));
        var reticle = Obj("Reticle", go.transform).AddComponent<MeshRenderer>();
        reticle.sharedMaterial = Mat("Reticle");
        var palette = Asset<UIColorPalette>("ValidInteraction", Color.green, "ValidMovement", Color.white, "InvalidMovement", Color.red, "Fallback", Color.grey);
        // Movement raycasts hit only MovementLayer. The avatar and raycaster point at each other,
        // so the avatar's back-reference is set once the raycaster exists.
        var raycaster = Add<RaycastController>(go, "_movementRaycastLayers", (LayerMask)(1 << MovementLayer), "_avatar", avatarManager,
            "_reticle", reticle, "_colorPalette", palette, "_curveGenerator", ScriptableObject.CreateInstance<CurveGenerator>());
        Host.Set(avatarManager, "raycastController", raycaster);
        return raycaster;
    }

    static MenuManager Menu()
    {
        var go = Obj("Menu");
        var menu = go.AddComponent<MenuManager>();
        var t = go.transform;
        // The menu opens in front of the gaze: its point rides on the head camera.
        var head = Obj("Menu Point", Obj("Head Anchor", t).AddComponent<AttachToCamera>().transform, new Vector3(0, 0, 1.5f));
        // The aligned point is fixed 1.6 m up and 1.5 m ahead in the menu's own space, unlike the
        // head-riding point.
        var aligned = Obj("Aligned Menu Point", t, new Vector3(0, 1.6f, 1.5f));
        var main = Obj("Main View", t);
        main.AddComponent<SimpleAnimations>();
        var mv = main.transform;
        var mainBoard = Obj("Main Board", mv);
        var boards = Obj("Boards", mainBoard.transform).transform;
        GameObject Board(string n) => Obj(n, boards);
        // All four boards are children of Boards under the main board.
        GameObject progressBoard = Board("Progress Board"), optionsBoard = Board("Options Board"), divider = Board("Divider"), helpBoard = Board("Help Board");
        var progressContent = Obj("Progress Content", mainBoard.transform);
        var controlsContent = Obj("Controls Content", mainBoard.transform);
        var optionsContent = Obj("Options Content", mainBoard.transform);
        var activeGroup = Obj("Active Group", progressContent.transform);
        var inactiveGroup = Obj("Inactive Group", progressContent.transform);
        var learnMore = Obj("Learn More Board", mv);
        var credits = Obj("Credits Board", mv);
        var b = mainBoard.transform;
        // Sightseeing is the standing button, and its label is its child.
        var standing = Button("Sightseeing Button", b, new Vector3(-0.4f, -0.3f, 0), menu, "__ToggleSightseeingMode").gameObject;
        Text<TextMeshProUGUI>("Label", standing.transform, "<b>Enable Sightseeing</b>");
        Button("Progress Tab", b, new Vector3(-0.4f, 0.4f, 0), menu, "__ShowProgressBoard");
        Button("Options Tab", b, new Vector3(0, 0.4f, 0), menu, "__ShowOptionsBoard");
        Button("Help Tab", b, new Vector3(0.4f, 0.4f, 0), menu, "__ShowHelpBoard");
        Button("Reset Orientation", b, new Vector3(0.4f, -0.3f, 0), menu, "__ResetOrientation");
        Button("Reset Collectibles", b, new Vector3(0, -0.45f, 0), menu, "__ResetCollectibles");
        Button("Credits Button", b, new Vector3(0.4f, -0.45f, 0), menu, "__ShowCreditsBoard");
        // The close control sits on the view, so every board (main, learn more, credits) can close the menu.
        Button("Close Button", mv, new Vector3(0.6f, 0.4f, 0), menu, "__CloseMenu");
        // Both learn-more buttons call the same handler, each with its own string argument.
        Button("Harold Video", learnMore.transform, new Vector3(-0.2f, 0, 0), menu, "__Play360Video", "harold");
        Button("Matteo Video", learnMore.transform, new Vector3(0.2f, 0, 0), menu, "__Play360Video", "matteo");
        var credit = Text<TextMeshProUGUI>("Credits Text", credits.transform);
        // The remaining fields are set in one call. The play, pause and return buttons are created
        // inline as the list is built, all under the main board.
        With(menu, "mainView", main, "menuPosRelativeToHead", head.transform, "menuPosAligned", aligned.transform,
            "timeText", Text<TextMeshProUGUI>("Time Text", activeGroup.transform), "subtitle", Text<TextMeshProUGUI>("Narration Subtitle", activeGroup.transform),
            "playButton", Button("Play Button", b, new Vector3(-0.2f, 0, 0), menu, "__PlayAudio").gameObject,
            "pauseButton", Button("Pause Button", b, new Vector3(0.2f, 0, 0), menu, "__PauseAudio").gameObject,
            "activeGroup", activeGroup, "inactiveGroup", inactiveGroup,
            "collectibleProgress", Text<TextMeshProUGUI>("Collectible Progress", progressContent.transform),
            "confirmClearText", Text<TextMeshProUGUI>("Confirm Clear Text", b, "Reset Collectibles"),
            "standingButton", standing, "seatedButton", Obj("Seated Button", b), "helpImage", Obj("Help Image", controlsContent.transform).AddComponent<Image>(),
            "speakerPortrait", Obj("Speaker Portrait", activeGroup.transform).AddComponent<Image>(),
            "narrator", new Speaker { Name = "Narrator", Title = "Museum guide", Photo = new Sprite { name = "Narrator" } },
            "returnToMuseumButton", Button("Return Button", b, new Vector3(-0.4f, -0.45f, 0), menu, "__ReturnToNexus").gameObject,
            "creditsTextAsset", new TextAsset("Made by the museum team.") { name = "Credits" }, "creditsTextMesh", credit, "creditsSpeed", 40,
            "progressBoard", progressBoard, "optionsBoard", optionsBoard, "helpBoard", helpBoard, "divider", divider, "mainBoard", mainBoard,
            "progressContent", progressContent, "controlsContent", controlsContent, "optionsContent", optionsContent,
            "learnMoreBoard", learnMore, "creditsBoard", credits);
        return menu;
    }

    // ---- scenes ----
    static LevelManager Level(Vector3 spawn, params object[] fields)
    {
        // The spawn position is set first, then any extra fields the scene passes.
        return With(Add<LevelManager>(Obj("Level Manager"), "spawnPos", spawn), fields);
    }

    static void Intro()
    {
        var t = Obj("Tutorial");
        var video = t.AddComponent<VideoPlayer>();
        // The title video is 20 s long.
        video.clip = Host.Video("Title", 20);
        var tutorial = Add<Tutorial>(t, "titleVideo", video, "tutorialImage", Obj("Tutorial Image", t.transform));
        Add<TutorialManager>(Obj("Tutorial Manager"), "tutorial", tutorial);
        Obj("Gallery").AddComponent<GalleryManager>();
        Level(new Vector3(0, 1.75f, 0));
        Floor(null, Vector3.zero, 20);
    }

    static void Nexus()
    {
        // The Nexus level has an entry clip and shows the tutorial.
        Level(new Vector3(0, 1.75f, 0), "levelEnter", Host.Clip("Nexus Welcome", 2f), "_showTutorial", true);
        RenderSettings.skybox = Sky("Nexus Sky");
        Floor(null, Vector3.zero, 60);
        var gallery = Obj("Gallery");
        GameObject[] Display(string site, int n)
        {
            var list = new GameObject[n];
            // Displays stand 1 m apart along x at z 8, and their names count from 1. For example,
            // Noravank gets Display 1 to 5 at x 0 to 4.
            for (int i = 0; i < n; i++) list[i] = Obj($"{site} Display {i + 1}", gallery.transform, new Vector3(i, 1, 8));
            return list;
        }
        Add<GalleryManager>(gallery, "NoravankCollectibles", Display("Noravank", 5), "AreniCollectibles", Display("Areni", 4));
        Obj("Collectible Manager").AddComponent<CollectibleManager>();
        var wing = Obj("Areni Wing", null, new Vector3(0, 0, 20));
        var toggles = Add<ToggleCollection>(Obj("Noravank Props"), "GameObjectsToToggle", new System.Collections.Generic.List<GameObject> { Obj("Noravank Sign") });
        // Scene indices and both skybox arrays line up by position: entry 0 is Noravank, entry 1
        // is Areni.
        var chunks = Add<ChunkLoader>(Obj("Chunk Loader"), "ChunkSceneIndices", new[] { 5, 6 }, "GearSkyboxes", new[] { Sky("Noravank Sky"), Sky("Areni Sky") },
            "RiftSkyboxes", new[] { Sky("Noravank Sky HD"), Sky("Areni Sky HD") }, "toggleCollection", toggles);
        var door = Box("Areni Door", null, new Vector3(0, 1.6f, 6), new Vector3(1, 2, 0.2f));
        var teleport = Add<TeleportToPoint>(door, "_teleportPoint", wing.transform);
        // The door's teleport loads chunk 1, i.e. scene 6, the Areni chunk.
        Host.Listen(teleport, "OnChunkLoad", chunks, "LoadChunk", 1);
        Host.Listen(door.AddComponent<Interactable>(), "onInteract", teleport, "Activate");
        var portal = Box("Mesa Verde Portal", null, new Vector3(3, 1.6f, 26), new Vector3(1, 2, 0.2f));
        // The portal requests the site level. Its return point is at floor level, 2 m before the
        // portal along z.
        var request = Add<LevelLoadRequestor>(portal, "Index", SceneIndices.Scene.MEV, "_savePosition", Obj("Portal Return", null, new Vector3(3, 0, 24)).transform);
        Host.Listen(portal.AddComponent<Interactable>(), "onInteract", request, "LoadLevel");

        var hall = Obj("Hall", null, new Vector3(-6, 0, 0));
        var map = Box("Map", hall.transform, new Vector3(0, 1, 0), new Vector3(1, 0.2f, 1));
        map.AddComponent<NexusMapScript>();
        var holo = Obj("Hologram", hall.transform, new Vector3(0, 2, 0));
        holo.AddComponent<MeshRenderer>().sharedMaterial = Mat("Hologram");
        var hologram = holo.AddComponent<GalleryHologram>();
        // Gazing at the map shows the hologram above it.
        var mapGaze = map.AddComponent<GazeTarget>();
        Host.Listen(mapGaze, "_onBeginGaze", hologram, "SetActive", true);
        Host.Listen(mapGaze, "_onEndGaze", hologram, "SetActive", false);
        var mini = Obj("Miniature", hall.transform, new Vector3(0, 1, 2));
        mini.AddComponent<MeshRenderer>();
        mini.AddComponent<MiniatureRenderer>();
        var screen = Obj("Slideshow", hall.transform, new Vector3(0, 2, 3));
        var slides = screen.AddComponent<MeshRenderer>();
        slides.sharedMaterial = Mat("Slides");
        Add<VideoSlideshow>(screen, "_renderer", slides, "_slideTextures", new[] { new Texture2D(4, 4) { name = "Slide 1" }, new Texture2D(4, 4) { name = "Slide 2" } });
        var audio = Add<NexusExhibitAudio>(Obj("Exhibit Audio"), "lobbySfxParent", Obj("Lobby Sfx").transform);
        // The hall zone is a trigger on layer 2.
        var zone = Box("Hall Zone", hall.transform, new Vector3(0, 1, 0), new Vector3(4, 3, 4), 2);
        zone.GetComponent<BoxCollider>().isTrigger = true;
        Add<NexusHallCollider>(zone, "exhibitAudio", audio);
    }

    static void Chunk(string site, int count)
    {
        var hotspots = new PanoramaHotspot[count];
        for (int i = 0; i < count; i++)
        {
            // Hotspots are placed at x = 2i - 1: with two, at -1 and 1; with one, at -1.
            var go = Box($"{site} Hotspot {i + 1}", null, new Vector3(2 * i - 1, 1.5f, 3), new Vector3(0.5f, 0.5f, 0.5f));
            hotspots[i] = go.AddComponent<PanoramaHotspot>();
            Host.Listen(go.AddComponent<Interactable>(), "onInteract", hotspots[i], "ActivateHotspot", false);
            // Numbers count from 1, and the pano paths match Register's textures, e.g.
            // Panos/Areni1_L.
            Host.Set(hotspots[i], "_hotspotAsset", Asset<PanoramaHotspotAsset>("_site", site, "_numberInSite", i + 1, "_title", $"{site} view {i + 1}",
                "_infoText", $"{site}, view {i + 1}", "_narration", Host.Clip($"{site} Narration {i + 1}", 3f),
                "_panoTextureTopPath", $"Panos/{site}{i + 1}_L", "_panoTextureBottomPath", $"Panos/{site}{i + 1}_R"));
        }
        // Each hotspot sees the next one, wrapping around: with two, 0 sees 1 and 1 sees 0. A
        // single hotspot gets an empty array, since (0 + 1) % 1 would point it at itself.
        for (int i = 0; i < count; i++) Host.Set(hotspots[i], "_visibleHotspots", count > 1 ? new[] { hotspots[(i + 1) % count] } : new PanoramaHotspot[0]);
        // The first hotspot opens the site.
        Add<PanoramaHotspotManager>(Obj($"{site} Hotspots"), "_hotspotsInSite", hotspots, "_openingHotspot", hotspots[0]);
    }

    /// <summary>The Noravank wing's collectible, with the site manager that collecting resets.</summary>
    static void NoravankCollectible()
    {
        // The chalice is Noravank's collectible number 1, and its pano paths become
        // Panos/Chalice_L and _R.
        var chalice = Collectible("Chalice", new Vector3(4, 1.4f, 2), 1, new Speaker { Name = "Curator", Title = "Museum curator", Photo = new Sprite { name = "Curator" } }, "Panos/Chalice", "Noravank");
        // No narration triggers here, so the sites array is empty.
        Add<SiteManager>(Obj("Site Manager"), "siteName", "Noravank Monastery", "siteKey", "Noravank", "sites", new NarrationTrigger[0], "panos", new[] { chalice });
    }

    static void Site()
    {
        var enter = Host.Clip("Mesa Verde Welcome", 2f);
        Level(new Vector3(0, 1.75f, 0), "levelEnter", enter, "levelExit", Host.Clip("Mesa Verde Farewell", 2f));
        RenderSettings.skybox = Sky("Mesa Verde Sky");
        Floor(null, new Vector3(0, 0, 0), 60);
        // The low ceiling's underside is about 1.4 m up, on CrouchLayer.
        Box("Low Ceiling", null, new Vector3(10, 1.5f, 0), new Vector3(4, 0.2f, 4), CrouchLayer);
        var gallery = Obj("Gallery").AddComponent<GalleryManager>();
        // The progress UI listens to the gallery it finds when it starts, so it lives beside the site's gallery.
        var progress = Obj("Collection Progress");
        var view = Obj("View", progress.transform);
        Add<CollectionProgressUI>(progress, "_canvasGroup", progress.AddComponent<CanvasGroup>(), "_viewObject", view,
            "_narrationText", Text<TextMeshPro>("Interviews Count", view.transform), "_collectibleText", Text<TextMeshPro>("Artifacts Count", view.transform));

        var speaker = new Speaker { Name = "Ranger", Title = "Park ranger", Photo = new Sprite { name = "Ranger" } };
        // Both collectibles share one speaker and are numbered 1 and 2 in MesaVerde.
        var pottery = Collectible("Pottery", new Vector3(3, 1.4f, 4), 1, speaker, "Panos/Pottery");
        var ladder = Collectible("Ladder", new Vector3(-8, 1.4f, 6), 2, speaker, "Panos/Ladder");

        var trigger = Obj("Interviews", null, new Vector3(-4, 1.4f, 5));
        Obj("Speaker Model", trigger.transform);
        var triggerHighlight = Obj("Interviews Highlight", trigger.transform);
        // The base box sits 1.2 m below the trigger and carries an InteractableCollider.
        Box("Interviews Base", trigger.transform, new Vector3(0, -1.2f, 0), new Vector3(1, 0.1f, 1)).AddComponent<InteractableCollider>();
        trigger.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.6f);
        var ui = Obj("Interviews UI", trigger.transform, new Vector3(0, 0.6f, 0));
        // The interview list starts hidden.
        ui.SetActive(false);
        var narration = trigger.AddComponent<NarrationTrigger>();
        var containers = new System.Collections.Generic.List<AudioContainer>();
        for (int i = 0; i < 2; i++)
        {
            // Entries are stacked 0.2 m apart, and each calls PlayNarration with its 0-based
            // index. Its AudioContainer is numbered i + 1.
            var entry = Button($"Interview {i + 1}", ui.transform, new Vector3(0, 0.2f * i, 0), narration, "PlayNarration", i);
            var active = Obj("Playing", entry.transform);
            var check = Obj("Check", entry.transform);
            active.SetActive(false); check.SetActive(false);
            containers.Add(Add<AudioContainer>(entry.gameObject, "site", "MesaVerde", "numberInSite", i + 1, "clip", Host.Clip($"Interview {i + 1}", 4f),
                "activeUI", active, "checkBox", check));
        }
        // The trigger's fields are set only after the containers list is complete.
        With(narration, "audioClips", containers, "glowColumns", new[] { Glow("Interviews Glow", trigger.transform) }, "audioClipsUI", ui, "fontStyles", Styles, "highlight", triggerHighlight);

        Add<SiteManager>(Obj("Site Manager"), "siteName", "Mesa Verde", "siteKey", "MesaVerde", "sites", new[] { narration }, "panos", new[] { pottery, ladder });
        // The manager gets the same collectibles and interview containers that SiteManager and the
        // trigger use.
        Add<CollectibleManager>(Obj("Collectible Manager"), "collectiblesInSite", new[] { pottery, ladder }, "interviewsInSite", containers.ToArray(),
            "defaultCollectibleMaterial", Mat("Uncollected"), "glowBeamColors", Styles);

        var snaps = Obj("Snap Points").transform;
        // Each snap point sits at floor level, 2 m nearer than its feature along z. For example,
        // pottery at (3, 1.4, 4) snaps at (3, 0, 2).
        Obj("Snap Pottery", snaps, new Vector3(3, 0, 2));
        Obj("Snap Ladder", snaps, new Vector3(-8, 0, 4));
        Obj("Snap Interviews", snaps, new Vector3(-4, 0, 3));
        snaps.gameObject.AddComponent<SnapMovement>();

        var kiosk = Obj("Learn More Kiosk", null, new Vector3(6, 0, 0));
        var videoObject = Obj("Cliff Palace Video", kiosk.transform);
        var player = videoObject.AddComponent<VideoPlayer>();
        player.clip = Host.Video("Cliff Palace", 6);
        // This is the render texture the rig's video skybox shows, so frames drawn here appear
        // there.
        player.targetTexture = VideoTexture;
        var skyVideo = Add<SkyboxVideoObject>(videoObject, "_videoPlayer", player);
        var harold = Button("Harold Kiosk Video", kiosk.transform, new Vector3(-0.3f, 1.4f, 0), skyVideo, "PlayVideo");
        var matteo = Button("Matteo Kiosk Video", kiosk.transform, new Vector3(0.3f, 1.4f, 0), skyVideo, "PlayVideo");
        // Both kiosk video buttons start inactive. The kiosk references them through its
        // serialized fields.
        harold.gameObject.SetActive(false); matteo.gameObject.SetActive(false);
        var learn = Add<LearnMoreKiosk>(kiosk, "billVideoInteractable", harold, "francescoVideoInteractable", matteo);
        Button("Learn More", kiosk.transform, new Vector3(0, 1.6f, 0), learn, "LearnMore");

        // The tooltip prefab is built by a factory. The gaze target stores the GazeContextUI taken
        // from it.
        var tooltip = Host.Prefab(() =>
        {
            var go = Obj("Tooltip");
            Add<GazeContextUI>(go, "_text", Text<TextMeshPro>("Tooltip Text", go.transform));
            return go;
        });
        var sign = Box("Cliff Sign", null, new Vector3(0, 1.6f, 8), new Vector3(1, 0.5f, 0.1f));
        var gaze = Add<GazeTarget>(sign, "_tooltipContent", "Cliff Palace, built around 1200.", "_contextUIPrefab", tooltip.GetComponent<GazeContextUI>());

        var pad = Box("Kiva Pad", null, new Vector3(-6, 1.6f, -2), new Vector3(1, 0.2f, 1));
        // The landing point is the kiva zone's centre at floor level.
        var padTeleport = Add<TeleportToPoint>(pad, "_teleportPoint", Obj("Kiva Landing", null, new Vector3(-12, 0, -6)).transform);
        Host.Listen(pad.AddComponent<Interactable>(), "onInteract", padTeleport, "Activate");

        // The kiva zone is a 4 × 3 × 4 trigger on layer 2. Its light, fire and ruins are its
        // children.
        var zone = Box("Kiva Zone", null, new Vector3(-12, 1, -6), new Vector3(4, 3, 4), 2);
        zone.GetComponent<BoxCollider>().isTrigger = true;
        var lamp = Obj("Kiva Lamp", zone.transform).AddComponent<Light>();
        Add<LightController>(zone, "lights", new System.Collections.Generic.List<Light> { lamp }, "objects", new System.Collections.Generic.List<GameObject> { Obj("Kiva Fire", zone.transform) });
        var ruins = Obj("Kiva Ruins", zone.transform);
        // Set to enable the ruins on entering the zone.
        Add<DisableChildren>(zone, "m_Children", new System.Collections.Generic.List<GameObject> { ruins }, "m_EnableOnEnter", true);

        Add<CameraFacer>(Obj("Facing Sign", null, new Vector3(0, 2, 10)), "_yRotationOnly", true);
        Obj("Spinner", null, new Vector3(2, 1, 10)).AddComponent<SimpleAnimations>().simpleAnimation = Animations.Spin;
        Obj("Head Light").AddComponent<AttachToCamera>();
        Obj("Module Badge").AddComponent<AttachToPlayerModule>();
        // The follower snaps on enable and follows at 4 per second. The audio listener is its
        // child.
        var follower = Add<CameraFollower>(Obj("Follower"), "_snapOnEnable", true, "_interpolatedFollowPerSecond", 4f);
        Obj("Watcher", null, new Vector3(-2, 1.6f, 10)).AddComponent<LerpLookAt>();
        Obj("Scaled Label", null, new Vector3(1, 1.6f, 5)).AddComponent<UIPerspectiveScaler>();
        Text<TextMeshPro>("Forward Text", null, "This way").gameObject.AddComponent<EnforceForwardText>();
        var marker = Obj("Marker", null, new Vector3(0, 0.1f, 3));
        marker.AddComponent<MeshRenderer>().sharedMaterial = Mat("Marker");
        var markerColor = marker.AddComponent<SimpleColorRenderer>();
        // Gazing at the sign drives the marker: begin shows red and activates it, end deactivates
        // it, and interact shows green. The two begin listeners are registered color first.
        Host.Listen(gaze, "_onBeginGaze", markerColor, "ShowColor", Color.red);
        Host.Listen(gaze, "_onBeginGaze", markerColor, "SetActive", true);
        Host.Listen(gaze, "_onEndGaze", markerColor, "SetActive", false);
        Host.Listen(gaze, "onInteract", markerColor, "ShowColor", Color.green);
        Obj("Listener", follower.transform).AddComponent<SmoothAudioListener>();
    }

    /// <summary>
    /// The site defaults to MesaVerde. The pano string must name a registered texture pair.
    /// </summary>
    static Collectible Collectible(string name, Vector3 position, int number, Speaker speaker, string pano, string site = "MesaVerde")
    {
        var go = Obj(name, null, position);
        var model = Obj(name + " Model", go.transform);
        model.AddComponent<MeshRenderer>();
        // The renderer gets separate uncollected and collected materials.
        Add<CollectibleRenderer>(model, "_materialsDefault", new CollectibleMaterials { UncollectedMaterial = Mat("Uncollected"), CollectedMaterial = Mat("Collected") });
        go.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.6f);
        var ui = Obj(name + " UI", go.transform, new Vector3(0, 0.6f, 0));
        var progress = Obj("Audio Progress", ui.transform);
        var check = Obj("Check", go.transform);
        var highlight = Obj(name + " Highlight", go.transform);
        // The UI and the check mark start hidden.
        ui.SetActive(false); check.SetActive(false);
        var collectible = go.AddComponent<Collectible>();
        // The view button inside the UI calls Collect.
        Button(name + " View", ui.transform, Vector3.zero, collectible, "Collect");
        var data = Asset<CollectibleData>("_title", name, "_speaker", speaker, "_infoText", name + " from the cliff dwellings.", "_site", site,
            "_numberInSite", number, "_narration", Host.Clip(name + " Narration", 3f), "_panoTextureTopPath", pano + "_L", "_panoTextureBottomPath", pano + "_R");
        // myInfo lists the model's MeshRenderer and no default materials. The glow column sits 2 m
        // above the collectible.
        With(collectible, "Data", data, "panoUI", ui, "audioProgress", progress, "checkBox", check, "glowColumns", new[] { Glow(name + " Glow", go.transform) },
            "glowBeamColors", Styles, "fontStyles", Styles, "highlight", highlight, "myInfo", new CollectibleInfo { Renderers = new[] { model.GetComponent<Renderer>() }, DefaultMaterials = new Material[0] });
        return collectible;
    }
}
