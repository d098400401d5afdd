/*
 * Drives the home scene through its menu buttons and the About view in simulated frames, checking
 * which view or panel is current, where panels sit and how loud each music loop is. Each test
 * starts afresh with Play.StartToHome and opens a view through a Home handler with Play.Open. Most
 * checks then wait with Play.Until, since slides, fades and volume changes span many frames.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The home menu, the About screen, the poster carousel and the trailer.</summary>
public class HomeTests : GameTest
{
    /// <summary>
    /// Animated values land near their targets rather than on them, so a gap under 0.01 counts as
    /// equal: 0.349 matches 0.35, but 0.34 does not.
    /// </summary>
    static bool near(float value, float target)
    {
        return Math.Abs(value - target) < 0.01f;
    }

    /// <summary>Home is back once its buttons have popped in and taken input again.</summary>
    static bool homeShown(HomeView home)
    {
        return home.gameObject.activeSelf && home.playerBtn.GetComponent<CanvasGroup>().interactable;
    }

    /// <summary>The trailer button sits on the film panel, so the trailer is reached from there.</summary>
    static void openTrailer(AboutView about)
    {
        about.onAboutTheFilmPressed(about.mainFooterTab.GetChild(1).GetComponent<Image>());
        // The panel must settle with its close button usable before the trailer press, or that
        // press could be ignored while the slide is still running.
        Assert.True(Play.Until(() => about.currentSubview.name == "AboutFilm" && about.closeButton.GetComponent<Button>().interactable));
        about.onWatchTrailerPressed();
    }

    [Fact]
    public void HomeOpensEachViewWithItsMusicAndTheyReturnToHome()
    {
        HomeView home = Play.StartToHome();
        ViewManager manager = Play.Find<ViewManager>();
        Play.For(1);
        Assert.True(manager.backgroundMediaPlayer.IsPlaying);
        Assert.True(near(manager.mainLoop.volume, 0.35f));

        // About is left at once from its first panel, and the wait is on Home's buttons taking
        // input, not just on Home being active.
        Play.Open<AboutView>("About", home.onAboutPressed).onExitPressed();
        Assert.True(Play.Until(() => homeShown(home)));

        PlayerSelectionView players = Play.Open<PlayerSelectionView>("PlayerSelection", home.onPlayerPressed);
        Assert.False(home.gameObject.activeSelf);
        // Moving to player selection cross-fades the music: the player loop rises to 0.35 while
        // the main loop drops to 0.
        Assert.True(Play.Until(() => near(manager.playerLoop.volume, 0.35f) && near(manager.mainLoop.volume, 0)));
        players.onExitPressed();
        Assert.True(Play.Until(() => homeShown(home) && !players.gameObject.activeSelf));

        WatcherSelectionView watchers = Play.Open<WatcherSelectionView>("WatcherSelection", home.onWatcherPressed);
        Assert.True(Play.Until(() => near(manager.watcherLoop.volume, 0.35f)));
        watchers.onExitPressed();
        Assert.True(Play.Until(() => homeShown(home) && near(manager.mainLoop.volume, 0.35f)));
    }

    [Fact]
    public void AboutSlidesBetweenPanelsHighlightsTabsAndExitStepsBack()
    {
        HomeView home = Play.StartToHome();
        AboutView about = Play.Open<AboutView>("About", home.onAboutPressed);
        Image aboutTab = about.mainFooterTab.GetChild(0).GetComponent<Image>();
        Image filmTab = about.mainFooterTab.GetChild(1).GetComponent<Image>();
        RectTransform nerve = (RectTransform)about.transform.Find("AboutNerve");
        RectTransform film = (RectTransform)about.transform.Find("AboutFilm");

        // A later panel comes in from the right; input is ignored while it moves.
        about.onAboutTheFilmPressed(filmTab);
        // One frame into the slide both panels are on screen: the film panel right of centre and
        // the about panel pushed left.
        Engine.Frame(Play.Step);
        Assert.True(film.localPosition.x > 0 && nerve.localPosition.x < 0);
        // Pressed mid-slide, this should do nothing; the wait right after still ends on the film
        // panel, not the posters.
        about.onPostersPressed();
        Assert.True(Play.Until(() => about.currentSubview == film && !nerve.gameObject.activeSelf));
        // Once settled, the film panel is centred, its tab carries the selected sprite and text
        // colour, and the other tab goes back to the normal sprite.
        Assert.Equal(0, film.localPosition.x);
        Assert.Same(about.selectedTabSprite, filmTab.sprite);
        Assert.Same(about.normalTabSprite, aboutTab.sprite);
        Assert.Equal(about.selectedTextColor, filmTab.transform.GetChild(0).GetComponent<Text>().color);

        // The film text follows its scrollbar, which a drag moves.
        about.aboutFilmScrollbar.value = 0.1f;
        Engine.Frame(Play.Step);
        Assert.True(near(about.proMeshText.localPosition.y, 100));
        // A drag of 60 units down moves the scrollbar from 0.1 to 0.3, a gain of 0.2.
        about.onDragInput(new PointerEventData(null) { delta = new Vector2(0, -60) });
        Engine.Frame(Play.Step);
        Assert.True(near(about.aboutFilmScrollbar.value, 0.3f));

        // Exit steps back from the trailer, which hides the footer tabs while it is shown.
        about.onWatchTrailerPressed();
        Assert.True(Play.Until(() => about.currentSubview.name == "WatchTrailer" && !about.mainFooterTab.gameObject.activeSelf));
        about.onExitPressed();
        Assert.True(Play.Until(() => about.currentSubview == film && about.mainFooterTab.gameObject.activeSelf));

        // An earlier panel comes in from the left.
        Play.For(0.5f);
        about.onAboutNervePressed(aboutTab);
        Engine.Frame(Play.Step);
        // Going back to the earlier tab, the about panel starts left of centre and slides in from
        // there.
        Assert.True(nerve.localPosition.x < 0);
        Assert.True(Play.Until(() => about.currentSubview == nerve && !film.gameObject.activeSelf));
        Assert.Same(about.selectedTabSprite, aboutTab.sprite);

        // Exit (a held back key counts once) steps back from the posters, and leaves the view
        // from a tab.
        about.onPostersPressed();
        Assert.True(Play.Until(() => about.currentSubview.name == "Posters"));
        // The key stays held for a whole second, about thirty frames, yet only one step back
        // happens: the view lands on the about panel and keeps focus instead of leaving.
        Input.heldKeys.Add(KeyCode.Escape);
        Play.For(1);
        Input.heldKeys.Clear();
        Assert.True(about.currentSubview == nerve && about.isInFocus);
        Play.For(0.5f);
        about.onExitPressed();
        Assert.True(Play.Until(() => homeShown(home) && !about.gameObject.activeSelf));
    }

    [Fact]
    public void ATapOnALinkInTheFilmTextOpensItsPage()
    {
        HomeView home = Play.StartToHome();
        AboutView about = Play.Open<AboutView>("About", home.onAboutPressed);
        about.onAboutTheFilmPressed(about.mainFooterTab.GetChild(1).GetComponent<Image>());
        Assert.True(Play.Until(() => about.currentSubview.name == "AboutFilm" && about.closeButton.GetComponent<Button>().interactable));

        TextMeshProUGUI text = about.proMeshText.GetComponent<TextMeshProUGUI>();
        float top = about.proMeshText.position.y + about.proMeshText.rect.height / 2;
        Func<int, PointerEventData> tapOnLine = line => new PointerEventData(null) { position = new Vector2(0, top - (line + 0.5f) * text.fontSize) };

        about.onPointerClick(tapOnLine(0));
        // A tap on the first line opens nothing; the tap on the third line opens exactly one page.
        Assert.Empty(Application.openedURLs);
        about.onPointerClick(tapOnLine(2));
        Assert.Equal(new[] { "http://filmratings.com/" }, Application.openedURLs);
    }

    [Fact]
    public void SlideButtonsPushThePostersAndTheArrowsDisableAtTheEnds()
    {
        HomeView home = Play.StartToHome();
        AboutView about = Play.Open<AboutView>("About", home.onAboutPressed);
        about.onPostersPressed();
        Assert.True(Play.Until(() => about.currentSubview.name == "Posters"));
        PosterSlider slider = about.currentSubview.GetComponent<PosterSlider>();
        Transform content = about.currentSubview.GetChild(0).GetChild(0);
        Button left = about.currentSubview.GetChild(1).GetComponent<Button>();
        Button right = about.currentSubview.GetChild(2).GetComponent<Button>();
        // Every poster except the centred one shows its overlay. This returns the single index
        // whose overlay is hidden, -1 when none is hidden, and -2 when more than one is.
        Func<int> centred = () =>
        {
            int found = -1;
            for (int i = 0; i < content.childCount; i++)
                if (!content.GetChild(i).Find("Overlay").gameObject.activeSelf)
                    found = found == -1 ? i : -2;
            return found;
        };

        Play.For(0.5f);
        Assert.Equal(2, centred());
        slider.slideGroupLeft();
        Play.For(3);
        Assert.Equal(1, centred());
        Assert.True(left.interactable);
        slider.slideGroupLeft();
        Play.For(3);
        Assert.Equal(0, centred());
        // At index 0 there is nothing further to the left, so the left arrow stops taking input
        // and its image takes slider.slideColor.
        Assert.False(left.interactable);
        Assert.Equal(slider.slideColor, left.GetComponent<Image>().color);

        // At most four presses, stopping early once the right arrow turns off, which must have
        // happened by the last poster.
        for (int i = 0; i < 4 && right.interactable; i++)
        {
            slider.slideGroupRight();
            Play.For(3);
        }
        Assert.Equal(content.childCount - 1, centred());
        Assert.False(right.interactable);
        Assert.True(left.interactable);
    }

    [Fact]
    public void TheTrailerMutesTheMusicWhilePlayingAndLeavingBringsItBack()
    {
        HomeView home = Play.StartToHome();
        ViewManager manager = Play.Find<ViewManager>();
        AboutView about = Play.Open<AboutView>("About", home.onAboutPressed);
        openTrailer(about);
        YoutubeVideo trailer = about.GetComponentInChildren<YoutubeVideo>();
        RenderHeads.Media.AVProVideo.MediaPlayer player = trailer.GetComponent<RenderHeads.Media.AVProVideo.MediaPlayer>();

        Assert.True(Play.Until(() => player.IsPlaying && !trailer.isLoading));
        Assert.Equal(URLVideoManager.instance.trailerPath, player.m_VideoPath);
        // While the trailer plays, the main loop fades to 0 and the background player stops.
        Assert.True(Play.Until(() => near(manager.mainLoop.volume, 0) && !manager.backgroundMediaPlayer.IsPlaying));

        about.onExitPressed();
        Assert.True(Play.Until(() => about.currentSubview.name == "AboutFilm"));
        // Leaving stops the trailer at once, checked right after the panel change, while the music
        // needs further frames to come back.
        Assert.False(player.IsPlaying);
        Assert.True(Play.Until(() => near(manager.mainLoop.volume, 0.35f) && manager.backgroundMediaPlayer.IsPlaying));
    }

    [Fact]
    public void WithoutAConnectionTheTrailerShowsTheNoConnectionImage()
    {
        HomeView home = Play.StartToHome();
        ViewManager manager = Play.Find<ViewManager>();
        AboutView about = Play.Open<AboutView>("About", home.onAboutPressed);
        Application.internetReachability = NetworkReachability.NotReachable;
        openTrailer(about);
        WatchTrailer panel = about.GetComponentInChildren<WatchTrailer>();
        Image loading = panel.transform.GetChild(2).GetComponent<Image>();

        Assert.True(Play.Until(() => loading.sprite == panel.noConnectionSprite));
        Play.For(1);
        Assert.False(panel.GetComponentInChildren<YoutubeVideo>().isLoading);
        Assert.False(panel.GetComponentInChildren<RenderHeads.Media.AVProVideo.MediaPlayer>().IsPlaying);
        // A second later nothing is loading or playing, and the main loop stays at 0.35 because no
        // trailer muted it.
        Assert.True(near(manager.mainLoop.volume, 0.35f));
    }
}
