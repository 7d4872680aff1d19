/*
 * Drives a car along a scrolling road each frame. Update turns the brake, the accelerator (forced
 * on in test mode) or coasting into a change of CurrentSpeed, shifts gears at the ChangeSpeeds
 * thresholds, moves the road backward by the speed, then derives RPM and Revs. SideMovement steers
 * from the smoothed device tilt, obeys the side blocks set by BlockMovement, and turns the
 * steering wheel and the camera with it. Start needs Game.Instance and DriveCamera to be set, and
 * Instance refers to the last Drive to wake.
 */
using UnityEngine;

public class Drive : MonoBehaviour
{
	public int CurrentGear = 0;
    /// <summary>
    /// Indexed by CurrentGear; in gear 0 with AccMod 0.1, the accelerator adds 4.35 × 0.1 = 0.435
    /// speed per second.
    /// </summary>
    public float[] GearRatios = new float[] { 4.35f, 2.50f, 1.66f, 1.23f, 1f };
    /// <summary>
    /// Going above entry i shifts from gear i to gear i+1, and dropping below it shifts back; with
    /// five gears the last entry never triggers an upshift.
    /// </summary>
    public float[] ChangeSpeeds = new float[] { 50f, 80f, 105f, 130f, 150f };
    public float CurrentSpeed = 0f;
    public float MaxSpeed = 170f;
    public float SpeedMod = 0.1f;
    public float BrakeMod = 0.1f;
    public float MinSpeed = 25f;
    public float RPM = 0f;
	public float typeDiameter = 31; 
	
	public float CoastSpeedReduce = 0f;

    public float CarMaxRPM = 6000;
    
    public bool AccDown { get; set; }
    public bool BrakeDown { get; set; }

    public float AccelInput = 0;

    public float AccMod = 0.1f;

	public static Drive Instance;

    Transform MovingRoad;

    public float MinMaxXAccel = 0.3f;
    public float RoadWidth = 5f;
    public Transform SteeringWheel;
    public float SteeringLerpMod= 5f;
    public float SideMovementSpeedMod = 2f;

    public float MaxSteeringWheelRotation = 30f;
    public float SteeringAnimLerpMod = 6f;

    public float CamMoveXOnSteerBounds = 0.1f;

    float initialCameraLocalX;
    float initialCameraLocalZ;
    public float maxCamMoveForSpeed = 0.15f;

    public float Revs;
    float m_RevRangeBoundary = 1f;
    private float m_Topspeed = 200;

    float m_GearFactor;

    public bool blockLeftMovement, blockRightMovement;

    public AudioSource CarCollideSound;
    public AudioSource CarHootSound;

    public float BumpSpeedReduction = 25f;

    public int ScoreMultiplier = 1;
    public bool Bumping;

    public AudioClip CarSoundClip;
    public float CarSoundDefaultPitch = 1f;
    public float CarSoundDefaultVolume = 1f;

    public Camera DriveCamera;

    void Awake()
    {
        Instance = this;
    }

	void Start ()
	{
        MovingRoad = Game.Instance.MovingRoad;
        CurrentSpeed = MinSpeed;

        initialCameraLocalX = DriveCamera.transform.localPosition.x;
        initialCameraLocalZ = DriveCamera.transform.localPosition.z;
	}

    public void BlockMovement(BumpCollider.CarSides carSide)
    {
        if (carSide == BumpCollider.CarSides.Left)
        blockLeftMovement = true;
        if (carSide == BumpCollider.CarSides.Right)
            blockRightMovement = true;
        Bumping = true;
    }

    public void BumpCar()
    {
        // A bump slows the car down to MinSpeed at most, as braking does.
        CurrentSpeed = Mathf.Max(CurrentSpeed - BumpSpeedReduction, MinSpeed);
        CarCollideSound.Play();
        // Invoke finds these methods by name, so renaming RemoveBumping or CarHoot stops them from
        // running, with no compile error.
        Invoke("RemoveBumping", 1f);
        Invoke("CarHoot", Random.Range(.5f, 1f));
    }

    void RemoveBumping()
    {
        Bumping = false;
    }

    void CarHoot()
    {
        CarHootSound.Play();
    }

    public void UnBlockMovement()
    {
        blockLeftMovement = false;
        blockRightMovement = false;
    }

    private void SideMovement()
    {
        // The tilt is eased toward the latest reading and then clamped to ±MinMaxXAccel, so with
        // the defaults the car moves at most 0.3 / 2 = 0.15 units per frame, not per second.
        accel = Vector3.Lerp(accel, Input.acceleration, SteeringLerpMod * Time.deltaTime);
		float inputX = Mathf.Clamp(accel.x, -MinMaxXAccel, MinMaxXAccel);

        if (blockLeftMovement && inputX < 0)
        {
            inputX = 0f;
        }

        if (blockRightMovement && inputX > 0)
        {
            inputX = 0f;
        }       

        transform.localPosition += new Vector3(inputX / SideMovementSpeedMod, 0, 0);

		if (transform.localPosition.x > RoadWidth)
		{
			transform.localPosition = new Vector3(RoadWidth, transform.localPosition.y, transform.localPosition.z);
		}
		if (transform.localPosition.x < -RoadWidth)
		{
			transform.localPosition = new Vector3(-RoadWidth, transform.localPosition.y, transform.localPosition.z);
		}

        // The wheel follows the raw tilt rather than the eased value, so a tilt of 0.5 aims it at
        // -15 degrees.
        SteeringWheel.eulerAngles = new Vector3(SteeringWheel.eulerAngles.x, SteeringWheel.eulerAngles.y, Mathf.LerpAngle(SteeringWheel.eulerAngles.z, MaxSteeringWheelRotation * -Input.acceleration.x, Time.deltaTime * SteeringAnimLerpMod));

        CameraMovement(inputX / (SteeringLerpMod / 3));

    }

