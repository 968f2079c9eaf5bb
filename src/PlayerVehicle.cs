/*
 * Drives a four-wheel player vehicle with Unity's WheelCollider physics. During the action phase,
 * each Update does several things in turn: it handles a queued respawn, loosens wheel friction
 * when more wheels touch down, and runs ControlVehicle. It then scores wheelies, air time, rolls
 * and spins through ScoreShow. ControlVehicle derives engine RPM from wheel RPM and the gear
 * ratio, picks the engine track, and raycasts each wheel for mesh placement and ice. It also sets
 * steering, shifts the centre of mass from suspension compression, and applies forward or reverse
 * torque. CheckAir recounts grounded wheels into groundFlag and advances the air and wheelie
 * timers. Start must run first, since it detaches the trails, builds the ice curves and caches the
 * initial friction and centre of mass.
 */
using UnityEngine;
using System.Collections;

public class PlayerVehicle : MonoBehaviour
{
    /// <summary>
    /// Start copies this into soundTimer, which ControlVehicle then advances by deltaTime every
    /// frame.
    /// </summary>
    private const float LOOP_SOUND_TIME = 2.7f;

    // How much brake power to use when the brake isn't being applied
    private const float DEFAULT_BRAKE_TORQUE = 30.0f;
    private const float MAX_STEER_ANG = 720.0f;
    /// <summary>
    /// Scales the combined steer input into a wheel steer angle. For example, steer 100 at full
    /// change and no ice gives -4 degrees on the front wheels and +2 on the back. It is also reused
    /// as the low end of the sideways stiffness lerp when rolling backwards in forward drive.
    /// </summary>
    private const float STEER_ADJUSTMENT_FACTOR = 0.04f;

    /// <summary>
    /// FrontLeftWheel is the reference wheel: gear shifting, sound choice, torque cut-off and the
    /// friction copies all read its rpm or curves.
    /// </summary>
    public WheelCollider FrontLeftWheel;
    public WheelCollider FrontRightWheel;
    public WheelCollider BackLeftWheel;
    public WheelCollider BackRightWheel;
    /// <summary>
    /// Layers hit by the four downward wheel raycasts in ControlVehicle; only hits on these layers
    /// move the visible wheels or detect ice.
    /// </summary>
    public LayerMask wheelCastMask;

    /// <summary>
    /// Built in Start and assigned to a single wheel whenever its raycast hits an object tagged
    /// Ice.
    /// </summary>
    private WheelFrictionCurve iceSidewaysFriction;
    private WheelFrictionCurve iceForwardFriction;
    /// <summary>
    /// Copied from FrontLeftWheel in Start; the stiffness lerps in Update and ControlVehicle blend
    /// back toward these values.
    /// </summary>
    private WheelFrictionCurve initialSidewaysFriction;
    private WheelFrictionCurve initialForwardFriction;
    private float lastAirTime;

    /// <summary>
    /// Indexes 0 to 3 must be front-left, front-right, back-left and back-right, matching the
    /// raycast order in ControlVehicle. Each element also needs a parent, because its parent is
    /// rotated for visible steering.
    /// </summary>
    public Transform[] wheelTransforms; // Visible wheel transforms

    public float EngineTorque = 300f;

    /// <summary>
    /// EffectManager plays the trail effect on these holders. Brake and FullStop destroy the
    /// ParticleSystem found under them.
    /// </summary>
    public GameObject trailHolderRight; // Trail renderer holders (Used for instantiating particle systems)
    public GameObject trailHolderLeft;

    public float maxBrakeForce = 1.0f;

    /// <summary>
    /// Indexed by CurrentGear and used as a divisor for motor torque, so entries must be non-zero.
    /// The wheelie and Brake code set gear 1, so there must be at least two entries.
    /// </summary>
    public float[] GearRatio;

    public int CurrentGear = 0;
    /// <summary>
    /// Thresholds for ShiftGears: reaching MaxEngineRPM triggers an upshift search, and dropping to
    /// MinEngineRPM triggers a downshift search.
    /// </summary>
    public float MaxEngineRPM = 3000.0f;
    public float MinEngineRPM = 1000.0f;
    /// <summary>
    /// Average wheel rpm times the current ratio, so it is negative when the wheels roll backwards;
    /// AddWheelTurnSpin uses its sign to pick the steering direction.
    /// </summary>
    private float EngineRPM;

    /// <summary>
    /// Wheel rpm above which motor torque is cut; it also normalises the engine pitch.
    /// </summary>
    private float MaxWheelRPM = 2300.0f;
    /// <summary>
    /// Below this wheel speed in either direction the looped sound is stopped while coasting.
    /// </summary>
    private float MinWheelRPMForSound = 20.0f;

    private bool brakeSoundPlayed;                                              // Checks to see if the brake sound has been played

    public Transform centerOfMass;
    /// <summary>
    /// Resting centre of mass; restored while airborne and used as the base for the sideways shift
    /// in ControlVehicle.
    /// </summary>
    private Vector3 initialCOM = Vector3.zero;

    private bool playingSound;                                                  // Stores if the vehicle is playing a sound
    private float soundTimer;                                                   // A timer for before the engine sound repeats    

    private AudioSource audioSource;                                            // The audio source for the BGM and sfx
    private bool startSoundPlayed;
    private bool engineStarted;
    /// <summary>
    /// Set to 0 when the forward sound starts playing.
    /// </summary>
    private int soundGear;                                                      // Stores which gear sound is currently playing

    /// <summary>
    /// Ramps from 0 toward 1 at one unit per second while Brake runs; ReleaseBrake resets it to 0.
    /// </summary>
    private float brakePower = 0.0f;                                            // Brake power float. Used to kill the motors while increasing the actual brake torque
    private bool brakePressed;                                                  // Checks if the brake is being pressed

    // Air stuff
    private float lastAirTimer;
    /// <summary>
    /// True while CheckAir reports the vehicle airborne; the landing branch in Update clears it
    /// after awarding scores.
    /// </summary>
    private bool lastAir;
    /// <summary>
    /// Starts at -1, so an airborne stretch before the first touchdown needs about 1.5 seconds, not
    /// 0.5, before CheckAir reports air.
    /// </summary>
    private float airTimer = -1;
    /// <summary>
    /// Advanced by CheckAir only while just the back wheels are grounded above speed 3, and zeroed
    /// on any other frame.
    /// </summary>
    private float wheelieTimer = -1;
    /// <summary>
    /// Sum of wrapped per-frame Euler changes while airborne. The landing branch turns z into rolls
    /// and y into spins; x is summed as a magnitude and not scored.
    /// </summary>
    private Vector3 airRotation = Vector3.zero;
    private Vector3 lastEulerRotation = Vector3.zero;
    /// <summary>
    /// Number of grounded wheels, 0 to 4, recomputed by CheckAir. CheckAir runs after
    /// ControlVehicle, so ControlVehicle sees the previous frame's count.
    /// </summary>
    private int groundFlag;
    /// <summary>
    /// Count from the last friction check; Update compares it with groundFlag to detect wheels
    /// touching down.
    /// </summary>
    private int lastGroundFlag;
    /// <summary>
    /// After CheckAir this equals the total grounded count, so the wheelie test reads "no front
    /// wheels and two wheels down".
    /// </summary>
    public int wheelieFlag;

    /// <summary>
    /// Wheelie duration kept from the last frame at or above 0.5 s; it is used for the score once
    /// the wheelie ends.
    /// </summary>
    private float lastWheelieTimer;
    private bool lastWheelie;

