/*
 * Runs one race: on wake it activates only the car picked in GameVars.SelectedCarNum and hides the
 * rest. It then wires that car's Drive, its engine sound and its camera's child audio sources into
 * its own fields, and applies the saved sound setting. Each frame it copies speed, gear and RPM
 * from Drive.Instance into UI texts. Passes add ScorePerPass to TotalScore and queue "+n" labels
 * that a repeating ShowScore call floats and fades. A crash outside TestMode runs EndGame, which
 * stops the car, banks TotalScore into GameVars.Credits and counts the credit text up.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using Prime31;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Game : MonoBehaviour
{
    public enum LevelType
    {
        Normal,
        Desert
    }

    public GameObject ScoreTextParent;


    public GameObject ScoreTextPrefab;

    /// <summary>
    /// Base points per pass, multiplied once in Start by the car's ScoreMultiplier; with 10 and a
    /// multiplier of 2, each pass is worth 20.
    /// </summary>
    public int ScorePerPass = 10;
    public bool TestMode;
    public CameraShake CrashCameraShake;

    public AudioSource CarCrashAudio; //The sound the car makes when he crashes

    public AudioSource CarPassAudio; //The sound the car makes when he passes someone.


    public GameObject Arms;
    public Text ScoreText;

    public int TotalScore;

    public GameObject[] Cars;

    public int CurrentCarNum; //The current car that has been spawned.
    public Text SpeedText;
    public Text GearText;
    public Text GearRatioText;
    public Text RPMText;
    /// <summary>
    /// Pending "+n" strings, filled by AddFastPassScore and drained one per ShowScore call, so a
    /// burst of passes shows as labels spaced 0.25 s apart.
    /// </summary>
    private readonly Queue scoreTextQueue = new Queue();


    public GameObject Menu;
    public Text SoundOnText;

    public Transform MovingRoad;

    public GameObject GameEndCanvas;
    public Text GameEndScoreText;
    public Text GameEndCreditsText;

    private Drive currentDrive;

    public static Game Instance;
    private SoundController SoundController;

    private void Awake()
    {
        // CurrentCarNum must index into Cars, or the SetActive call after the loop throws.
        CurrentCarNum = GameVars.SelectedCarNum; //Select car initalized in the main menu

        Instance = this;

        for (var i = 0; i < Cars.Length; i++)
            if (i != CurrentCarNum)
                Cars[i].SetActive(false); //Remove all the others from the scene
        Cars[CurrentCarNum].SetActive(true); //Activate the one we need

        // SetupCar must come first, because SetSoundLevels enables or disables the SoundController
        // it finds, and Start reads currentDrive.
        SetupCar();
        SetSoundLevels();
    }


    // Use this for initialization
    private void Start()
    {
        // Time.timeScale is global and the pause menu sets it to 0, so it is reset here when the
        // scene starts.
        Time.timeScale = 1;
        GearText.enabled = false;
        GearRatioText.enabled = false;
        RPMText.enabled = false;
        // Calls ShowScore right away and then every 0.25 s of scaled time.
        InvokeRepeating("ShowScore", 0f, 0.25f);
        ScorePerPass *= currentDrive.ScoreMultiplier;
    }

    private void SetupCar()
    {
        currentDrive = Cars[CurrentCarNum].GetComponent<Drive>();
        // The engine sound is looked up by child name under the car itself, while the crash, pass,
        // collide and hoot sources are children of the car's drive camera.
        SoundController = Cars[CurrentCarNum].transform.FindChildByName("EngineSound")
            .GetComponent<SoundController>();
        SoundController.engineThrottle = currentDrive.CarSoundClip;
        SoundController.engineThrottlePitchFactor = currentDrive.CarSoundDefaultPitch;
        SoundController.engineThrottleVolume = currentDrive.CarSoundDefaultVolume;

        CrashCameraShake = currentDrive.DriveCamera.GetComponent<CameraShake>();
        CarCrashAudio = currentDrive.DriveCamera.transform.FindChildByName("CrashSound")
            .GetComponent<AudioSource>();
        CarPassAudio = currentDrive.DriveCamera.transform.FindChildByName("CarPassingSound")
            .GetComponent<AudioSource>();

        currentDrive.CarCollideSound = currentDrive.DriveCamera.transform.FindChildByName("CarCollideSound")
            .GetComponent<AudioSource>();
        currentDrive.CarHootSound = currentDrive.DriveCamera.transform.FindChildByName("CarHootSound")
            .GetComponent<AudioSource>();
    }

    public void CarCrash()
    {
        // Reads TestMode from the static Instance rather than from this component.
        if (!Instance.TestMode)
        {
            CarCrashAudio.Play();
            CrashCameraShake.enabled = true;
            InterstitialsAds.Instance.ShowDelayedAd(2f);
            StartCoroutine(EndGame());
        }
    }

    public void AddFastPassScore()
    {
        CarPassAudio.Play();

        TotalScore += ScorePerPass; //Add to score
        // The counter updates at once; only the floating label waits in the queue.
        ScoreText.text = string.Format("{0}", TotalScore);
        scoreTextQueue.Enqueue(string.Format("+{0}", ScorePerPass));
    }

    #region currentDrive Properties

    public bool AccDown
    {
        get { return currentDrive.AccDown; }
        set { currentDrive.AccDown = value; }
    }

    public bool BrakeDown
    {
        get { return currentDrive.BrakeDown; }
        set { currentDrive.BrakeDown = value; }
    }

    #endregion

    private void Update()
    {
        // Speed is rounded to a whole number, and CurrentGear is zero-based, so gear 0 is shown as
        // 1.
        SpeedText.text = string.Format("{0:f0}", Drive.Instance.CurrentSpeed);
        GearText.text = string.Format("{0}", Drive.Instance.CurrentGear + 1);
        GearRatioText.text = string.Format("{0}", Drive.Instance.GearRatios[Drive.Instance.CurrentGear]);
        RPMText.text = string.Format("{0}", Drive.Instance.RPM);
    }

    private IEnumerator EndGame()
    {
        // Stops the car and removes the arms, the Drive component and the engine audio before the
        // end screen appears.
        Drive.Instance.CurrentSpeed = 0;
        Destroy(Arms);
        Destroy(Drive.Instance);
        Destroy(SoundController.GetComponentInChildren<AudioSource>());
        Destroy(SoundController);

        yield return new WaitForSeconds(0.5f);


        Debug.Log("Saving Score : " + TotalScore);
        // Credits are captured before the score is added so the text counts from the old total:
        // with 500 credits and a score of 30, 530 is saved and the text runs 500 to 530.
        var preScoreCredits = GameVars.Credits;
        GameVars.Credits += TotalScore;
        GameVars.SaveCredits();
        Achivements.Instance.SaveScore(TotalScore);
        ShowEndGameCanvas();

        var creditsText = ScriptLocalization.Get("CreditsKey");
        GameEndCreditsText.text = string.Format("{0} : {1}C", creditsText, preScoreCredits);
        // The bound is inclusive, so the last step shows preScoreCredits + TotalScore; each step
        // waits at least one frame.
        for (var i = 0; i <= TotalScore; i++)
        {
            GameEndCreditsText.text = string.Format("{0} : {1}C", creditsText, preScoreCredits + i);
            yield return new WaitForSeconds(0.005f);
        }
    }

    public void ShowEndGameCanvas()
    {
        GameEndCanvas.SetActive(true);
        GameEndScoreText.text = string.Format("{0} : {1}", ScriptLocalization.Get("ScoreKey"), TotalScore);
    }

    public void RestartGame()
    {
        // Loads the base scene alone, then adds the level scene chosen by GameVars.LevelType.
        SceneManager.LoadScene("game_basic");

        if (GameVars.LevelType == LevelType.Normal) SceneManager.LoadScene("game_level_normal", LoadSceneMode.Additive);
        if (GameVars.LevelType == LevelType.Desert) SceneManager.LoadScene("game_level_desert", LoadSceneMode.Additive);
    }

    private void ShowScore()
    {
        if (scoreTextQueue.Count > 0)
        {
            // Each label starts at ScoreTextParent's local origin, rises 300 units over 2 s and is
            // then destroyed, while its alpha fades from 1 to 0 over the first second.
            var textgo = Instantiate(ScoreTextPrefab);

            textgo.transform.parent = ScoreTextParent.transform;
            textgo.transform.localPosition = Vector3.zero;
            var s = (string) scoreTextQueue.Dequeue();

            textgo.GetComponentInChildren<Text>().text = s;

            LeanTween.moveLocalY(textgo, 300, 2f).setOnComplete(() => { Destroy(textgo); });

            LeanTween.value(textgo, 1, 0, 1f).setOnUpdate(val =>
            {
                textgo.GetComponentInChildren<Text>().color = new Color(1, 1, 1, val);
            });
        }
    }

    public void ToggleSound()
    {
        // Flips the setting, applies it, then stores it under "SoundOn", the key GameVars.InitVars
        // reads.
        GameVars.SoundOn = !GameVars.SoundOn;

        SetSoundLevels();

        PlayerPrefsX.SetBool("SoundOn", GameVars.SoundOn);
    }

    private void SetSoundLevels()
    {
        if (!GameVars.SoundOn)
        {
            Debug.Log("Turn sound off");
            SoundController.enabled = false;
            // Reaches only AudioSources present at the time of the call, and it overwrites each
            // one's own volume with a fixed 0 or 0.5.
            FindObjectsOfType<AudioSource>().ToList().ForEach(a => { a.volume = 0; });
        }
        else
        {
            Debug.Log("Turn sound on");
            SoundController.enabled = true;
            FindObjectsOfType<AudioSource>().ToList().ForEach(a => { a.volume = 0.5f; });
        }

        UpdateMenuLabels();
    }

    #region Menu related

    public void ShowHideMenu()
    {
        Menu.SetActive(!Menu.activeSelf);
        // With timeScale at 0, scaled-time waits such as ShowScore's repeat and EndGame's delays
        // stop until the menu closes.
        Time.timeScale = Menu.activeSelf ? 0 : 1;
    }

    public void GoHome()
    {
        InterstitialsAds.Instance.ShowDelayedAd(2f);
        Application.LoadLevelAsync("home");
    }

    private void UpdateMenuLabels()
    {
        // The label names the action the button performs, so it reads "SOUND OFF" while sound is
        // on.
        SoundOnText.text = GameVars.SoundOn ? "SOUND OFF" : "SOUND ON";
    }

    #endregion
}