    Vector3 accel;

    void Update ()
	{
        if (Game.Instance.TestMode) AccDown = true;

        SideMovement();

        if (BrakeDown)
        {
            // Braking stops at MinSpeed; coasting stops reducing speed once it is at or below
            // MinSpeed.
            CurrentSpeed = (CurrentSpeed <= MinSpeed) ? MinSpeed : CurrentSpeed - BrakeMod * (Time.deltaTime * AccMod);
            AccelInput = 0f;
        }
        else if (AccDown)
        {
            AccelInput = 1f;
            CurrentSpeed = (CurrentSpeed >= MaxSpeed) ? MaxSpeed : CurrentSpeed + GearRatios[CurrentGear] * (Time.deltaTime * AccMod);
        }
        else
        {
            AccelInput = 0f;
            CurrentSpeed = (CurrentSpeed <= MinSpeed) ? CurrentSpeed : CurrentSpeed - (CoastSpeedReduce * (Time.deltaTime * AccMod));
        }

        // Each frame checks one step up and one step down, so a large jump in speed shifts through
        // the gears over several frames.
        if (CurrentGear < ChangeSpeeds.Length - 1)
        {
            if (CurrentSpeed > ChangeSpeeds[CurrentGear])
            {
                CurrentGear++;
                GearChange(true);
            }
        }
        
        if (CurrentGear > 0)
        {
            if (CurrentSpeed < ChangeSpeeds[CurrentGear - 1])
            {
                CurrentGear--;
                GearChange(false);
            }
        }

        if (MovingRoad != null)
        MovingRoad.localPosition -= new Vector3(0f, 0f, CurrentSpeed / SpeedMod * Time.deltaTime);

        // Revs here is the value left by the previous frame's CalculateRevs, which runs next.
        RPM = 1 * (CurrentSpeed / 1.6f) * GearRatios[CurrentGear] * 336.13f / typeDiameter * Revs;

        CalculateRevs();

    }

    /// <summary>
    /// Sets x straight from the steering input and eases z back with speed: at MaxSpeed the target
    /// is initialCameraLocalZ - 0.15, and at half speed it is initialCameraLocalZ - 0.075.
    /// </summary>
    void CameraMovement(float accInputX)
    {
        DriveCamera.transform.localPosition = new Vector3(initialCameraLocalX + accInputX * CamMoveXOnSteerBounds, DriveCamera.transform.localPosition.y, DriveCamera.transform.localPosition.z);

        float cameraMovementSpeed = (CurrentSpeed / MaxSpeed) * maxCamMoveForSpeed;

        DriveCamera.transform.localPosition = new Vector3(DriveCamera.transform.localPosition.x, DriveCamera.transform.localPosition.y, Mathf.Lerp(DriveCamera.transform.localPosition.z, initialCameraLocalZ - cameraMovementSpeed, Time.deltaTime * 10f));
    }

    void GearChange(bool changeUp)
    {
        float camMove = 0.01f;

        // Only an upshift moves the camera, tweening its world z back by 0.01 over 0.125 seconds;
        // a downshift does nothing.
        if (changeUp)
            LeanTween.moveZ(DriveCamera.gameObject, DriveCamera.transform.position.z - camMove, 0.125f).setOnComplete(delegate(){});
    }

    static float CurveFactor(float factor)
    {
        // Eases out: 0 stays 0, 0.5 gives 0.75 and 1 gives 1.
        return 1 - (1 - factor)*(1 - factor);
    }


    // unclamped version of Lerp, to allow value to exceed the from-to range
    static float ULerp(float from, float to, float value)
    {
        return (1.0f - value) * from + value * to;
    }


    void CalculateGearFactor()
    {
        
        float f = (1f/GearRatios.Length);
        // With five ratios each gear spans a fifth of CurrentSpeed / m_Topspeed; in gear 1 at
        // speed 50, 0.25 gives InverseLerp(0.2, 0.4, 0.25) = 0.25, which m_GearFactor then
        // approaches smoothly.
        var targetGearFactor = Mathf.InverseLerp(f*CurrentGear, f*(CurrentGear + 1), Mathf.Abs(CurrentSpeed / m_Topspeed));
        m_GearFactor = Mathf.Lerp(m_GearFactor, targetGearFactor, Time.deltaTime*5f);
    }


    void CalculateRevs()
    {
        // calculate engine revs (for display / sound)
        CalculateGearFactor();

        var gearNumFactor = CurrentGear/((float)GearRatios.Length);
        // With m_RevRangeBoundary at 1, the range runs from CurveFactor(gear / 5) to 1; in gear 1
        // that is 0.36 to 1, so a gear factor of 0.25 gives Revs = 0.36 + 0.25 × 0.64 = 0.52.
        var revsRangeMin = ULerp(0f, m_RevRangeBoundary, CurveFactor(gearNumFactor));
        var revsRangeMax = ULerp(m_RevRangeBoundary, 1f, gearNumFactor);
        Revs = ULerp(revsRangeMin, revsRangeMax, m_GearFactor);
    }

}