    public TrailRenderer leftTrail;                                             // Drift trail renderers
    public TrailRenderer rightTrail;
    /// <summary>
    /// The trails are unparented in Start. These parents, together with the saved local positions,
    /// are used to put the trails back at the wheels.
    /// </summary>
    private Transform leftTrailParent;
    private Transform rightTrailParent;
    private Vector3 leftTrailPos = Vector3.zero;
    private Vector3 rightTrailPos = Vector3.zero;
    /// <summary>
    /// Pose that Update teleports to on respawn. Start sets it to the spawn pose and CheckpointSave
    /// updates it.
    /// </summary>
    private Vector3 savePoint = Vector3.zero;
    private Quaternion saveRot = Quaternion.identity;
    private Vector3 lastSavePoint = Vector3.zero;
    private Quaternion lastSaveRot = Quaternion.identity;

    /// <summary>
    /// Respawn sets these; Update teleports once Time.time passes respawnTimer, then restores
    /// physics 0.2 s later.
    /// </summary>
    private bool respawnQueue;
    private float respawnTimer;

    // Gameplay stuff
    private float magnitudeTimerLeft = 4.0f;
    /// <summary>
    /// Deadline for the stall check in ControlVehicle. Each stall case respawns once this time has
    /// passed, then moves it 1.5 s ahead.
    /// </summary>
    private float lastMagnitudeTimer = 1.0f;
    /// <summary>
    /// Update moves the camera offset from this height toward idealCameraHeight at 10 units per
    /// second, so going from 15 to 3 takes 1.2 s.
    /// </summary>
    public float startCameraHeight = 15.0f;                                     // Start camera height to use when countdown starts
    public float idealCameraHeight = 3.0f;                                      // The ideal camera Y position
    /// <summary>
    /// Which engine track is playing: -1 none, 0 idle loop, 1 accelerating, 2 slowing. A track is
    /// only restarted when this changes.
    /// </summary>
    private int soundState;
    private Vehicle vehicle;                                                // Vehicle script reference
    /// <summary>
    /// Looked up lazily by the SCORESHOW tag in Update; the wheelie and landing awards call it.
    /// </summary>
    private ScoreShow scoreTexts;
    /// <summary>
    /// Rotation is not accumulated in the air until Time.time passes this. Each frame with a
    /// chassis collision pushes it 0.3 s ahead.
    /// </summary>
    private float noStuntTimer;

    /// <summary>
    /// Disabled by Respawn during the teleport and re-enabled by Update once physics is restored.
    /// </summary>
    private DontGoThroughThings physProtector;

    // Use this for initialization
    void Start()
    {
        // Respawn and Update both use this component directly, so the GameObject must carry one.
        physProtector = gameObject.GetComponent<DontGoThroughThings>();
        
        // Setup trail renderers
        leftTrailPos = leftTrail.transform.localPosition;
        // Local positions under the original parents, so the trails can be moved back onto the
        // wheels after being detached.
        rightTrailPos = rightTrail.transform.localPosition;
        leftTrailParent = leftTrail.transform.parent;
        rightTrailParent = rightTrail.transform.parent;
        // With no parent the trails no longer follow the vehicle on their own; ControlVehicle only
        // snaps them back while braking out of forward motion on the ground.
        leftTrail.transform.parent = null;
        rightTrail.transform.parent = null;

        // Setup ice wheel curves
        iceSidewaysFriction = new WheelFrictionCurve();
        // The ice curve's stiffness of 0.2 is what lets a wheel over ice slide sideways.
        iceSidewaysFriction.asymptoteSlip = 400.0f;
        iceSidewaysFriction.extremumSlip = 0.2f;
        iceSidewaysFriction.extremumValue = 400.0f;
        iceSidewaysFriction.stiffness = 0.2f;

        // WheelFrictionCurve is a struct, so this copies the sideways curve, and the edits below
        // do not change iceSidewaysFriction.
        iceForwardFriction = iceSidewaysFriction;
        iceForwardFriction.asymptoteSlip = 2000.0f;
        iceForwardFriction.extremumSlip = 0.6f;
        iceForwardFriction.extremumValue = 2000.0f;
        iceForwardFriction.stiffness = 0.6f;

        // Only FrontLeftWheel is sampled, and every later lerp copies one curve to all four
        // wheels, so the four wheels should start with matching friction.
        initialSidewaysFriction = FrontLeftWheel.sidewaysFriction;
        initialForwardFriction = FrontLeftWheel.forwardFriction;

        // Give the rigidbody a center of mass to make movements more stable
        rigidbody.centerOfMass = centerOfMass.localPosition;
        // Kept separately because ControlVehicle keeps moving rigidbody.centerOfMass away from
        // this value.
        initialCOM = centerOfMass.localPosition;

        // Requires a GameObject tagged VEHICLE with a Vehicle component. It supplies the camera
        // targets and the chassisCollision flag.
        vehicle = GameObject.FindGameObjectWithTag("VEHICLE").GetComponent<Vehicle>();

        // Give the wheels brake torque
        FrontLeftWheel.brakeTorque = DEFAULT_BRAKE_TORQUE;
        // Only the front wheels get the default brake torque here; ReleaseBrake later sets it on
        // all four.
        FrontRightWheel.brakeTorque = DEFAULT_BRAKE_TORQUE;

        // soundTimer starts at the loop length and playingSound is cleared, so no loop is assumed
        // to be running.
        soundTimer = LOOP_SOUND_TIME;
        playingSound = false;

        // Set up the camera view
        Camera.mainCamera.GetComponent<SmoothFollow>().offset.y = startCameraHeight;
        // The camera starts at the vehicle and moves along the vehicle's forward axis by the
        // follow offset's z. It is then raised to startCameraHeight and aimed at the vehicle, and
        // Update lowers the offset from there.
        Camera.mainCamera.transform.position = transform.position;
        Camera.mainCamera.transform.position -= transform.forward * Camera.mainCamera.GetComponent<SmoothFollow>().offset.z;
        Camera.main.GetComponent<SmoothFollow>().target = vehicle.cameraTarget.transform;
        Vector3 camPos = Camera.mainCamera.transform.position;
        camPos.y = startCameraHeight;
        Camera.mainCamera.transform.position = camPos;
        Camera.mainCamera.transform.LookAt(transform);

        // Both save points start at the spawn pose, so a respawn before any checkpoint returns
        // here.
        savePoint = lastSavePoint = transform.position;
        saveRot = lastSaveRot = transform.rotation;

        // Resets the GameManager goal count to -1 and empties its goal area list for this run.
        GameManager.Instance.currentGoals = -1;
        GameManager.Instance.goalAreas.Clear();

        // -1 matches none of the engine track states, so the first ControlVehicle call always
        // starts a track.
        soundState = -1;
    }

