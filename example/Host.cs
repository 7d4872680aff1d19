// The host: plays Unity's part for the game's scripts. It builds the objects of each scene as it
// loads, loads home, then plays the commands typed on standard input, one a line.
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// Runs before Main, so every scene that is loaded, home included, gets its objects built by
    /// Build.
    /// </summary>
    static Host()
    {
        SceneManager.sceneLoaded += Build;
    }

    public static void Main()
    {
        // Home is loaded and run for one frame before any input is read; the loop ends when
        // standard input closes.
        Command("load home");
        string line;
        while ((line = Console.ReadLine()) != null) Command(line);
    }

    // load SCENE, tilt X, wait SECONDS, or OBJECT MEMBER [VALUE]: a touch on a control wired to it.
    public static void Command(string line)
    {
        // Runs of spaces collapse, so a blank line does nothing; a load, tilt or wait with no
        // second word throws IndexOutOfRangeException.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        if (words[0] == "load")
        {
            SceneManager.LoadScene(words[1]);
            // LoadScene only queues the scene; this frame loads it, builds it through Build, then
            // runs Start and one Update of 1/60 s.
            Engine.Frame(1 / 60f);
        }
        else if (words[0] == "tilt") Input.acceleration = new Vector3(Number(words[1]), 0, 0);
        else if (words[0] == "wait") Wait(Number(words[1]));
        else Touch(words);
    }

    static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    // Frames at 60 a second in real time, then the screen: each enabled Text that shows something.
    static void Wait(float seconds)
    {
        // The frame count is seconds times 60, rounded: wait 1.5 gives 90 frames, and wait 0.01
        // gives one.
        for (var i = 0; i < Math.Round(seconds * 60); i++)
        {
            // 1000 / 60 is integer division, so each frame sleeps 16 ms for 1/60 s of game time.
            Thread.Sleep(1000 / 60);
            Engine.Frame(1 / 60f);
        }
        // Only Texts on objects active in the hierarchy are found, in the order their objects were
        // created.
        foreach (var t in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.enabled && !string.IsNullOrEmpty(t.text)))
            Console.WriteLine("{0}: {1}", t.name, t.text);
    }

    static void Touch(string[] words)
    {
        var target = words.Length > 1 ? GameObject.Find(words[0]) : null;
        // Components are tried in the order they were added; the first with a public method or
        // property of that name wins, and a method beats a property on the same component.
        foreach (var c in target == null ? new Component[0] : target.GetComponents<Component>())
        {
            var method = c.GetType().GetMethod(words[1]);
            var property = c.GetType().GetProperty(words[1]);
            if (method != null)
                method.Invoke(c, method.GetParameters().Select((p, i) => Value(words, i + 2, p.ParameterType)).ToArray());
            else if (property != null)
                property.SetValue(c, Value(words, 2, property.PropertyType));
            else continue;
            return;
        }
        // Reached when only one word was typed, when no active object has that name, or when no
        // component has the member.
        Console.WriteLine("Unknown object or member: {0}", string.Join(" ", words));
    }

    static object Value(string[] words, int index, Type type)
    {
        return index < words.Length ? Convert.ChangeType(words[index], type, CultureInfo.InvariantCulture) : null;
    }

    static void Build(string scene, LoadSceneMode mode)
    {
        // Any other scene name gets only one empty object named after the scene.
        if (scene == "home") Home();
        else if (scene == "game_basic") GameBasic();
        else new GameObject(scene); // a level scene holds only scenery
    }

    static GameObject Child(string name, Transform parent)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        return go;
    }

    static T Add<T>(string name, Transform parent = null) where T : Component, new()
    {
        return Child(name, parent).AddComponent<T>();
    }

    /// <summary>
    /// These objects are made during the load, so their components wake only after Build returns,
    /// in the order added; fields set after Add, such as CreditsText, are in place before Awake.
    /// </summary>
    static void Home()
    {
        Add<GameVars>("GameVars");
        var startUI = Add<StartUI>("StartUI");
        startUI.CreditsText = Add<Text>("CreditsText", startUI.transform);
        Add<VideoAds>("VideoAds");
        Add<IAPManager>("IAPManager");
        Add<MoreGamesAd>("MoreGamesAd");
        Add<ShareHandler>("ShareHandler");
        Add<InterstitialsAds>("InterstitialsAds");
    }

    static void GameBasic()
    {
        Add<GameVars>("GameVars");
        var game = Add<Game>("Game");
        var hud = game.transform;
        game.ScoreText = Add<Text>("ScoreText", hud);
        game.SpeedText = Add<Text>("SpeedText", hud);
        game.GearText = Add<Text>("GearText", hud);
        game.GearRatioText = Add<Text>("GearRatioText", hud);
        game.RPMText = Add<Text>("RPMText", hud);
        game.Menu = Child("Menu", hud);
        game.SoundOnText = Add<Text>("SoundOnText", game.Menu.transform);
        // Menu is deactivated before anything wakes, so its components stay asleep until it is
        // activated.
        game.Menu.SetActive(false);
        game.GameEndCanvas = Child("GameEndCanvas", hud);
        game.GameEndScoreText = Add<Text>("GameEndScoreText", game.GameEndCanvas.transform);
        game.GameEndCreditsText = Add<Text>("GameEndCreditsText", game.GameEndCanvas.transform);
        game.GameEndCanvas.SetActive(false);
        game.MovingRoad = new GameObject("MovingRoad").transform;
        game.ScoreTextParent = new GameObject("ScoreTexts");
        game.Arms = new GameObject("Arms");
        var prefabs = new GameObject("Prefabs");
        // The inactive root keeps the templates under it from waking, updating or being found;
        // Instantiate puts copies at the root, where they are active.
        prefabs.SetActive(false);
        game.ScoreTextPrefab = Add<Text>("ScoreTextPrefab", prefabs.transform).gameObject;
        game.Cars = new[] { "Mustang", "SLS", "Ferrari" }.Select(Car).ToArray();
        Add<CarPool>("CarPool").CarPrefabs = new[] { "Truck", "Van", "Sedan" }.Select(n => Child(n, prefabs.transform)).ToArray();
        Add<Achivements>("Achivements");
        Add<ShareHandler>("ShareHandler");
    }

    static GameObject Car(string name)
    {
        var drive = Add<Drive>(name);
        var car = drive.transform;
        drive.SteeringWheel = Child("SteeringWheel", car).transform;
        drive.CarSoundClip = new AudioClip { name = name + " engine" };
        // SoundController sits on the same object as the AudioSource, so its GetComponent in Start
        // finds that AudioSource.
        Add<AudioSource>("EngineSound", car).gameObject.AddComponent<SoundController>();
        drive.DriveCamera = Add<Camera>("Camera", car);
        // The shake is disabled before it wakes, so no OnEnable is sent now; enabling it later
        // sends OnEnable, which starts a shake.
        drive.DriveCamera.gameObject.AddComponent<CameraShake>().enabled = false;
        foreach (var sound in new[] { "CrashSound", "CarPassingSound", "CarCollideSound", "CarHootSound" })
            Add<AudioSource>(sound, drive.DriveCamera.transform);
        Add<BumpCollider>("LeftBump", car).CarSide = BumpCollider.CarSides.Left;
        Add<BumpCollider>("RightBump", car).CarSide = BumpCollider.CarSides.Right;
        return car.gameObject;
    }
}
