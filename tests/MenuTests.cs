/*
 * Drives the menu components through the stepped engine and checks their visible effects: active
 * flags, audio state, saved preferences, the active scene and text captured in printed. Each test
 * builds only the objects it needs with the shared helpers. It then calls public methods in the
 * order a player or an animation would, and steps frames or runs time so that startup code, delays
 * and scene loads take effect. LoadingTimer.iterator is static and outlives one intro, so tests
 * that depend on it set it before building one.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The intro, the music, the main menu, mode and level select.
public class MenuTests : GameTest
{
    /// <summary>
    /// Builds an intro timer under a parent named Intro, with an audio source, a clip and one
    /// disabled position tween. It steps one frame so the timer's startup runs, which is why
    /// callers set LoadingTimer.iterator first.
    /// </summary>
    LoadingTimer BuildIntro(out GameObject tween)
    {
        LoadingTimer timer = Add<LoadingTimer>("IntroAnimation", new GameObject("Intro"));
        timer.gameObject.AddComponent<AudioSource>();
        timer.Sound = new AudioClip();
        tween = Add<TweenPosition>("Title").gameObject;
        // The tween starts disabled so a test can tell that ending or skipping the intro is what
        // turns it on.
        tween.GetComponent<TweenPosition>().enabled = false;
        timer.tweenObjects = new[] { tween };
        Engine.Step(Frame);
        return timer;
    }

    [Fact]
    public void IntroEventsPlayItsSoundsThenEndIt()
    {
        // At zero no intro has ended yet, so the intro is still visible after the first frame.
        LoadingTimer.iterator = 0;
        LoadingTimer timer = BuildIntro(out GameObject tween);
        AudioSource audio = timer.GetComponent<AudioSource>();
        Assert.True(timer.transform.parent.gameObject.activeSelf);

        timer.Sound1();
        Assert.True(audio.isPlaying);
        timer.Sound2();
        Assert.Same(timer.Sound, audio.clip);
        timer.SlowVolume();
        Assert.Equal(0.3f, audio.volume);
        timer.Stop();
        Assert.False(audio.isPlaying);
        // Ending the intro hides its parent, enables the tweens and leaves the ad lines that the
        // next asserts look for in printed.
        timer.EndAnimation();

        Assert.False(timer.transform.parent.gameObject.activeSelf);
        Assert.True(tween.GetComponent<TweenPosition>().enabled);
        Assert.Contains("banner 9", printed.ToString());
        Assert.Contains("interstitial 0", printed.ToString());
    }

    [Fact]
    public void StartSkipsTheIntroOnlyAfterExactlyOneEnded()
    {
        // At 1 the first frame hides the intro and starts the tween at once, while at 2 the intro
        // shows again, so only exactly one earlier ending skips it.
        LoadingTimer.iterator = 1;
        LoadingTimer skipped = BuildIntro(out GameObject tween);
        Assert.False(skipped.transform.parent.gameObject.activeSelf);
        Assert.True(tween.GetComponent<TweenPosition>().enabled);

        LoadingTimer.iterator = 2;
        Assert.True(BuildIntro(out _).transform.parent.gameObject.activeSelf);
    }

    [Fact]
    public void MusicStartsAfterSixAndAHalfSecondsAndLivesAcrossLoads()
    {
        AudioSource music = Add<AudioSource>("SoundManager");
        music.gameObject.AddComponent<SoundManager>();
        // 6.4 seconds falls just before the 6.5 second start and 6.6 seconds just after, which
        // brackets the delay to a tenth of a second.
        Run(6.4f);
        Assert.False(music.isPlaying);
        Run(0.2f);
        Assert.True(music.isPlaying);

        SceneManager.LoadScene("LevelSelect");
        Engine.Step(Frame);
        // A destroyed Unity object converts to false, so this checks that the music source
        // survived the scene load.
        Assert.True(music);
    }

    [Fact]
    public void ASecondMusicFromAReloadedSceneDestroysItself()
    {
        SoundManager first = Add<SoundManager>("SoundManager");
        Engine.Step(Frame);
        SceneManager.LoadScene("MainMenu");
        Engine.Step(Frame);
        // This manager arrives as if with the reloaded scene; it finds the first one still alive
        // and destroys itself, so the original is kept.
        SoundManager second = Add<SoundManager>("SoundManager");
        Engine.Step(Frame);

        Assert.False(second);
        Assert.True(first);
    }

    [Fact]
    public void PlayGameLoadsLevelSelectTenSecondsLaterBehindTheBar()
    {
        MainMenuManager menu = BuildMainMenu(out _);
        menu.PlayGame();
        Assert.True(menu.loadingImg.activeSelf);
        Assert.Contains("interstitial 1", printed.ToString());

        // PlayGame shows the loading image and records an interstitial at once, but the scene
        // change waits; the window allows a few frames past ten seconds.
        Assert.InRange(RunUntil(() => SceneManager.GetActiveScene().name == "LevelSelect"), 10, 10.4f);
    }

    [Fact]
    public void MenuButtonsOpenTheStoreLoadTheShopAndToggleTheMusic()
    {
        MainMenuManager menu = BuildMainMenu(out AudioSource music);
        menu.More();
        menu.RateUs();
        Assert.Contains("play.google.com/store/apps/dev?id=", printed.ToString());
        Assert.Contains("play.google.com/store/apps/details?id=", printed.ToString());

        // ToggleSound(false) stops the music and swaps which of the mute and sound buttons is
        // visible; true reverses both.
        menu.ToggleSound(true);
        Assert.True(music.isPlaying);
        menu.ToggleSound(false);
        Assert.False(music.isPlaying);
        Assert.True(menu.muteBtn.gameObject.activeSelf);
        Assert.False(menu.soundBtn.gameObject.activeSelf);
        menu.ToggleSound(true);
        Assert.True(music.isPlaying);
        Assert.False(menu.muteBtn.gameObject.activeSelf);

        menu.ShopButtonClicked();
        Engine.Step(Frame);
        Assert.Equal("Shop1", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ModeAndLevelChoicesAreSavedAndTheirScenesLoad()
    {
        ChooseMode("Hard");
        Assert.Equal("Hard", PlayerPrefs.GetString("CurrentMode"));
        Assert.Equal("LevelSelect", SceneManager.GetActiveScene().name);

        LevelSelectManager select = BuildLevelSelect();
        Engine.Step(Frame);
        // SelectLevel saves the index and shows the loading image, then Level3 loads after a delay
        // between 0.5 and 0.8 seconds.
        select.SelectLevel(3);
        Assert.Equal(3, PlayerPrefs.GetInt("level"));
        Assert.True(select.loadingImage.activeSelf);
        Assert.InRange(RunUntil(() => SceneManager.GetActiveScene().name == "Level3"), 0.5f, 0.8f);

        select = BuildLevelSelect();
        Engine.Step(Frame);
        select.BackToMode();
        Engine.Step(Frame);
        Assert.Equal("ModeSelection", SceneManager.GetActiveScene().name);
        select = BuildLevelSelect();
        Engine.Step(Frame);
        select.BackToMain();
        Engine.Step(Frame);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void LevelLocksOpenOneButtonFewerThanTheUnlockedCountUpToTen()
    {
        // Each case is an unlocked count and the buttons it opens: 1 opens 0, 4 opens 3, and 12 is
        // capped at 9. Open buttons equal unlocked minus one up to the cap, and the active locks
        // number 9 minus the open ones.
        foreach ((int unlocked, int open) in new[] { (1, 0), (4, 3), (12, 9) })
        {
            Engine.Reset();
            PlayerPrefs.SetInt("UnlockedLevels", unlocked);
            LevelSelectManager select = BuildLevelSelect();
            Engine.Step(Frame);

            Assert.Equal(open, select.levelBtns.Count(button => button.gameObject.activeSelf));
            Assert.Equal(9 - open, select.lockBtns.Count(lockBtn => lockBtn.activeSelf));
            // The open buttons must be the first ones in order, not just any buttons.
            Assert.All(select.levelBtns.Take(open), button => Assert.True(button.gameObject.activeSelf));
        }
    }
}