    void Update()
    {
        // Runs in every game state, so the camera keeps settling toward idealCameraHeight even
        // outside the action phase.
        Camera.mainCamera.GetComponent<SmoothFollow>().offset.y = Mathf.MoveTowards(Camera.mainCamera.GetComponent<SmoothFollow>().offset.y, idealCameraHeight, Time.deltaTime * 10.0f);
        
        // Control the vehicle
        if (GameManager.Instance.stateManager.GetCurrentState() == GameManager.Instance.gameStates.actionPhase)
        {
            // The respawn fires once respawnTimer passes. The collider is turned off and the body
            // made kinematic with zero velocity so the teleport doesn't collide or keep momentum.
            // Motor torque and spin are also cleared.
            if (respawnQueue && respawnTimer < Time.time)
            {
                respawnQueue = false;

                rigidbody.velocity = Vector3.zero;
                collider.enabled = false;
                rigidbody.isKinematic = true;
                
                transform.position = savePoint;
                transform.rotation = saveRot;

                BackRightWheel.motorTorque = FrontLeftWheel.motorTorque = BackLeftWheel.motorTorque = FrontRightWheel.motorTorque = 0.0f;
                
                rigidbody.angularVelocity = Vector3.zero;
            }
            else if (Time.time - respawnTimer >= 0.2f)
            {
                // This runs on every frame from 0.2 s after the respawn time onward, so physics
                // stays enabled. While a respawn is still pending, the difference is negative and
                // this is skipped.
                rigidbody.isKinematic = false;
                physProtector.enabled = true;
                collider.enabled = true;
                rigidbody.isKinematic = false;
            }

            // Change friction
            if (lastGroundFlag != groundFlag)
            {
                // Friction is cut only when more wheels are grounded than before, that is on
                // touchdown. A drop in the count just records it, and ControlVehicle lerps the
                // stiffness back over the following frames.
                if (groundFlag > lastGroundFlag)
                {
                    WheelFrictionCurve side = FrontLeftWheel.sidewaysFriction;
                    // Landing from no wheels while moving straight ahead gives (1.2 - 0) * (1 -
                    // 1/2) = 0.6, leaving 40% of the sideways stiffness. Landing while sliding
                    // sideways gives a dot of 0 and t = 1.2, which Lerp clamps to 1, so stiffness
                    // drops to 0.
                    float frictionFactor = (1.2f - Mathf.Clamp01(lastGroundFlag / 4.0f)) * (1.0f - Mathf.Abs(Vector3.Dot(Vector3.Normalize(rigidbody.velocity), transform.forward)/2.0f));
                    side.stiffness = Mathf.Lerp(initialSidewaysFriction.stiffness, 0.0f, frictionFactor);
                    FrontLeftWheel.sidewaysFriction = FrontRightWheel.sidewaysFriction = BackLeftWheel.sidewaysFriction = BackRightWheel.sidewaysFriction = side;

                    WheelFrictionCurve forw = FrontLeftWheel.forwardFriction;
                    // The same formula starting from 1.0 instead of 1.2. A straight landing from
                    // the air gives 0.5, so forward stiffness drops to half.
                    frictionFactor = (1.0f - Mathf.Clamp01(lastGroundFlag / 4.0f)) * (1.0f - Mathf.Abs(Vector3.Dot(Vector3.Normalize(rigidbody.velocity), transform.forward)/2.0f));
                    forw.stiffness = Mathf.Lerp(initialForwardFriction.stiffness, 0.0f, frictionFactor);
                    FrontLeftWheel.forwardFriction = FrontRightWheel.forwardFriction = BackLeftWheel.forwardFriction = BackRightWheel.forwardFriction = forw;
                }

                // Stored after the comparison so the next touchdown is measured against the
                // current count.
                lastGroundFlag = groundFlag;
            }

            // Main control function for vehicle
            ControlVehicle();

            // Update score if found
            if (scoreTexts == null)
            {
                // The score display may appear after Start, so it is searched for each frame until
                // found.
                GameObject go = GameObject.FindGameObjectWithTag("SCORESHOW");
                if (go != null)
                {
                    scoreTexts = go.GetComponent<ScoreShow>();
                }
            }

            // Wheelie checking
            if (wheelieTimer >= 0.5f)
            {
                // wheelieTimer was set by CheckAir on the previous frame. Only wheelies lasting at
                // least 0.5 s count, and the score is paid on the first frame after one ends.
                lastWheelie = true;
                lastWheelieTimer = wheelieTimer;
            }
            else if (lastWheelie)
            {
                lastWheelie = false;
                GameManager.Instance.wheelieRecharge = 5.0f;
                // Awards 40 points per second of wheelie. For example 1.26 s shows "WHEELIE 1.26s.
                // (50)" and adds 50, because 1.26 * 40 = 50.4 rounds to 50.
                scoreTexts.Add("WHEELIE " + Mathf.Round(lastWheelieTimer * 100.0f) / 100.0f + "s. (" + Mathf.RoundToInt(lastWheelieTimer * 40.0f) + ")", Mathf.RoundToInt(lastWheelieTimer * 40.0f));
            }

            // Airtime checking
            if (CheckAir()) // In the air
            {
                // The lateral centre-of-mass shift only makes sense with the suspension loaded, so
                // it is dropped while airborne.
                rigidbody.centerOfMass = initialCOM;
                lastAir = true;
                lastAirTimer = airTimer;
                Vector3 currentRot = Vector3.zero;
                // Chassis contact in the air pauses stunt rotation counting for 0.3 s, so being
                // knocked over by terrain is not scored.
                if (vehicle.chassisCollision)
                {
                    noStuntTimer = Time.time + 0.3f;
                }
                if (noStuntTimer < Time.time)
                {
                    // Each axis delta is wrapped into the -180 to 180 range. For example, a frame
                    // going from 350 to 10 degrees gives -340, which wraps to +20.
                    currentRot.x = transform.localEulerAngles.x - lastEulerRotation.x;
                    if (currentRot.x > 180.0f)
                    {
                        currentRot.x = currentRot.x - 360.0f;
                    }
                    if (currentRot.x < -180.0f)
                    {
                        currentRot.x = currentRot.x + 360.0f;
                    }
                    currentRot.y = transform.localEulerAngles.y - lastEulerRotation.y;
                    if (currentRot.y > 180.0f)
                    {
                        currentRot.y = currentRot.y - 360.0f;
                    }
                    if (currentRot.y < -180.0f)
                    {
                        currentRot.y = currentRot.y + 360.0f;
                    }
                    currentRot.z = transform.localEulerAngles.z - lastEulerRotation.z;
                    if (currentRot.z > 180.0f)
                    {
                        currentRot.z = currentRot.z - 360.0f;
                    }
                    if (currentRot.z < -180.0f)
                    {
                        currentRot.z = currentRot.z + 360.0f;
                    }
                    currentRot.x = Mathf.Abs(currentRot.x);
                    airRotation += currentRot;         
                }
            }
            else if (lastAir && groundFlag > 2) // On the ground, after being in the air.
            {
                // Touching down needs at least three grounded wheels. Z is counted per 270 degrees
                // and Y per 300, with scores growing with the square of the count. For example z =
                // 700 rounds to 3 rolls, giving "ROLL X3 (3150p)", and y = 160 rounds to 1 spin,
                // giving "SPIN (200p)".
                lastAir = false;
                float rotationCountZ = Mathf.Round(airRotation.z / 270.0f);
                float rotationCountY = Mathf.Round(airRotation.y / 300.0f);
                int scoreAdd = 0;
                string addTxt = string.Empty;

                if (Mathf.Abs(rotationCountZ) > 0.0f)
                {
                    scoreAdd = Mathf.RoundToInt(Mathf.Abs(rotationCountZ) * Mathf.Abs(rotationCountZ) * 350.0f);
                    addTxt = "ROLL (" + scoreAdd + "p)";
                    if (Mathf.Abs(rotationCountZ) > 1.0f)
                    {
                        addTxt = "ROLL X" + Mathf.Abs(rotationCountZ) + " (" + scoreAdd + "p)";
                    }
                    scoreTexts.Add(addTxt, scoreAdd);
                }
                if (Mathf.Abs(rotationCountY) > 0.0f)
                {
                    scoreAdd = Mathf.RoundToInt(Mathf.Abs(rotationCountY) * Mathf.Abs(rotationCountY) * 200.0f);
                    addTxt = "SPIN (" + scoreAdd + "p)";
                    if (Mathf.Abs(rotationCountY) > 1.0f)
                    {
                        addTxt = "SPIN X" + Mathf.Abs(rotationCountY) + " (" + scoreAdd + "p)";
                    }
                    scoreTexts.Add(addTxt, scoreAdd);
                }

                airRotation = Vector3.zero;
                // Air time is always awarded on landing at 20 points per second. It uses the last
                // airborne airTimer, which is over 0.5 s; for example 1.5 s gives 30p.
                scoreTexts.Add("AIR " + Mathf.Round(lastAirTimer * 100.0f) / 100.0f + "s. (" + Mathf.RoundToInt(lastAirTimer * 20.0f) + "p)", Mathf.RoundToInt(lastAirTimer * 20.0f));
            }
            // Saved every frame, so the next frame's airborne delta covers exactly one frame.
            lastEulerRotation = transform.localEulerAngles;

            // These flags are never cleared, so the start sound plays at most once per component
            // lifetime.
            if (!startSoundPlayed)
            {
                // Play start sound
                if (!engineStarted)
                {
                    SoundManager.Instance.PlaySound("sfx_engineStartNew", gameObject);
                    engineStarted = true;
                }

                startSoundPlayed = true;
            }
        }
        else
        {
            // Outside the action phase, any engine track started through PlayMusic is stopped.
            if (SoundManager.Instance.GetMusicState())
            {
                SoundManager.Instance.StopMusic();
            }
        }

        // Runs in every game state, so a held brake keeps ramping even outside the action phase.
        if (brakePressed)
        {
            Brake();
        }
    }

