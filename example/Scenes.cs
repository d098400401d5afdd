/*
 * Builds the program's three scenes in code: Register pairs each scene name with a builder, and
 * each builder creates the GameObjects, names and nests them, and fills the public fields that the
 * project's components read. The builders share a small set of helpers. rect makes a RectTransform
 * object. ui and child add one main component and return it. panel and hiddenGroup give fixed
 * starting sizes or a hidden state. The start-up scene is registered first, and Program calls
 * Register before it loads scene 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RenderHeads.Media.AVProVideo;
using TBE;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The program's three scenes, built in code as the engine would load them from its build settings:
/// every object stands where the project's code looks for it (its Find names, child indexes and
/// public fields).
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Name of the start-up scene; the home and video scene names come from GameConstants.
    /// </summary>
    public const string SCENE_STARTUP = "Startup";

    /// <summary>
    /// The builders are passed as method groups and are not called here, so no object exists until
    /// the engine builds a scene.
    /// </summary>
    public static void Register()
    {
        Engine.AddScene(SCENE_STARTUP, buildStartup);
        Engine.AddScene(GameConstants.SCENE_HOME_SCREEN, buildHome);
        Engine.AddScene(GameConstants.SCENE_PLAYER_VIDEO, buildPanoVideo);
    }

    /* SCENE 0: START-UP =================================>> */

    static void buildStartup()
    {
        // AppInit and URLVideoManager stand as root objects with no RectTransform and no parent.
        new GameObject("AppInit", typeof(AppInit));
        new GameObject("URLVideoManager", typeof(URLVideoManager));

        // SceneGatekeeper's Awake keeps its object across loads. The warning and the cover are
        // built as its children, so they persist with it.
        SceneGatekeeper gatekeeper = ui<SceneGatekeeper>("SceneGatekeeper", null);

        // The warning starts fully hidden: its modal button is transparent and not interactable,
        // and its popup is scaled to zero.
        InternetWarning warning = ui<InternetWarning>("InternetWarning", gatekeeper.transform, typeof(CanvasGroup));
        warning.modal = ui<Button>("Modal", warning.transform, typeof(CanvasGroup));
        warning.modal.interactable = false;
        warning.modal.GetComponent<CanvasGroup>().alpha = 0;
        warning.popup = rect("Popup", warning.transform);
        warning.popup.localScale = Vector3.zero;

        // The cover's start button and tap prompt start inactive, while its loading icon is
        // visible.
        CoverView cover = ui<CoverView>("Cover", gatekeeper.transform, typeof(CanvasGroup));
        cover.mainCanvas = rect("MainCanvas", cover.transform);
        cover.nerveLogo = ui<Image>("Logo", cover.mainCanvas);
        cover.startBtn = rect("StartButton", cover.mainCanvas);
        cover.tapStart = rect("TapToStart", cover.mainCanvas);
        cover.startBtn.gameObject.SetActive(false);
        cover.tapStart.gameObject.SetActive(false);
        cover.loadingIcon = rect("LoadingIcon", cover.mainCanvas, typeof(CanvasGroup));
        ui<Image>("Eye", cover.loadingIcon);
        // The ring starts empty and the percent label starts at "0", which is the loading display
        // before any progress.
        ui<Image>("Ring", cover.loadingIcon).fillAmount = 0;
        ui<Text>("Percent", cover.loadingIcon).text = "0";
        ui<Text>("Label", cover.loadingIcon).text = "LOADING";
        // setSceneToLoad calls coverView.setupCoverViewFor, so this field must be set before any
        // scene load is requested.
        gatekeeper.coverView = cover;
    }

    /* SCENE 1: HOME =================================>> */

    static void buildHome()
    {
        // ViewManager is the home scene's root; every menu view is created under its Views child.
        ViewManager manager = ui<ViewManager>("ViewManager", null);
        RectTransform views = rect("Views", manager.transform);

        // Only the watcher view is kept, because the GUIVideoPlayer built below needs a reference
        // to it.
        buildHomeView(views);
        buildAboutView(views);
        buildPlayerSelectionView(views);
        WatcherSelectionView watcherView = buildWatcherSelectionView(views);

        // The three loop sources are separate root objects, not children of the manager.
        manager.mainLoop = new GameObject("MainLoop", typeof(AudioSource)).GetComponent<AudioSource>();
        manager.playerLoop = new GameObject("PlayerLoop", typeof(AudioSource)).GetComponent<AudioSource>();
        manager.watcherLoop = new GameObject("WatcherLoop", typeof(AudioSource)).GetComponent<AudioSource>();

        // SceneMoviePlayer and its MediaPlayer share one object, and the field is wired to that
        // sibling component.
        GameObject movie = new GameObject("SceneMoviePlayer", typeof(SceneMoviePlayer), typeof(MediaPlayer));
        movie.GetComponent<SceneMoviePlayer>().mediaPlayer = movie.GetComponent<MediaPlayer>();

        // The in-menu video player starts at scale zero, with children for the video, the pause
        // icon, the progress bar and the buffering ring.
        GUIVideoPlayer player = ui<GUIVideoPlayer>("GUIVideoPlayer", manager.transform);
        player.transform.localScale = Vector3.zero;
        ui<DisplayUGUI>("Video", player.transform);
        ui<Image>("PauseIcon", rect("Controls", player.transform));
        player.progressBar = rect("ProgressBar", player.transform);
        player.bufferingRect = rect("Buffering", player.transform, typeof(CanvasGroup));
        ui<Image>("Ring", player.bufferingRect);
        player.watcherView = watcherView;
        manager.moviePlayer = player;

        // The background loop ships with the app: a blank placeholder video.
        manager.backgroundMediaPlayer = new GameObject("BackgroundVideo", typeof(MediaPlayer)).GetComponent<MediaPlayer>();
        // The path is resolved against AppContext.BaseDirectory, the same base Program uses for
        // persistentDataPath.
        manager.backgroundMediaPlayer.m_VideoPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "bgloop.mp4");
    }

    /// <summary>
    /// Each home button carries a CanvasGroup of its own.
    /// </summary>
    static void buildHomeView(Transform views)
    {
        HomeView home = ui<HomeView>("Home", views, typeof(CanvasGroup));
        home.watcherBtn = rect("WatcherButton", home.transform, typeof(CanvasGroup));
        home.playerBtn = rect("PlayerButton", home.transform, typeof(CanvasGroup));
    }

    /// <summary>
    /// Both tab sprites are blank 4x4 placeholders. The selected tab text is white and the normal
    /// tab text is mid grey (0.5, 0.5, 0.5).
    /// </summary>
    static void buildAboutView(Transform views)
    {
        AboutView about = ui<AboutView>("About", views, typeof(CanvasGroup));
        about.selectedTabSprite = blankSprite();
        about.normalTabSprite = blankSprite();
        about.selectedTextColor = Color.white;
        about.normalTextColor = new Color(0.5f, 0.5f, 0.5f, 1);

        // No field holds the AboutNerve panel.
        panel("AboutNerve", about.transform);

        RectTransform film = panel("AboutFilm", about.transform);
        about.aboutFilmScrollbar = ui<Scrollbar>("Scrollbar", film);
        // The film text is 1000x1600. Its <link> tags carry the ids mpaa, ratings, parental,
        // privacy and terms.
        TextMeshProUGUI filmText = ui<TextMeshProUGUI>("FilmText", film);
        filmText.rectTransform().sizeDelta = new Vector2(1000, 1600);
        filmText.text = "A film about a game of dares.\n"
            + "Rated by the <link=\"mpaa\">rating board</link>.\n"
            + "See <link=\"ratings\">ratings</link>.\n"
            + "A <link=\"parental\">parental guide</link> is online.\n"
            + "<link=\"privacy\">Privacy policy</link>\n"
            + "<link=\"terms\">Terms of use</link>";
        // proMeshText holds the text's RectTransform, not the TextMeshProUGUI component itself.
        about.proMeshText = filmText.rectTransform();

        buildWatchTrailer(about.transform);
        buildPosters(about.transform);

        about.closeButton = rect("CloseButton", about.transform, typeof(Button));
        about.mainFooterTab = rect("FooterTabs", about.transform);
        // Each footer tab is an Image with a Text child named Label, created in the order
        // AboutTab, then FilmTab.
        foreach (string tab in new[] { "AboutTab", "FilmTab" })
            ui<Text>("Label", ui<Image>(tab, about.mainFooterTab).transform);
    }

    /// <summary>
    /// The trailer panel is built with a CanvasGroup, an Image and a WatchTrailer. Its Video child
    /// gets a MediaPlayer and a DisplayUGUI ahead of its YoutubeVideo.
    /// </summary>
    static void buildWatchTrailer(Transform about)
    {
        RectTransform panelRect = panel("WatchTrailer", about, typeof(CanvasGroup), typeof(Image), typeof(WatchTrailer));
        WatchTrailer trailer = panelRect.GetComponent<WatchTrailer>();
        trailer.noConnectionSprite = blankSprite();
        trailer.loadingSprite = blankSprite();
        ui<YoutubeVideo>("Video", panelRect, typeof(MediaPlayer), typeof(DisplayUGUI));
        ui<Text>("Title", panelRect);
        ui<Image>("Ring", ui<Image>("Loading", panelRect, typeof(CanvasGroup)).transform);
        rect("BackButton", panelRect);
    }

    static void buildPosters(Transform about)
    {
        // The width comes from the height at a fixed ratio: 600 × 0.657 = 394.2, so the content is
        // 394.2 × 5 = 1971 wide.
        const int count = 5;
        const float height = 600, width = height * 0.657f;

        RectTransform posters = panel("Posters", about, typeof(ScrollRect), typeof(PosterSlider));
        ScrollRect scroll = posters.GetComponent<ScrollRect>();
        scroll.viewport = rect("Viewport", posters);
        scroll.viewport.sizeDelta = new Vector2(width, height);
        scroll.content = rect("Content", scroll.viewport, typeof(GridLayoutGroup));
        scroll.content.sizeDelta = new Vector2(width * count, height);
        // The third poster starts at the centre marker, where the carousel reopens.
        scroll.content.localPosition = new Vector3(-2 * width, 0, 0);
        // Poster i sits at width × (i + 0.5). Poster 2 sits at 985.5, and with the content shifted
        // by −788.4 it lands at 197.1, the Centre marker's position.
        for (int i = 0; i < count; i++)
        {
            RectTransform poster = rect("Poster" + i, scroll.content, typeof(Image), typeof(Poster));
            poster.sizeDelta = new Vector2(width, height);
            poster.localPosition = new Vector3(width * (i + 0.5f), 0, 0);
            ui<Image>("Overlay", poster);
        }
        // Each side button is 120x120 with an Arrow image child.
        foreach (string side in new[] { "LeftButton", "RightButton" })
        {
            RectTransform button = rect(side, posters, typeof(Image), typeof(Button));
            button.sizeDelta = new Vector2(120, 120);
            ui<Image>("Arrow", button);
        }
        rect("Centre", posters).localPosition = new Vector3(width * 0.5f, 0, 0);

        PosterSlider slider = posters.GetComponent<PosterSlider>();
        // Slides are tinted white at 30% alpha, and the arrows are fully white.
        slider.slideColor = new Color(1, 1, 1, 0.3f);
        slider.slideArrowColor = Color.white;
    }

    static void buildPlayerSelectionView(Transform views)
    {
        // The three player displays share one layout from playerDisplay.
        PlayerSelectionView view = ui<PlayerSelectionView>("PlayerSelection", views, typeof(CanvasGroup));
        view.topPlayerDisplay = playerDisplay("TopPlayer", view.transform);
        view.middlePlayerDisplay = playerDisplay("MiddlePlayer", view.transform);
        view.bottomPlayerDisplay = playerDisplay("BottomPlayer", view.transform);
        view.centreImage = rect("CentreImage", view.transform);

        // The full-player image, the second display and the download wait group all start hidden,
        // with alpha 0.
        view.fullPlayerImage = ui<CanvasGroup>("FullPlayerImage", view.transform);
        view.fullPlayerImage.alpha = 0;
        ui<UISprite>("Image", view.fullPlayerImage.transform, typeof(Image));

        view.secondDisplayGroup = hiddenGroup("SecondDisplay", view.transform);
        ui<Text>("PlayerName", view.secondDisplayGroup.transform);
        ui<Button>("VRBtn", view.secondDisplayGroup.transform);
        ui<Text>("NoTablets", view.secondDisplayGroup.transform);

        // The download ring starts empty; its percent label is created with no text set.
        view.waitingForDownload = hiddenGroup("WaitingForDownload", view.transform);
        ui<CanvasGroup>("FadeElements", view.waitingForDownload.transform).alpha = 0;
        view.downloadPercentRing = ui<Image>("Ring", view.waitingForDownload.transform);
        view.downloadPercentRing.fillAmount = 0;
        view.downloadPercentLabel = ui<Text>("Percent", view.waitingForDownload.transform);
    }

    /// <summary>
    /// Each display is 360x600. Creation order sets the sibling indexes of Image, Name, Frame and
    /// SelectButton, so reordering these calls shifts those indexes.
    /// </summary>
    static RectTransform playerDisplay(string name, Transform parent)
    {
        RectTransform display = rect(name, parent);
        display.sizeDelta = new Vector2(360, 600);
        ui<Image>("Image", display);
        ui<Text>("Name", display);
        ui<Image>("Frame", display);
        ui<Button>("SelectButton", display);
        return display;
    }

    /// <summary>
    /// The grid viewport is 1000x1600. Its content carries GridLayoutGroup, GridLayoutFitter and a
    /// CanvasGroup, and the blackout starts at scale zero.
    /// </summary>
    static WatcherSelectionView buildWatcherSelectionView(Transform views)
    {
        WatcherSelectionView view = ui<WatcherSelectionView>("WatcherSelection", views, typeof(CanvasGroup));
        ScrollRect grid = ui<ScrollRect>("VideoGrid", view.transform);
        grid.rectTransform().sizeDelta = new Vector2(1000, 1600);
        grid.viewport = rect("Viewport", grid.transform);
        grid.content = rect("Content", grid.viewport, typeof(GridLayoutGroup), typeof(GridLayoutFitter), typeof(CanvasGroup));
        view.videoBlackout = ui<Image>("Blackout", view.transform);
        view.videoBlackout.transform.localScale = Vector3.zero;

        // The watcher-button prefab: a CanvasGroup root holding the button, its preview and its
        // NEW badge.
        CanvasGroup button = ui<CanvasGroup>("WatcherButton", null);
        // The button, its preview and its NEW badge are created in that order under the
        // CanvasGroup root.
        ui<WatcherSelectorButton>("Button", button.transform, typeof(Image));
        ui<Image>("Preview", button.transform);
        ui<Image>("New", button.transform);
        // Only the prefab's transform is stored on the view.
        Engine.MakePrefab(button.gameObject);
        view.buttonPrefab = button.transform;
        return view;
    }

    /* SCENE 2: 360 AND VR VIDEO =================================>> */

    static void buildPanoVideo()
    {
        // The video scene's root carries PanoVideoScene and an AudioSource; the decoder, camera
        // rig and sphere are nested under it.
        GameObject root = new GameObject("PanoVideoScene", typeof(PanoVideoScene), typeof(AudioSource));
        PanoVideoScene scene = root.GetComponent<PanoVideoScene>();

        scene.audioDecoder = child<TBSpatDecoder>("TBSpatDecoder", root.transform);
        // The nesting runs rig, then Head, then MainCamera, then reticle, so the reticle follows
        // the head's transform.
        GameObject rig = child<Cardboard>("CardboardMain", root.transform).gameObject;
        Transform head = child<CardboardHead>("Head", rig.transform).transform;
        Transform camera = child<Camera>("MainCamera", head).transform;
        scene.cardboardReticle = child<CardboardReticle>("CardboardReticle", camera);

        scene.worldSphere = child<MeshRenderer>("Sphere", root.transform).transform;
        child<MeshRenderer>("Mesh", scene.worldSphere);
        // The sphere's video MediaPlayer has m_AutoOpen set to true.
        child<MediaPlayer>("Video", scene.worldSphere).m_AutoOpen = true;

        // The audio engine holder and the EventSystem, with its gaze and pointer modules, stand as
        // root objects.
        new GameObject("TBAudioEngine", typeof(TBEngineDestroy));
        new GameObject("EventSystem", typeof(EventSystem), typeof(GazeInputModule), typeof(PointerInputModule));

        // Each UI is built and turned into a prefab; the scene keeps only the two transforms.
        scene._vrUI = buildVRUI();
        scene._360UI = build360UI();
    }

    /// <summary>
    /// The VR UI is built with child, so its parts carry plain Transforms rather than
    /// RectTransforms. HiddenUI sits 6 units above the root.
    /// </summary>
    static Transform buildVRUI()
    {
        VideoUI videoUI = new GameObject("VRUI", typeof(VideoUI)).GetComponent<VideoUI>();
        videoUI.hiddenUITransform = child<Transform>("HiddenUI", videoUI.transform);
        videoUI.hiddenUITransform.localPosition = new Vector3(0, 6, 0);

        videoUI.dareTransform = child<Transform>("Dare", videoUI.transform);
        // Two TextMesh objects are named Timer: one directly under Dare and one under
        // DarePopupRear.
        child<TextMesh>("Timer", videoUI.dareTransform);
        child<TextMesh>("Timer", child<Transform>("DarePopupRear", videoUI.dareTransform));
        child<TextMesh>("DareDescription", videoUI.dareTransform);
        child<TextMesh>("Label", child<Transform>("Reward", videoUI.dareTransform));

        // VR has no other input: gazing at the accept button for its time accepts the dare.
        VRInteractableScript accept = child<VRInteractableScript>("AcceptButton", videoUI.dareTransform);
        // The SpriteRenderer is added after creation. The button is highlighted in orange (1, 0.8,
        // 0) and placed 1 unit below and 2 units in front of the Dare transform.
        accept.gameObject.AddComponent<SpriteRenderer>();
        accept.onSpriteRenderer = true;
        accept.sphericalOrientation = true;
        accept.highlitColor = new Color(1, 0.8f, 0, 1);
        accept.transform.localPosition = new Vector3(0, -1, 2);
        // A persistent Select entry calls onDareAccepted on the VideoUI when the accept button is
        // selected.
        EventTrigger.Entry select = new EventTrigger.Entry();
        select.eventID = EventTriggerType.Select;
        select.callback.AddPersistentListener(videoUI, "onDareAccepted");
        accept.GetComponent<EventTrigger>().triggers.Add(select);

        Engine.MakePrefab(videoUI.gameObject);
        return videoUI.transform;
    }

    static Transform build360UI()
    {
        // The 360 UI is uGUI. Its pause button is anchored 50 units down.
        VideoUI videoUI = ui<VideoUI>("360UI", null);
        rect("PauseButton", videoUI.transform).anchoredPosition = new Vector2(0, -50);

        // HiddenUI is moved 1200 units down, and its CanvasGroup neither takes input nor blocks
        // raycasts.
        RectTransform hidden = rect("HiddenUI", videoUI.transform, typeof(CanvasGroup));
        hidden.localPosition = new Vector3(0, -1200, 0);
        hidden.GetComponent<CanvasGroup>().interactable = false;
        hidden.GetComponent<CanvasGroup>().blocksRaycasts = false;
        videoUI.hiddenUITransform = hidden;

        // The Dare group holds its timer and description directly, and its reward label sits under
        // a Reward rect.
        videoUI.dareTransform = rect("Dare", videoUI.transform, typeof(CanvasGroup));
        ui<Text>("Timer", videoUI.dareTransform);
        ui<Text>("DareDescription", videoUI.dareTransform);
        ui<Text>("Label", rect("Reward", videoUI.dareTransform));

        Engine.MakePrefab(videoUI.gameObject);
        return videoUI.transform;
    }

    /* BUILDING HELPERS =================================>> */

    static RectTransform rect(string name, Transform parent, params Type[] components)
    {
        // RectTransform comes first in the list, so the cast on return always holds.
        List<Type> types = new List<Type> { typeof(RectTransform) };
        types.AddRange(components);
        GameObject go = new GameObject(name, types.ToArray());
        // SetParent with false keeps the new object's local values. A null parent leaves the
        // object at the root.
        if (parent != null)
            go.transform.SetParent(parent, false);
        return (RectTransform)go.transform;
    }

    /// <summary>
    /// The extra components come first and T last. For example, ui&lt;Button&gt;("Modal", t,
    /// typeof(CanvasGroup)) adds RectTransform, then CanvasGroup, then Button.
    /// </summary>
    static T ui<T>(string name, Transform parent, params Type[] components) where T : Component
    {
        List<Type> types = new List<Type>(components) { typeof(T) };
        return rect(name, parent, types.ToArray()).GetComponent<T>();
    }

    static T child<T>(string name, Transform parent) where T : Component
    {
        // Every GameObject already has a Transform, so no component is added for T = Transform,
        // and the result is a plain Transform.
        GameObject go = typeof(T) == typeof(Transform) ? new GameObject(name) : new GameObject(name, typeof(T));
        go.transform.SetParent(parent, false);
        return go.GetComponent<T>();
    }

    /// <summary>
    /// Panels take a full 1080x1920 size.
    /// </summary>
    static RectTransform panel(string name, Transform parent, params Type[] components)
    {
        RectTransform panelRect = rect(name, parent, components);
        panelRect.sizeDelta = new Vector2(1080, 1920);
        return panelRect;
    }

    /// <summary>
    /// A group made here starts invisible, takes no input and blocks no raycasts.
    /// </summary>
    static CanvasGroup hiddenGroup(string name, Transform parent)
    {
        CanvasGroup group = ui<CanvasGroup>(name, parent);
        group.alpha = 0;
        group.interactable = false;
        group.blocksRaycasts = false;
        return group;
    }

    /// <summary>
    /// This extension casts the transform, so it assumes the component sits on a RectTransform
    /// object.
    /// </summary>
    static RectTransform rectTransform(this Component component)
    {
        return (RectTransform)component.transform;
    }

    /// <summary>
    /// Each call makes a new 4x4 texture and a sprite over its whole area, with a centre pivot.
    /// </summary>
    static Sprite blankSprite()
    {
        Texture2D texture = new Texture2D(4, 4);
        return Sprite.Create(texture, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
    }
}
