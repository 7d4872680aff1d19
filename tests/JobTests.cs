/*
 * Exercises the driving game end to end under xUnit: each test loads scenes through Host text
 * commands, advances time in fixed 1/60-second Engine frames, and then checks the Drive, Game,
 * CarPool, GameVars and store objects those commands reach. Play, Frames and Output are the shared
 * helpers: Play loads home and then the basic game scene, Frames turns seconds into a whole number
 * of frames, and Output captures what is written to the console while an action runs. Tests share
 * static state such as PlayerPrefs, GameVars, singletons, the input tilt and Console.Out, so the
 * constructor resets it before each test and the assembly attribute runs the tests one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Prime31;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each job of the game, played as the example plays it: its scenes, frames and touches.
public class JobTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this constructor is the per-test reset.
    /// Without it, saved credits, unlocks, the sound choice, the selected car, the level type or a
    /// leftover tilt from one test would change the outcome of the next.
    /// </summary>
    public JobTests()
    {
        // Clearing every saved key is what lets later tests expect values built up from zero, such
        // as 10 credits after one crash or 2000 after one rewarded ad.
        PlayerPrefs.DeleteAll();
        GameVars.SelectedCarNum = 0;
        GameVars.LevelType = Game.LevelType.Normal;
        Input.acceleration = Vector3.zero;
    }

    static Game Play()
    {
        // The game scene is always entered from home. SavedProgressIsReadBackWhenGameVarsWakes
        // shows that loading home reads saved values back into GameVars.
        Host.Command("load home");
        Host.Command("load game_basic");
        return Game.Instance;
    }

    static void Frames(float seconds)
    {
        // The frame count is seconds times 60, rounded. For example, 0.05 gives 3 frames, 0.1
        // gives 6 and 1.1 gives 66, so any duration comes down to a whole number of identical
        // fixed steps.
        for (var i = 0; i < Math.Round(seconds * 60); i++) Engine.Frame(1 / 60f);
    }

    static string Output(Action play)
    {
        var screen = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try { play(); }
        finally { Console.SetOut(screen); }
        return output.ToString();
    }

    [Fact]
    public void HoldingTheAcceleratorShiftsUpShowsSpeedAndGearAndMovesTheRoad()
    {
        var game = Play();
        // A high acceleration factor lets three seconds of holding climb through the gears.
        Drive.Instance.AccMod = 10;
        Host.Command("Game AccDown true");
        Frames(3);
        Host.Command("Game AccDown false");
        // One more frame after release lets the speed and gear labels catch up before they are
        // compared.
        Engine.Frame(1 / 60f);
        Assert.Equal(2, Drive.Instance.CurrentGear);
        Assert.Equal(Drive.Instance.CurrentSpeed.ToString("f0"), game.SpeedText.text);
        // The label shows the zero-based gear plus one: gear 2 is displayed as "3".
        Assert.Equal("3", game.GearText.text);
        Assert.True(game.MovingRoad.localPosition.z < 0);
    }

    [Fact]
    public void BrakingStopsAtMinSpeedAndShiftsDownWhileCoastingSlowsOnlyAboveIt()
    {
        Play();
        var drive = Drive.Instance;
        drive.CurrentSpeed = 60;
        // Six frames at speed 60 are enough for the gearbox to settle on gear 1 before braking
        // begins.
        Frames(0.1f);
        Assert.Equal(1, drive.CurrentGear);
        drive.BrakeMod = 1000;
        Host.Command("Game BrakeDown true");
        Frames(1);
        Assert.Equal(drive.MinSpeed, drive.CurrentSpeed);
        Assert.Equal(0, drive.CurrentGear);
        Host.Command("Game BrakeDown false");
        drive.CoastSpeedReduce = 100;
        // With the brake released at MinSpeed, even a large coasting reduction must not push the
        // speed below that floor.
        Frames(0.5f);
        Assert.Equal(drive.MinSpeed, drive.CurrentSpeed);
        drive.CurrentSpeed = 60;
        Frames(0.5f);
        // From 60, half a second (30 frames) of coasting must leave the speed at 55, compared to
        // two decimal places.
        Assert.Equal(55, drive.CurrentSpeed, 2);
    }

    [Fact]
    public void TiltSteersUpToTheRoadEdgeButNotTowardABlockedSide()
    {
        Play();
        var car = Drive.Instance.transform;
        Host.Command("tilt 0.5");
        // Two seconds of a positive tilt carry the car right until it is clamped at RoadWidth.
        Frames(2);
        Assert.Equal(Drive.Instance.RoadWidth, car.localPosition.x);
        car.localPosition = Vector3.zero;
        Drive.Instance.blockRightMovement = true;
        Frames(0.5f);
        // With the right side blocked, the same positive tilt must leave the car at x = 0.
        Assert.Equal(0, car.localPosition.x);
    }

    [Fact]
    public void ARightBumpBlocksRightSlowsTheCarNoLowerThanMinSpeedThenHoots()
    {
        Play();
        var drive = Drive.Instance;
        var bump = GameObject.Find("RightBump");
        drive.CurrentSpeed = 60;
        // A bare Collider is enough, because the bump reacts to any trigger entry.
        bump.SendMessage("OnTriggerEnter", new Collider());
        Assert.True(drive.blockRightMovement && drive.Bumping && drive.CarCollideSound.isPlaying);
        Assert.False(drive.blockLeftMovement);
        Assert.Equal(60 - drive.BumpSpeedReduction, drive.CurrentSpeed);
        bump.SendMessage("OnTriggerEnter", new Collider());
        // The second bump would take the speed to 60 minus twice BumpSpeedReduction, but the
        // result is clamped at MinSpeed.
        Assert.Equal(drive.MinSpeed, drive.CurrentSpeed);
        // 66 frames let the bump state expire, and the hoot then follows.
        Frames(1.1f);
        Assert.False(drive.Bumping);
        Assert.True(drive.CarHootSound.isPlaying);
        bump.SendMessage("OnTriggerExit", new Collider());
        Assert.False(drive.blockRightMovement);
    }

    // Asks as a spawner would, until the pool's chance gives a car.
    static GameObject Traffic(int lane)
    {
        // The pool grants a car only by chance, so up to 300 attempts are made. A null result
        // after all of them is read by the tests as a refusal.
        for (var i = 0; i < 300; i++)
        {
            var car = CarPool.Instance.TryGetCar(lane);
            if (car != null) return car;
        }
        return null;
    }

    [Fact]
    public void CarPoolGivesTrafficOnlyAboveItsStartSpeedAndWithinItsLimits()
    {
        Play();
        // A cap of two cars makes the third request refused until DecreaseCarCount frees a slot.
        CarPool.Instance.MinMilliSecBetweenGen = 500;
        CarPool.Instance.MaxNumberCars = 2;
        Host.Command("wait 1.2");
        // Even after 1.2 seconds, no traffic comes while the car is still at its starting speed.
        Assert.Null(Traffic(0));
        Drive.Instance.CurrentSpeed = Drive.Instance.MaxSpeed;
        var first = Traffic(0);
        // A second request for lane 0 is refused while lane 1 still yields a car.
        Assert.Null(Traffic(0));
        var second = Traffic(1);
        Assert.Null(Traffic(2));
        CarPool.Instance.DecreaseCarCount();
        var third = Traffic(2);
        Assert.Contains(first, CarPool.Instance.CarPrefabs);
        // Consecutive cars are expected to come from different prefabs.
        Assert.NotEqual(first.name, second.name);
        Assert.NotEqual(second.name, third.name);
    }

    [Fact]
    public void PassingAddsToTheScoreAndFloatsAFadingPlusText()
    {
        var game = Play();
        // One fast pass is worth 10 points, as both the label and the floating "+10" show.
        Host.Command("Game AddFastPassScore");
        Assert.Equal("10", game.ScoreText.text);
        Assert.True(game.CarPassAudio.isPlaying);
        Frames(0.5f);
        var floating = game.ScoreTextParent.transform.GetChild(0);
        Assert.Equal("+10", floating.GetComponent<Text>().text);
        Assert.True(floating.localPosition.y > 0 && floating.GetComponent<Text>().color.a < 1);
        Frames(2);
        // After 2.5 seconds in total, the floating text has removed itself from ScoreTextParent.
        Assert.Equal(0, game.ScoreTextParent.transform.childCount);
    }

    [Fact]
    public void ACrashShakesReportsSavesAndCountsTheCreditsUpOnTheEndScreen()
    {
        var game = Play();
        Host.Command("Game AddFastPassScore");
        var camera = Drive.Instance.DriveCamera.transform;
        var shake = camera.GetComponent<CameraShake>();
        var rest = camera.localPosition;
        var early = Output(() =>
        {
            Host.Command("Game CarCrash");
            Assert.True(game.CarCrashAudio.isPlaying && shake.enabled);
            Assert.Equal(0, Drive.Instance.CurrentSpeed);
            Frames(0.2f);
            Assert.NotEqual(rest, camera.localPosition);
            // The frames here add up to 114 (12 + 102), about 1.9 seconds after the crash. The
            // camera shake must be over by then, and no ad may have shown yet.
            Frames(1.7f);
        });
        Assert.False(shake.enabled);
        Assert.Equal(rest, camera.localPosition);
        Assert.Contains("Leaderboard YOUR_LEADERBOARD_ID: score 10", early);
        Assert.DoesNotContain("Ad shown", early);
        // Twelve more frames, reaching 2.1 seconds, bring the video interstitial.
        Assert.Contains("Ad shown: video", Output(() => Frames(0.2f)));
        Assert.True(game.GameEndCanvas.activeSelf);
        Assert.Equal("Score : 10", game.GameEndScoreText.text);
        Assert.Equal("Credits : 10C", game.GameEndCreditsText.text);
        // Credits start at zero because of the constructor, so one score of 10 saves exactly 10
        // credits.
        Assert.Equal(10, PlayerPrefs.GetInt(GameVars.CreditsKey));
    }

    [Fact]
    public void InTestModeACrashDoesNothing()
    {
        var game = Play();
        game.TestMode = true;
        Host.Command("Game CarCrash");
        Frames(1);
        Assert.False(game.CarCrashAudio.isPlaying || game.GameEndCanvas.activeSelf);
        // The car is still moving, which proves the crash did not zero the speed.
        Assert.True(Drive.Instance.CurrentSpeed > Drive.Instance.MinSpeed);
    }

    [Fact]
    public void ThePauseMenuStopsGameTimeUntilItIsClosed()
    {
        var game = Play();
        Host.Command("Game AccDown true");
        Host.Command("Game ShowHideMenu");
        var speed = Drive.Instance.CurrentSpeed;
        Frames(1);
        Assert.True(game.Menu.activeSelf);
        // While the menu is open, holding the accelerator must not change the speed during 60
        // frames.
        Assert.Equal(speed, Drive.Instance.CurrentSpeed);
        Host.Command("Game ShowHideMenu");
        Frames(1);
        Assert.False(game.Menu.activeSelf);
        Assert.True(Drive.Instance.CurrentSpeed > speed);
    }

    [Fact]
    public void ToggleSoundSilencesEverySourceAndSavesTheChoice()
    {
        var game = Play();
        var engine = GameObject.Find("EngineSound").GetComponent<SoundController>();
        Host.Command("Game ToggleSound");
        Frames(0.1f);
        // Muting is checked after six frames, while unmuting is checked right away. Both cover
        // every AudioSource in the scene.
        Assert.All(Object.FindObjectsOfType<AudioSource>(), source => Assert.Equal(0, source.volume));
        Assert.False(engine.enabled || PlayerPrefsX.GetBool("SoundOn", true));
        Assert.Equal("SOUND ON", game.SoundOnText.text);
        Host.Command("Game ToggleSound");
        Assert.All(Object.FindObjectsOfType<AudioSource>(), source => Assert.Equal(0.5f, source.volume));
        // The default arguments to GetBool are the opposite of the expected value, so each
        // assertion passes only if the key was really written.
        Assert.True(engine.enabled && PlayerPrefsX.GetBool("SoundOn", false));
        Assert.Equal("SOUND OFF", game.SoundOnText.text);
    }

    [Theory]
    [InlineData(Game.LevelType.Normal, "game_level_normal")]
    [InlineData(Game.LevelType.Desert, "game_level_desert")]
    public void RestartLoadsTheGameAndTheLevelOfItsType(Game.LevelType level, string scene)
    {
        var game = Play();
        // The level type is set after the first load, so it is RestartGame that has to pick the
        // matching level scene.
        GameVars.LevelType = level;
        Host.Command("Game RestartGame");
        Engine.Frame(1 / 60f);
        // A different Game instance proves the scene was reloaded rather than reset in place.
        Assert.NotSame(game, Game.Instance);
        Assert.NotNull(GameObject.Find(scene));
    }

    [Fact]
    public void GoHomeLoadsHomeAndTheInterstitialStillShows()
    {
        Play();
        var output = Output(() =>
        {
            Host.Command("Game GoHome");
            // 126 frames give the interstitial time to show, even though the scene changes to
            // home.
            Frames(2.1f);
        });
        Assert.Equal("home", Application.loadedLevelName);
        Assert.Contains("Ad shown: video", output);
    }

    [Fact]
    public void TheSelectedCarIsTheOnlyOneActiveAndTheOneUsed()
    {
        GameVars.SelectedCarNum = 1;
        Action<string, LoadSceneMode> doubleScore = (scene, mode) =>
        {
            // The handler runs during Play, before the test gets control, so the SLS car already
            // has a doubled multiplier when play starts.
            if (scene == "game_basic") GameObject.Find("SLS").GetComponent<Drive>().ScoreMultiplier = 2;
        };
        SceneManager.sceneLoaded += doubleScore;
        var game = Play();
        // The handler is removed so that later scene loads in other tests keep their normal
        // multiplier.
        SceneManager.sceneLoaded -= doubleScore;
        var sls = game.Cars[1];
        Assert.Equal(new[] { sls }, game.Cars.Where(car => car.activeSelf));
        Assert.Same(sls.GetComponent<Drive>(), Drive.Instance);
        Assert.Same(Drive.Instance.CarSoundClip, sls.GetComponentInChildren<AudioSource>().clip);
        Assert.Same(sls.transform.FindChildByName("CrashSound").GetComponent<AudioSource>(), game.CarCrashAudio);
        Host.Command("Game AddFastPassScore");
        // One fast pass is 10 points, doubled by the multiplier to 20.
        Assert.Equal("20", game.ScoreText.text);
    }

    [Fact]
    public void SavedProgressIsReadBackWhenGameVarsWakes()
    {
        Play();
        Host.Command("Game ToggleSound");
        GameVars.Credits = 500;
        GameVars.SaveCredits();
        GameVars.SaveUnlockedCar("SLS");
        GameVars.SaveUnlockedDesert();
        GameVars.Credits = 0;
        // The in-memory values are wiped so that only what was saved can produce the values
        // asserted after home loads.
        GameVars.UnlockedCars = null;
        GameVars.DesertUnlocked = false;
        GameVars.SoundOn = true;
        Host.Command("load home");
        Assert.Equal(500, GameVars.Credits);
        Assert.True(GameVars.UnlockedCars["SLS"] && GameVars.DesertUnlocked);
        // After the read, UnlockedCars holds a Ferrari entry set to false, because only SLS was
        // saved as unlocked.
        Assert.False(GameVars.UnlockedCars["Ferrari"] || GameVars.SoundOn);
        Assert.Equal("Credits : 500C", StartUI.Instance.CreditsText.text);
    }

    [Fact]
    public void PurchasesAreRefusedUnlessPaidAndAPaidDesertIsUnlockedAndSaved()
    {
        Host.Command("load home");
        GoogleIAB.Catalogue.Add(new GoogleSkuInfo { productId = "unlock_desert_level", price = "0.99" });
        GoogleIAB.Catalogue.Add(new GoogleSkuInfo { productId = "another_game_item", price = "1.99" });
        IAPManager.IAPAmounts.Clear();
        Host.Command("IAPManager LoadProducts");
        // The catalogue is emptied so other tests start without these products. Only the desert
        // product is expected to have reached IAPAmounts.
        GoogleIAB.Catalogue.Clear();
        Assert.Equal(new KeyValuePair<string, string>("unlock_desert_level", "0.99"), IAPManager.IAPAmounts.Single());
        Host.Command("IAPManager BuyItem unlock_desert_level");
        // A purchase made while PurchasesSucceed is false must leave the desert locked.
        Assert.False(GameVars.DesertUnlocked);
        GoogleIAB.PurchasesSucceed = true;
        var output = Output(() =>
        {
            Host.Command("IAPManager BuyItem unlock_desert_level");
            Engine.Frame(1 / 60f);
        });
        // The flag is reset right away so that later tests keep refusing purchases.
        GoogleIAB.PurchasesSucceed = false;
        Assert.True(GameVars.DesertUnlocked && PlayerPrefsX.GetBool(GameVars.DesertUnlockedKey, false));
        // A successful desert purchase reloads home within one frame.
        Assert.Contains("Loading scene home", output);
    }

    [Fact]
    public void AFinishedRewardedAdAddsSavedCreditsAndASkippedOneNothing()
    {
        Host.Command("load home");
        Host.Command("VideoAds ShowRewardedCreditsAd");
        // Credits start at zero, so one finished rewarded ad is worth 2000.
        Assert.Equal(2000, PlayerPrefs.GetInt(GameVars.CreditsKey));
        Assert.Equal("Credits : 2000C", StartUI.Instance.CreditsText.text);
        Advertisement.Result = ShowResult.Skipped;
        Host.Command("VideoAds ShowRewardedCreditsAd");
        // The result is set back to Finished for later tests, and the skipped ad must have added
        // nothing.
        Advertisement.Result = ShowResult.Finished;
        Assert.Equal(2000, GameVars.Credits);
    }

    [Fact]
    public void MoreGamesOpensTheLink()
    {
        Host.Command("load home");
        Assert.Contains("more games page opened", Output(() => Host.Command("MoreGamesAd ShowMoreGamesAd")));
    }

    [Fact]
    public void ShareNamesTheScoreOnlyWhileAGameHasOne()
    {
        Play();
        var general = Output(() => Host.Command("ShareHandler Share"));
        Host.Command("Game AddFastPassScore");
        var scored = Output(() => Host.Command("ShareHandler Share"));
        Host.Command("load home");
        // The share text on home equals the one from a game with no score yet.
        Assert.Equal(general, Output(() => Host.Command("ShareHandler Share")));
        Assert.DoesNotContain(" : 10\n", general);
        Assert.Contains(" : 10\n", scored);
    }

    [Fact]
    public void TheEngineLoopsTheCarsClipAndItsPitchRisesWithTheRevs()
    {
        Play();
        var engine = GameObject.Find("EngineSound").GetComponent<AudioSource>();
        Assert.True(engine.loop && engine.isPlaying);
        Assert.Same(Drive.Instance.CarSoundClip, engine.clip);
        // The idle pitch is taken before accelerating, so any rise can only come from the revs.
        var idle = engine.pitch;
        Drive.Instance.AccMod = 10;
        Host.Command("Game AccDown true");
        Frames(1);
        Assert.True(engine.pitch > idle);
    }

    [Fact]
    public void ExtensionHelpers()
    {
        var calls = 0;
        var items = new[] { 1, 2 }.ForEach(i => calls++);
        // ForEach is lazy: no callback runs until the sequence is enumerated. Count then runs it
        // once per item, two times.
        Assert.Equal(0, calls);
        Assert.Equal(2, items.Count());
        Assert.Equal(2, calls);
        var root = new GameObject("root").transform;
        root.localPosition = new Vector3(1, 2, 3);
        var deep = new GameObject("deep").transform;
        deep.parent = new GameObject("child").transform;
        deep.parent.parent = root;
        // The search reaches a grandchild, not only direct children, and returns null for a name
        // that is absent.
        Assert.Same(deep, root.FindChildByName("deep"));
        Assert.Null(root.FindChildByName("none"));
        deep.localScale = new Vector3(2, 2, 2);
        deep.ResetTransformation();
        // Although root sits at (1, 2, 3), the reset puts deep at the world origin and gives it
        // unit scale.
        Assert.Equal(Vector3.zero, deep.position);
        Assert.Equal(new Vector3(1, 1, 1), deep.localScale);
        Assert.Equal("Max speed", "MaxSpeed".SpaceBeforeCapitals());
    }

    [Fact]
    public void PhysicsTestMovesForwardEachFrame()
    {
        var body = new GameObject("PhysicsTest").AddComponent<PhysicsTest>().transform;
        Frames(0.05f);
        // 0.05 seconds is 3 frames, so a z of 0.03 means 0.01 per frame, compared to five decimal
        // places.
        Assert.Equal(0.03f, body.localPosition.z, 5);
    }
}