    // Shifts gears up and down depending on engine rpm and max engine rpm
    void ShiftGears()
    {
        // Upshift search: the lowest gear whose ratio keeps FrontLeftWheel.rpm under MaxEngineRPM
        // wins. With ratios [4, 2.5, 1.5], rpm 900 and max 3000, 900*4 = 3600 fails and 900*2.5 =
        // 2250 passes, so the gear becomes 1. If no gear passes, the current one stays.
        int AppropriateGear = CurrentGear;

        if (EngineRPM >= MaxEngineRPM)
        {
            AppropriateGear = CurrentGear;

            for (int i = 0; i < GearRatio.Length; i++)
            {
                if (FrontLeftWheel.rpm * GearRatio[i] < MaxEngineRPM)
                {
                    AppropriateGear = i;
                    break;
                }
            }

            CurrentGear = AppropriateGear;
        }

        if (EngineRPM <= MinEngineRPM)
        {
            AppropriateGear = CurrentGear;

            // Downshift search from the highest index down: the first gear that lifts rpm above
            // MinEngineRPM wins. With the same ratios and rpm 300 only 300*4 = 1200 passes, so the
            // gear becomes 0. When rolling backwards the product is negative and never passes, so
            // the gear stays.
            for (int j = GearRatio.Length - 1; j >= 0; j--)
            {
                if (FrontLeftWheel.rpm * GearRatio[j] > MinEngineRPM)
                {
                    AppropriateGear = j;
                    break;
                }
            }

            CurrentGear = AppropriateGear;
        }
    }

    // Called when the player presses the break.
    public void PressBrake()
    {
        // Only sets the flag after the sound; Update then calls Brake every frame until
        // ReleaseBrake clears it.
        SoundManager.Instance.PlaySound("brakes", gameObject);                  // Play the brake rumble sound
        SoundManager.Instance.StopLoopedSound();
        playingSound = false;

        brakePressed = true;                                                   // Set brake pressed to true
    }

    // Called every frame while brake is pressed. 
    private void Brake()
    {
        // Uses brakePower from before this frame's ramp, so the first braking frame applies zero
        // torque.
        FrontLeftWheel.brakeTorque = 140.0f * brakePower;   // Apply the brake torque
        FrontRightWheel.brakeTorque = 140.0f * brakePower;
        BackLeftWheel.brakeTorque = 140.0f * brakePower;
        BackRightWheel.brakeTorque = 140.0f * brakePower;

        // Increase brake power linearly using delta time
        brakePower = Mathf.MoveTowards(brakePower, 1.0f, Time.deltaTime);

        // Set gear number to 1 - brakePower
        CurrentGear = Mathf.RoundToInt(Mathf.Lerp(1.0f, 0.0f, brakePower));

        // If the particle effects exist
        if (trailHolderRight.gameObject.GetComponentInChildren<ParticleSystem>() != null)
        {
            // Destroy the particles
            Destroy(trailHolderRight.gameObject.GetComponentInChildren<ParticleSystem>());
            Destroy(trailHolderLeft.gameObject.GetComponentInChildren<ParticleSystem>());
        }
    }

    // Stops the engine and halts the vehicle.
    public void FullStop()
    {
        // The torque scales with whatever brakePower Brake has built up; this method does not ramp
        // it, so it is 0 if the brake was never held.
        FrontLeftWheel.brakeTorque = 140.0f * brakePower;    // Setup the brake torques
        FrontRightWheel.brakeTorque = 140.0f * brakePower;
        BackLeftWheel.brakeTorque = 140.0f * brakePower;
        BackRightWheel.brakeTorque = 140.0f * brakePower;

        CurrentGear = 0;

        // If the particle effects exist
        if (trailHolderRight.gameObject.GetComponentInChildren<ParticleSystem>() != null)
        {
            // Destroy the particles
            Destroy(trailHolderRight.gameObject.GetComponentInChildren<ParticleSystem>());
            Destroy(trailHolderLeft.gameObject.GetComponentInChildren<ParticleSystem>());
        }
    }

    public void CheckpointSave(Transform chk, Vector3 offset)
    {
        // The offset is in the checkpoint's local space, so the respawn point turns with the
        // checkpoint.
        savePoint = chk.TransformPoint(offset);
        saveRot = chk.rotation;
    }

    // Turn the wheel and add angular torque.
    public void AddWheelTurnSpin(float amount, float max)
    {
        // Scaled per second: amount 90 at a 0.02 s frame adds 1.8 degrees. ControlVehicle assigns
        // the steer angles outright every frame, so this adjustment only lasts until its next run.
        amount = amount * Time.deltaTime;
        // The sign of EngineRPM flips the direction, so steering is mirrored in reverse, and the
        // back wheels always turn opposite to the front.
        if (EngineRPM > 0.0)
        {
            FrontLeftWheel.steerAngle += amount;
            FrontRightWheel.steerAngle += amount;
            BackLeftWheel.steerAngle -= amount;
            BackRightWheel.steerAngle -= amount;
        }
        else
        {
            FrontLeftWheel.steerAngle -= amount;
            FrontRightWheel.steerAngle -= amount;
            BackLeftWheel.steerAngle += amount;
            BackRightWheel.steerAngle += amount;
        }

        // Each wheel is limited to plus or minus max after the change.
        FrontLeftWheel.steerAngle = Mathf.Clamp(FrontLeftWheel.steerAngle, -max, max);
        FrontRightWheel.steerAngle = Mathf.Clamp(FrontRightWheel.steerAngle, -max, max);
        BackLeftWheel.steerAngle = Mathf.Clamp(BackLeftWheel.steerAngle, -max, max);
        BackRightWheel.steerAngle = Mathf.Clamp(BackRightWheel.steerAngle, -max, max);
    }

    // Called when ice is found below a wheel. This manipulates torque to simulate ice.
    public void SetupWheelFriction(WheelCollider col, WheelFrictionCurve forward, WheelFrictionCurve sideways)
    {
        // Only assigns the curves. ControlVehicle calls it when a wheel's raycast lands on ice;
        // the curves are not put back here.
        col.sidewaysFriction = sideways;
        col.forwardFriction = forward;
    }

    public void ReleaseBrake()
    {
        // Restores the default torque on all four wheels and resets the ramp, so the next
        // PressBrake starts again from zero.
        FrontLeftWheel.brakeTorque = DEFAULT_BRAKE_TORQUE;
        FrontRightWheel.brakeTorque = DEFAULT_BRAKE_TORQUE;
        BackLeftWheel.brakeTorque = DEFAULT_BRAKE_TORQUE;
        BackRightWheel.brakeTorque = DEFAULT_BRAKE_TORQUE;

        brakePower = 0.0f;
        brakePressed = false;
    }

    // Returns the engine rpm
    public float GetRPM()
    {
        return EngineRPM;
    }

    IEnumerator StopSoundCoroutine()
    {
        // Lowers the volume by 0.05 per frame, at least once because of the do-while, until it is
        // 0.1 or less; from 1.0 that takes about 18 frames. The volume is then restored and the
        // source stopped so the next play starts at full volume.
        float volumeStart = audioSource.volume;

        do
        {
            audioSource.volume -= 0.05f;
            yield return null;
        } while (audioSource.volume > 0.1f);

        audioSource.volume = volumeStart;
        audioSource.Stop();
    }

    // Stops the sound
    public void StopSound()
    {
        if (audioSource != null)
        {
            // The source is stopped only when the NGUI sound volume is above zero.
            if (NGUITools.soundVolume > 0)
            {
                audioSource.Stop();
            }
        }
    }

    // Respawns the player.
    public void Respawn(float time)
    {
        // Queues the teleport for later; Update performs it once Time.time passes respawnTimer.
        respawnTimer = Time.time + time;
        respawnQueue = true;

        // Stays off until Update restores physics 0.2 s after the teleport.
        physProtector.enabled = false;
    }

    // Called each frame if the vehicle is able to run. Controls vehicle physics and pretty much everything else.
    void ControlVehicle()
    {
        // Sets the engine rpm depending on how fast the wheels are spinning and how fast the game is running.
        EngineRPM = ((FrontLeftWheel.rpm + FrontRightWheel.rpm + BackLeftWheel.rpm + BackRightWheel.rpm) / 4.0f) * GearRatio[CurrentGear];

        // Make the wheel meshes speed according to engine rpm
        for (int i = 0; i < wheelTransforms.Length; i++)
        {
            // EngineRPM above is the four-wheel average times the gear ratio; for example wheels
            // at 500 rpm with ratio 2 give 1000. The visible wheels turn 0.8 degrees per second
            // per engine rpm.
            wheelTransforms[i].Rotate(Vector3.right * (EngineRPM * 0.8f) * Time.deltaTime);
        }
        
        // Make sure to return true if button pressed otherwise the music might not restart if button is held down.
        if (GameManager.Instance.accelerating || GameManager.Instance.wheelie)
        {
            // Holding accelerate or wheelie selects the accelerating track. soundState stops it
            // from restarting each frame while held.
            if (soundState != 1)
            {
                SoundManager.Instance.PlayMusic("engine_accelerate", GameManager.Instance.soundVolume);
                soundState = 1;
            }
        }
        else if (FrontLeftWheel.rpm > 1)
        {
            // Coasting forward above 1 rpm plays the slowdown track; otherwise the idle loop plays
            // at twice the sound volume.
            if (soundState != 2)
            {
                SoundManager.Instance.PlayMusic("engine_slowdown", GameManager.Instance.soundVolume);
                soundState = 2;
            }
        }
        else
        {
            if (soundState != 0)
            {
                SoundManager.Instance.PlayMusic("engine_loop", GameManager.Instance.soundVolume * 2);
                soundState = 0;
            }
        }
        
        // Pitch rises with front-left wheel speed in either direction: 0.6 at rest, about 0.77 at
        // 1150 rpm, and about 0.93 at MaxWheelRPM.
        SoundManager.Instance.UpdateMusicPitch(0.6f + Mathf.Abs(FrontLeftWheel.rpm / MaxWheelRPM / 3.0f));

        // Do wheelie stuff
        if (GameManager.Instance.wheelie && groundFlag >= 2)
        {
            // Needs at least two wheels grounded on the previous frame. Each frame adds an upward
            // velocity change of 0.2 at each front wheel and drives the back wheels with half the
            // engine torque in gear 1.
            rigidbody.AddForceAtPosition(FrontLeftWheel.transform.up * 0.2f, FrontLeftWheel.transform.position, ForceMode.VelocityChange);
            rigidbody.AddForceAtPosition(FrontRightWheel.transform.up * 0.2f, FrontRightWheel.transform.position, ForceMode.VelocityChange);

            BackLeftWheel.motorTorque = EngineTorque / 2.0f;
            BackRightWheel.motorTorque = EngineTorque / 2.0f;
           
            CurrentGear = 1;

            // Rear drive is cut once a back wheel passes MaxWheelRPM, capping the wheelie speed.
            if (BackLeftWheel.rpm > MaxWheelRPM || BackRightWheel.rpm < -MaxWheelRPM)
            {
                BackLeftWheel.motorTorque = 0.0f;
                BackRightWheel.motorTorque = 0.0f;
            }
        }

        // Per-wheel steering multipliers: 1 normally and 2 when that wheel's raycast finds ice,
        // which doubles its steer angle.
        float groundFlag1 = 1;
        float groundFlag2 = 1;
        float groundFlag3 = 1;
        float groundFlag4 = 1;

        // Visible wheel repositioning
        RaycastHit hit = new RaycastHit();
        // Below 1 when the body tilts, and negative upside down. It scales how far a wheel with no
        // ground under it droops.
        float dot = Vector3.Dot(Vector3.up, transform.up);
        // The cast reaches twice the suspension plus the radius. On a hit, the mesh eases toward
        // the contact point raised by suspension plus radius at 20 times deltaTime. The later
        // friction lerps copy FrontLeftWheel's curves to all four wheels, so ice set on one wheel
        // can spread or be overwritten.
        if (Physics.Raycast(FrontLeftWheel.transform.position, -transform.up, out hit, FrontLeftWheel.suspensionDistance * 2.0f + FrontLeftWheel.radius, wheelCastMask))
        {
            wheelTransforms[0].position = Vector3.Lerp(wheelTransforms[0].position, hit.point + transform.up * (FrontLeftWheel.suspensionDistance + FrontLeftWheel.radius), Time.deltaTime * 20.0f);

            if (hit.transform.tag == "Ice")
            {
                SetupWheelFriction(FrontLeftWheel, iceForwardFriction, iceSidewaysFriction);
                groundFlag1 = 2.0f;
            }
        }
        else
        {
            // With no ground, the mesh eases toward the collider position lowered by the
            // suspension distance along the body's up axis.
            wheelTransforms[0].position = Vector3.Lerp(wheelTransforms[0].position, FrontLeftWheel.transform.position - transform.up * FrontLeftWheel.suspensionDistance * dot, Time.deltaTime * 20.0f);
        }

        // Same as the front-left cast, for mesh 1 and groundFlag2.
        if (Physics.Raycast(FrontRightWheel.transform.position, -transform.up, out hit, FrontRightWheel.suspensionDistance * 2.0f + FrontRightWheel.radius, wheelCastMask))
        {
            wheelTransforms[1].position = Vector3.Lerp(wheelTransforms[1].position, hit.point + transform.up * (FrontRightWheel.suspensionDistance + FrontRightWheel.radius), Time.deltaTime * 20.0f);

            if (hit.transform.tag == "Ice")
            {
                SetupWheelFriction(FrontRightWheel, iceForwardFriction, iceSidewaysFriction);
                groundFlag2 = 2.0f;
            }
        }
        else
        {
            wheelTransforms[1].position = Vector3.Lerp(wheelTransforms[1].position, FrontRightWheel.transform.position - transform.up * FrontRightWheel.suspensionDistance * dot, Time.deltaTime * 20.0f);
        }

        // Same as the front-left cast, for mesh 2 and groundFlag3.
        if (Physics.Raycast(BackLeftWheel.transform.position, -transform.up, out hit, BackLeftWheel.suspensionDistance * 2.0f + BackLeftWheel.radius, wheelCastMask))
        {
            wheelTransforms[2].position = Vector3.Lerp(wheelTransforms[2].position, hit.point + transform.up * (BackLeftWheel.suspensionDistance + BackLeftWheel.radius), Time.deltaTime * 20.0f);

            if (hit.transform.tag == "Ice")
            {
                SetupWheelFriction(BackLeftWheel, iceForwardFriction, iceSidewaysFriction);
                groundFlag3 = 2.0f;
            }
        }
        else
        {
            wheelTransforms[2].position = Vector3.Lerp(wheelTransforms[2].position, BackLeftWheel.transform.position - transform.up * BackLeftWheel.suspensionDistance * dot, Time.deltaTime * 20.0f);
        }

        // Same as the front-left cast, for mesh 3 and groundFlag4.
        if (Physics.Raycast(BackRightWheel.transform.position, -transform.up, out hit, BackRightWheel.suspensionDistance * 2.0f + BackRightWheel.radius, wheelCastMask))
        {
            wheelTransforms[3].position = Vector3.Lerp(wheelTransforms[3].position, hit.point + transform.up * (BackRightWheel.suspensionDistance + BackRightWheel.radius), Time.deltaTime * 20.0f);

            if (hit.transform.tag == "Ice")
            {
                SetupWheelFriction(BackRightWheel, iceForwardFriction, iceSidewaysFriction);
                groundFlag4 = 2.0f;
            }
        }
        else
        {
            wheelTransforms[3].position = Vector3.Lerp(wheelTransforms[3].position, BackRightWheel.transform.position - transform.up * BackRightWheel.suspensionDistance * dot, Time.deltaTime * 20.0f);
        }

        // Set the steer angle for the wheels
        // The steer buttons and keys and the steering wheel turn left when positive; their angles add up.
        float steer = GameManager.Instance.steer + GameManager.Instance.acumWheelRotation;
        // Forward steering narrows with engine speed: change = 1 - |EngineRPM|/4600, floored at
        // 0.1. At 2300 rpm change is 0.5, so steer 100 gives -2 degrees at the front and +1 at the
        // back. The back wheels turn the other way at half strength.
        if (FrontLeftWheel.rpm >= 0.0f)
        {
            float change = Mathf.Clamp(1.0f - Mathf.Clamp01(Mathf.Abs(EngineRPM) / 4600.0f), 0.1f, 1.0f);
            FrontLeftWheel.steerAngle = -(STEER_ADJUSTMENT_FACTOR * steer * change * groundFlag1);
            FrontRightWheel.steerAngle = -(STEER_ADJUSTMENT_FACTOR * steer * change * groundFlag2);


            BackLeftWheel.steerAngle = STEER_ADJUSTMENT_FACTOR * steer * change * groundFlag3 * 0.5f;
            BackRightWheel.steerAngle = STEER_ADJUSTMENT_FACTOR * steer * change * groundFlag4 * 0.5f;
        }
        else // Reverse
        {
            // In reverse, steering has no speed reduction, and the front angles are also halved.
            FrontLeftWheel.steerAngle = -(STEER_ADJUSTMENT_FACTOR * steer * groundFlag1) * 0.5f;
            FrontRightWheel.steerAngle = -(STEER_ADJUSTMENT_FACTOR * steer * groundFlag2) * 0.5f;


            BackLeftWheel.steerAngle = STEER_ADJUSTMENT_FACTOR * steer * groundFlag3 * 0.5f;
            BackRightWheel.steerAngle = STEER_ADJUSTMENT_FACTOR * steer * groundFlag4 * 0.5f;
        }

        // Move center of mass to manipulate inertia/balancing
        float hFL = 1.0f;
        float hFR = 1.0f;
        float hBL = 1.0f;
        float hBR = 1.0f;
        WheelHit wheelHit;
        // For each grounded wheel, h is the fraction of suspension travel below the wheel centre.
        // A hit 0.55 below with radius 0.4 and suspension 0.3 gives 0.5. A wheel with no ground
        // hit stays at 1.
        bool isCFL = FrontLeftWheel.GetGroundHit(out wheelHit);
        if (isCFL)
        {
            Vector3 localWheelHitPoint = FrontLeftWheel.transform.InverseTransformPoint(wheelHit.point);
            hFL = (-localWheelHitPoint.y - FrontLeftWheel.radius) / FrontLeftWheel.suspensionDistance;
        }

        bool isCFR = FrontRightWheel.GetGroundHit(out wheelHit);
        if (isCFR)
        {
            Vector3 localWheelHitPoint = FrontRightWheel.transform.InverseTransformPoint(wheelHit.point);
            hFR = (-localWheelHitPoint.y - FrontRightWheel.radius) / FrontRightWheel.suspensionDistance;
        }

        bool isCBL = BackLeftWheel.GetGroundHit(out wheelHit);
        if (isCBL)
        {
            Vector3 localWheelHitPoint = BackLeftWheel.transform.InverseTransformPoint(wheelHit.point);
            hBL = (-localWheelHitPoint.y - BackLeftWheel.radius) / BackLeftWheel.suspensionDistance;
        }

        bool isCBR = BackRightWheel.GetGroundHit(out wheelHit);
        if (isCBR)
        {
            Vector3 localWheelHitPoint = BackRightWheel.transform.InverseTransformPoint(wheelHit.point);
            hBR = (-localWheelHitPoint.y - BackRightWheel.radius) / BackRightWheel.suspensionDistance;
        }

        // The centre of mass moves along local x by five times the average right-minus-left
        // difference. Right wheels at 0.8 and left at 0.4 give 0.4 * 5 = 2 units to the right.
        Vector3 centerOffset = initialCOM + Vector3.right * (((hFR - hFL) + (hBR - hBL)) / 2.0f) * 5.0f;
        
        // Debug rays only show in the editor scene view; they have no effect on the game.
        Debug.DrawRay(transform.TransformPoint(centerOffset) + transform.up * 2.0f, transform.forward, Color.red);
        // Eased at 5 times deltaTime so the balance shift doesn't jerk the body.
        rigidbody.centerOfMass = Vector3.Lerp(rigidbody.centerOfMass, centerOffset, Time.deltaTime * 5.0f);
        Debug.DrawRay(transform.TransformPoint(centerOffset), transform.forward * 2.0f, Color.magenta);

        // Visible wheel steering
        wheelTransforms[0].parent.rotation = transform.rotation * Quaternion.AngleAxis(FrontLeftWheel.steerAngle, transform.up);
        wheelTransforms[1].parent.rotation = transform.rotation * Quaternion.AngleAxis(FrontRightWheel.steerAngle, transform.up);
        wheelTransforms[2].parent.rotation = transform.rotation * Quaternion.AngleAxis(Mathf.Clamp(BackLeftWheel.steerAngle, -120, 120), transform.up);
        wheelTransforms[3].parent.rotation = transform.rotation * Quaternion.AngleAxis(Mathf.Clamp(BackRightWheel.steerAngle, -120, 120), transform.up);

        // Shifts up or down depending on engine rpm
        ShiftGears();

        // Advanced every frame.
        soundTimer += Time.deltaTime;

        // Forward stiffness drifts back toward the initial value at a rate of deltaTime, but only
        // when not airborne. FrontLeftWheel's curve is copied to all four wheels.
        WheelFrictionCurve forwardFriction = FrontLeftWheel.forwardFriction;

        if (!lastAir)
        {
            forwardFriction.stiffness = Mathf.Lerp(forwardFriction.stiffness, initialForwardFriction.stiffness, Time.deltaTime);
            FrontLeftWheel.forwardFriction = forwardFriction;
            FrontRightWheel.forwardFriction = forwardFriction;

            BackLeftWheel.forwardFriction = forwardFriction;
            BackRightWheel.forwardFriction = forwardFriction;
        }
        
        WheelFrictionCurve sidewaysFriction = FrontLeftWheel.sidewaysFriction;
        // Brake torques are set further down, so this reads last frame's values. Sideways grip
        // recovers at half the forward rate, and only when all four wheels carried no brake
        // torque.
        if (FrontLeftWheel.brakeTorque + FrontRightWheel.brakeTorque + BackLeftWheel.brakeTorque + BackRightWheel.brakeTorque <= 0.0f)
        {
            sidewaysFriction.stiffness = Mathf.Lerp(sidewaysFriction.stiffness, initialSidewaysFriction.stiffness, Time.deltaTime * 0.5f);
            FrontLeftWheel.sidewaysFriction = sidewaysFriction;
            FrontRightWheel.sidewaysFriction = sidewaysFriction;

            BackLeftWheel.sidewaysFriction = sidewaysFriction;
            BackRightWheel.sidewaysFriction = sidewaysFriction;
        }
        
        // Don't move if we're handbraking
        if (GameManager.Instance.accelerating && !GameManager.Instance.wheelie)
        {
            // Stall check: each case respawns after 0.2 s once lastMagnitudeTimer has passed, then
            // re-arms for 1.5 s. Cases are near standstill, slow with fewer than four wheels down,
            // or upside down and slow with no wheels down. Normal motion keeps the deadline 1 s
            // ahead.
            float mag = rigidbody.velocity.magnitude;
            magnitudeTimerLeft = lastMagnitudeTimer - Time.time;
            if (mag <= 0.2f)
            {
                if (lastMagnitudeTimer < Time.time)
                {
                    lastMagnitudeTimer = Time.time + 1.5f;
                    Respawn(0.2f);
                }
            }
            else if (groundFlag < 4 && mag <= 2.0f)
            {
                if (lastMagnitudeTimer < Time.time)
                {
                    lastMagnitudeTimer = Time.time + 1.5f;
                    Respawn(0.2f);
                }
            }
            else if (Vector3.Dot(transform.up, Vector3.up) < 0 && groundFlag == 0 && (rigidbody.angularVelocity.magnitude < 1.0f && mag <= 2.0f))
            {
                if (lastMagnitudeTimer < Time.time)
                {
                    lastMagnitudeTimer = Time.time + 1.5f;
                    Respawn(0.2f);
                }
            }
            else
            {
                lastMagnitudeTimer = Time.time + 1.0f;
            }

            // Accelerating clears any user camera rotation every frame.
            Camera.mainCamera.GetComponent<SmoothFollow>().userRotationY = 0.0f;    // Reset camera rotation

            // Play particle systems if on the ground
            if (FrontLeftWheel.rpm < 20.0f && !EffectManager.IsEffectPlaying(Singleton<GameManager>.Instance.prefabs.fxTrail, trailHolderRight))
            {
                EffectManager.PlayEffect(Singleton<GameManager>.Instance.prefabs.fxTrail, trailHolderRight, 0.0f, false);
                EffectManager.PlayEffect(Singleton<GameManager>.Instance.prefabs.fxTrail, trailHolderLeft, 0.0f, false);
            }

            if (GameManager.Instance.currentGear == 0) // Forwards
            {
                // GameManager.currentGear chooses forward or reverse and is separate from this
                // class's CurrentGear. With EngineTorque 300 and ratio 2, the front wheels get 150
                // and the back 45.
                FrontLeftWheel.motorTorque = EngineTorque / GearRatio[CurrentGear];
                FrontRightWheel.motorTorque = EngineTorque / GearRatio[CurrentGear];
                BackLeftWheel.motorTorque = (EngineTorque / GearRatio[CurrentGear]) * 0.3f;
                BackRightWheel.motorTorque = (EngineTorque / GearRatio[CurrentGear]) * 0.3f;

                // Rolling backwards while in forward drive: sideways stiffness slides from the
                // initial value toward 0.04. The blend factor is (|rpm|/600) * clamp01(|steer|/4);
                // rpm -300 and steer 2 give 0.25. The back wheels also brake at 180.
                if (FrontLeftWheel.rpm < 0.0f)
                {
                    sidewaysFriction.stiffness = Mathf.Lerp(initialSidewaysFriction.stiffness, STEER_ADJUSTMENT_FACTOR, ((Mathf.Abs(FrontLeftWheel.rpm) / 600.0f) * Mathf.Clamp01(Mathf.Abs(FrontLeftWheel.steerAngle / 4.0f))));
                    FrontLeftWheel.sidewaysFriction = FrontRightWheel.sidewaysFriction = BackLeftWheel.sidewaysFriction = BackRightWheel.sidewaysFriction = sidewaysFriction;

                   
                    BackLeftWheel.brakeTorque = 180.0f;
                    BackRightWheel.brakeTorque = 180.0f;
                }
                else
                {
                    // Zero brake torque on all wheels lets the sideways-grip lerp run again on the
                    // next frame.
                    FrontLeftWheel.brakeTorque = BackRightWheel.brakeTorque = BackLeftWheel.brakeTorque = FrontRightWheel.brakeTorque = 0.0f;
                }

                // This is used to change gears dynamically depending on engine rpm and gear
                if (!playingSound)
                {
                    playingSound = true;
                    soundGear = 0;
                }
                else if (soundGear == 1)
                {
                    SoundManager.Instance.StopLoopedSound();
                    playingSound = false;
                }

                // Camera rotation stuff
                if (FrontLeftWheel.rpm >= 0.0f)
                {
                    // Camera indexes 3 and 4 are the reversing views of 0 and 1. Moving forward
                    // again, 3 goes back to following cameraTarget unparented, and 4 goes back to
                    // the fixed cameraTransform2 parented to the vehicle.
                    if (GameManager.Instance.GetCurrentCameraIndex() == 3)
                    {
                        GameManager.Instance.SetCurrentCameraIndex(0);
                        Camera.mainCamera.GetComponent<SmoothFollow>().target = vehicle.cameraTarget.transform;
                        Camera.mainCamera.transform.parent = null;
                    }
                    else if (GameManager.Instance.GetCurrentCameraIndex() == 4)
                    {
                        GameManager.Instance.SetCurrentCameraIndex(1);
                        Camera.mainCamera.GetComponent<SmoothFollow>().target = null;
                        Camera.mainCamera.transform.position = vehicle.cameraTransform2.position;
                        Camera.mainCamera.transform.rotation = vehicle.cameraTransform2.rotation;
                        Camera.mainCamera.transform.parent = vehicle.transform;
                    }
                }
                

                // Re-arms the one-shot brake sound used when reversing out of forward motion.
                brakeSoundPlayed = false;
            }
            else // Reverse
            {
                if (FrontLeftWheel.rpm > 0.0f)
                {
                    sidewaysFriction = FrontLeftWheel.sidewaysFriction;
                    // In reverse but still rolling forward, grip is cut by (EngineRPM/400) *
                    // clamp01(|steer|/4). EngineRPM 200 with steer 4 gives 0.5, halving sideways
                    // stiffness. Meanwhile the back wheels brake at 600.
                    sidewaysFriction.stiffness = Mathf.Lerp(initialSidewaysFriction.stiffness, 0.0f, (EngineRPM / 400.0f) * Mathf.Clamp01(Mathf.Abs(FrontLeftWheel.steerAngle / 4.0f)));
                    FrontLeftWheel.sidewaysFriction = FrontRightWheel.sidewaysFriction = BackLeftWheel.sidewaysFriction = BackRightWheel.sidewaysFriction = sidewaysFriction;


                    BackLeftWheel.brakeTorque = 600.0f;
                    BackRightWheel.brakeTorque = 600.0f;

                    if (!lastAir)
                    {
                        // On the ground the detached trails are moved onto the wheels, so they
                        // draw skid marks while braking.
                        leftTrail.transform.position = leftTrailParent.TransformPoint(leftTrailPos);
                        rightTrail.transform.position = rightTrailParent.TransformPoint(rightTrailPos);
                    }

                    // Plays once per forward-to-reverse brake: the front-right wheel must be above
                    // 200 rpm with both front wheels grounded. Forward drive clears the flag.
                    if (FrontRightWheel.rpm >= 200.0f && !brakeSoundPlayed && FrontRightWheel.isGrounded && FrontLeftWheel.isGrounded)
                    {
                        SoundManager.Instance.PlaySound("brakes", gameObject);
                        SoundManager.Instance.StopLoopedSound();
                        brakeSoundPlayed = true; // Set this to true so that sound only plays once
                    }
                }
                else
                {
                    FrontLeftWheel.brakeTorque = BackRightWheel.brakeTorque = BackLeftWheel.brakeTorque = FrontRightWheel.brakeTorque = 0.0f;
                }
                // Setup reverse drive torques
                FrontLeftWheel.motorTorque = EngineTorque / GearRatio[CurrentGear] * -0.6f;
                // Reverse drive pushes at 60% through the front wheels and 20% through the back.
                // With EngineTorque 300 and ratio 2, that is -90 front and -30 back.
                FrontRightWheel.motorTorque = EngineTorque / GearRatio[CurrentGear] * -0.6f;
                BackLeftWheel.motorTorque = EngineTorque / GearRatio[CurrentGear] * -0.2f;
                BackRightWheel.motorTorque = EngineTorque / GearRatio[CurrentGear] * -0.2f;

                if (FrontLeftWheel.rpm < 0.0f)
                {
                    // Once actually moving backwards, view 0 becomes 3 and view 1 becomes 4; both
                    // follow cameraTargetReverse with the camera parented to the vehicle.
                    if (GameManager.Instance.GetCurrentCameraIndex() == 0)
                    {
                        GameManager.Instance.SetCurrentCameraIndex(3);
                        Camera.mainCamera.GetComponent<SmoothFollow>().target = vehicle.cameraTargetReverse.transform;
                        Camera.mainCamera.transform.parent = vehicle.transform;
                    }
                    else if (GameManager.Instance.GetCurrentCameraIndex() == 1)
                    {
                        GameManager.Instance.SetCurrentCameraIndex(4);
                        Camera.mainCamera.GetComponent<SmoothFollow>().target = vehicle.cameraTargetReverse.transform;
                        Camera.mainCamera.transform.parent = vehicle.transform;
                    }
                }

                
            }

            // Set motor torques to zero if the rpm is too high on either engine
            if (FrontLeftWheel.rpm > MaxWheelRPM || FrontLeftWheel.rpm < -MaxWheelRPM)
            {
                // The cut-off is judged only from FrontLeftWheel's speed but clears all four
                // motors.
                FrontLeftWheel.motorTorque = 0.0f;
                FrontRightWheel.motorTorque = 0.0f;
                BackLeftWheel.motorTorque = 0.0f;
                BackRightWheel.motorTorque = 0.0f;
            }
        }
        else if (!GameManager.Instance.wheelie)
        {
            // There's no point playing a loop if the wheel isn't spinning too fast
            if ((FrontLeftWheel.rpm > 0.0f && FrontLeftWheel.rpm < MinWheelRPMForSound) || (FrontLeftWheel.rpm < 0.0f && FrontLeftWheel.rpm > -MinWheelRPMForSound))
            {
                // Not accelerating and not in a wheelie: the looped sound stops while the
                // front-left wheel turns slower than MinWheelRPMForSound in either direction.
                SoundManager.Instance.StopLoopedSound();
                playingSound = false;
            }
            
            // Stop the vehicle if the player isn't pressing the accelerate button
            BackLeftWheel.brakeTorque = DEFAULT_BRAKE_TORQUE;
            // Only BackLeftWheel and FrontRightWheel get the default brake torque here; the other
            // two keep their last values.
            FrontRightWheel.brakeTorque = DEFAULT_BRAKE_TORQUE;
            FrontLeftWheel.motorTorque = 0.0f;
            FrontRightWheel.motorTorque = 0.0f;
            BackLeftWheel.motorTorque = 0.0f;
            BackRightWheel.motorTorque = 0.0f;

            // Holds the stall deadline the same distance ahead while off the throttle, pausing the
            // countdown; 0.4 s left when releasing is still 0.4 s on resuming.
            lastMagnitudeTimer = Time.time + magnitudeTimerLeft;
        }
    }

    // Checks if the player is in air
    bool CheckAir()
    {
        bool ret = false;
        // Recounted from scratch each call; Update reads the result after ControlVehicle has used
        // the previous frame's count.
        groundFlag = 0;

        groundFlag += FrontLeftWheel.isGrounded ? 1 : 0;
        groundFlag += FrontRightWheel.isGrounded ? 1 : 0;

        // Front wheels counted on their own so the wheelie test can require both to be off the
        // ground.
        int frontWheelsGrounded = groundFlag;

        wheelieFlag = 0;

        groundFlag += BackLeftWheel.isGrounded ? 1 : 0;
        groundFlag += BackRightWheel.isGrounded ? 1 : 0;
        wheelieFlag = groundFlag - wheelieFlag;

        // Air time builds only with no wheels down, speed over 1 and no chassis contact. It resets
        // with two or more wheels grounded, and stays unchanged with exactly one.
        if (groundFlag == 0)
        {
            if (rigidbody.velocity.magnitude > 1.0f && !vehicle.chassisCollision) // Start Airtime
            {
                airTimer += Time.deltaTime;
            }
        }
        else if (groundFlag > 1) // End Airtime, Wheel on the ground
        {
            airTimer = 0.0f;
        }

        // A wheelie needs both front wheels up, exactly two wheels down (so both back wheels) and
        // speed over 3; anything else zeroes the timer.
        if (frontWheelsGrounded == 0 && wheelieFlag == 2)
        {
            if (rigidbody.velocity.magnitude > 3.0f) // Start Wheelietime
            {
                wheelieTimer += Time.deltaTime;
            }
        }
        else
        {
            wheelieTimer = 0.0f;
        }

        // The vehicle counts as airborne only after 0.5 s of air time, about 30 frames at 60 fps,
        // so small bumps don't trigger air scoring or the centre-of-mass reset.
        if (airTimer > 0.5f)
        {
            ret = true;
        }

        return ret;
    }
}
