/*
 * Records the player car's state at fixed-step intervals into recordSnapShot, copies a chosen
 * range into playbackSnapShot, and replays that range either on the player's own car (InitReplay)
 * or on a ghost built from cloned body and wheel objects (InitGhost). Each sample stores body
 * position and rotation, one WheelValue per wheel and one CarValue of drivetrain and rigidbody
 * state, all appended together so the lists stay index-aligned. During playback, Update turns
 * elapsed time into a fractional sample index and either interpolates between neighbouring samples
 * or snaps to the lower one. InitReplay or InitGhost has to run first, because they resolve the
 * car components and allocate the per-wheel lists that recording, playback and clearing use.
 * Playback data is saved to and loaded from text files under Application.persistentDataPath, with
 * a V2 suffix marking the newer format.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System;
using System.Xml.Serialization;
using UnityEngine.UI;

/// <summary>
/// One recorded sample of drivetrain values, brake and rigidbody velocities; AddSnapshot creates
/// one per stored sample, and full (non-ghost) playback writes them back onto the player's
/// drivetrain and rigidbody.
/// </summary>
[System.Serializable]
public class CarValue
{
    public float rpm;
    public float throttle;
    public float currentTurboPressure;
    public float blowOff;
    public int gear;
    public float brake;
    public SerializableVector3 velocity;
    public SerializableVector3 angularVelocity;

    public CarValue(float mRPM, float mthrottle, float mcurrentTurboPressure, float mblowOff, int mgear, float mbrake, SerializableVector3 mvelocity, SerializableVector3 mangularVelocity)
    {
        rpm = mRPM;
        throttle = mthrottle;
        currentTurboPressure = mcurrentTurboPressure;
        blowOff = mblowOff;
        gear = mgear;
        brake = mbrake;
        velocity = mvelocity;
        angularVelocity = mangularVelocity;
    }
    public CarValue()
    {

    }
}

/// <summary>
/// One recorded sample of a single wheel; the optional materialIndex and squeal default to 0 when
/// omitted.
/// </summary>
[System.Serializable]
public class WheelValue
{
    public float compression;
    public float angularVelocity;
    public float steering;
    public float dynamicCamber;
    public float slipVelo;
    public float slipVeloSmoke;
    public SerializableVector3 wheelVelo;
    public int materialIndex;
    public float squeal;

    public WheelValue(
        float mcompression, 
        float mangularVelocity, 
        float msteering, 
        float mdynamicCamber,
        float mslipVelo, 
        float mslipVeloSmoke, 
        SerializableVector3 mwheelVelo,
        int mmaterialIndex = 0,
        float msqueal = 0)
    {
        compression = mcompression;
        angularVelocity = mangularVelocity;
        steering = msteering;
        dynamicCamber = mdynamicCamber;
        slipVelo = mslipVelo;
        slipVeloSmoke = mslipVeloSmoke;
        wheelVelo = mwheelVelo;
        materialIndex = mmaterialIndex;
        squeal = msqueal;
    }
    public WheelValue()
    {

    }
}

public class ReplayManager : MonoBehaviour
{
    /// <summary>
    /// When true, UpdatePlayback moves the car along a spline through four samples and uses Slerp
    /// for rotation; when false it snaps every value to the lower sample.
    /// </summary>
    public bool slerp = false; // Disables interpolation if false
    /// <summary>
    /// AddSnapshot stores a sample when counter % frameToSkip == 0, then resets counter to 0 and
    /// increments it, so one sample is kept every frameToSkip calls; with 10 that is one sample per
    /// 0.2 s. A value of 0 would make the modulo throw DivideByZeroException.
    /// </summary>
    public int frameToSkip = 10; // Every FixedUpdate = 0.02 seconds
    /// <summary>
    /// Alpha written into both ghost colors in InitGhost; changing it later does not affect a ghost
    /// that is already built.
    /// </summary>
    public float alphaLevel = 0.8f; // Ghost level of transparency

    /// <summary>
    /// Set false by InitReplay and true by InitGhost; it decides which car InitReplayCar picks and
    /// whether playback also drives the drivetrain, rigidbody and wheel materials.
    /// </summary>
    public bool isGhostMode = true;

    /// <summary>
    /// Result flags of the last LoadPlaybackData and SavePlaybackData calls; each starts true and
    /// is set false when loading finds no file or when either call throws.
    /// </summary>
    [HideInInspector]
    public bool fileLoaded = true;
    [HideInInspector]
    public bool fileSaved = true;

    /// <summary>
    /// Vehicle indexes where -1 means unset: playerIndexC is stored into the recorded data at
    /// StartRecording, replayIndexC comes from a loaded file, and InitReplayCar compares them to
    /// decide whether a separate ghost car prefab is needed.
    /// </summary>
    [HideInInspector]
    public int playerIndexC = -1;
    private int replayIndexC = -1;

    /// <summary>
    /// Master switch: recording in FixedUpdate and playback in Update run only while it is true.
    /// </summary>
    public bool isActive = false;

    // Public Values
    public const int MAX_RECORDING_TIME = 300;

    /// <summary>
    /// Set by InitReplayCar to the player's current vehicle; AddSnapshot samples its pose.
    /// </summary>
    public Transform recordTransform;
    /// <summary>
    /// The object that playback moves: the player's car after InitReplay, the ghost root after
    /// InitGhost.
    /// </summary>
    public Transform playbackTransform;
    public Wheel[] playbackWheels;

    /// <summary>
    /// carDynamics, drivetrain and rigidbody always come from the player's current vehicle, even in
    /// ghost mode; only ghostCarDynamics refers to replayCar, which may be a separately spawned
    /// prefab.
    /// </summary>
    private CarDynamics carDynamics;
    private CarDynamics ghostCarDynamics;

    private Drivetrain drivetrain;
    private Rigidbody rigidbody;

    [HideInInspector]
    public GameObject ghostObject;
    [HideInInspector]
    public float playbackShift = 0f;

    /// <summary>
    /// Static, so every ReplayManager shares it; LoadPlaybackData sets it true for a V2 file or a
    /// missing file and false for an older file, and UpdatePositions uses it to choose between
    /// squeal and slip values.
    /// </summary>
    public static bool isNewVersion = false;

    /// <summary>
    /// Holds the text most recently read or written by the load and save methods.
    /// </summary>
    private string serializedObj = string.Empty;

    /// <summary>
    /// Playback reads only playbackSnapShot and recording appends only to recordSnapShot;
    /// CopyRecordDataToPlaybackData moves a range from one to the other.
    /// </summary>
    public SnapShot playbackSnapShot = new SnapShot();
    public SnapShot recordSnapShot = new SnapShot();

    /// <summary>
    /// Fixed-step calls since the last stored sample; see frameToSkip.
    /// </summary>
    public int counter = 0;
    public Shader trasparentShader;

    /// <summary>
    /// playbackTimer is the number of seconds into the replay, clamped to
    /// playbackSnapShot.playbackTime; interpolator is the 0 to 1 fraction between playbackIndex and
    /// the next sample.
    /// </summary>
    public float playbackTimer = 0f;
    public float interpolator = 0f;
    /// <summary>
    /// totalRecordTimer measures recording time against the MAX_RECORDING_TIME cap and is reset by
    /// StartRecording; lapTimer also grows in AddSnapshot, but StartRecording leaves it alone, and
    /// it becomes playbackTime when the data is copied.
    /// </summary>
    public float totalRecordTimer = 0f;
    public float lapTimer = 0f;

    // Flags
    public int playbackIndex = 0;
    public bool isRecording = false;
    public bool isPlaying = false;
    public bool isPaused = false;
    public bool loopPlayback = false;

    // Record
    public int endRecordPoint = 0;
    /// <summary>
    /// Together with endRecordPoint, gives the half-open range [startRecordPoint, endRecordPoint)
    /// of recorded samples that CopyRecordDataToPlaybackData keeps.
    /// </summary>
    public int startRecordPoint = 0;

    /// <summary>
    /// Slider whose value is playback progress from 0 to 1; while it is pressed, its value sets the
    /// playback time instead.
    /// </summary>
    public Slider replaySlider;
    public bool isReplaySliderPressed = false;

    /// <summary>
    /// Read in full interpolated playback for the skidmarks of its first physic material, so it has
    /// to be assigned for that mode.
    /// </summary>
    [HideInInspector]
    public RaceManager raceManager;

    /// <summary>
    /// replayCar is either the player's car or a prefab instance spawned for ghost playback; body
    /// is its Body child object, which InitGhost clones.
    /// </summary>
    private GameObject replayCar;
    private GameObject body;

    /// <summary>
    /// Suffix appended to file names for the newer replay format; saving always writes it and
    /// loading prefers it.
    /// </summary>
    private const string NEWVERSIONEXT = "V2";

    public void InitReplay()
    {
        // Has to be false before InitReplayCar runs, so that it picks the current vehicle rather
        // than spawning a ghost car.
        isGhostMode = false;
        InitReplayCar();
        carDynamics.replayMode = true;
        drivetrain.replayMode = true;
        replayCar.SetActive(true);
        playbackTransform = replayCar.transform;

        // The three arrays are created only when missing and are sized by the car's wheel count;
        // arrays from an earlier setup are kept as they are.
        if (playbackWheels == null)
        {
            playbackWheels = new Wheel[carDynamics.axles.allWheels.Length];
        }

        if (playbackSnapShot.wheelValues == null)
        {
            playbackSnapShot.wheelValues = new List<WheelValue>[carDynamics.axles.allWheels.Length];
        }

        if (recordSnapShot.wheelValues == null)
        {
            recordSnapShot.wheelValues = new List<WheelValue>[carDynamics.axles.allWheels.Length];
        }

        // Empty per-wheel lists are filled in, and playbackWheels refers to the real Wheel
        // components, so playback writes directly onto the player's wheels.
        for (int i = 0; i < carDynamics.axles.allWheels.Length; i++)
        {
            if (playbackSnapShot.wheelValues[i] == null)
            {
                playbackSnapShot.wheelValues[i] = new List<WheelValue>();
            }

            if (recordSnapShot.wheelValues[i] == null)
            {
                recordSnapShot.wheelValues[i] = new List<WheelValue>();
            }
            playbackWheels[i] = carDynamics.axles.allWheels[i];
            playbackWheels[i].replayMode = true;
            // Starting ground normal; UpdatePositions uses it to place hitDownPoint one radius
            // below the wheel model.
            playbackWheels[i].groundNormal = playbackWheels[i].transform.up;
        }

        // DestroyImmediate removes these components at once rather than at the end of the frame,
        // so none of them runs on the car during replay.
        DestroyImmediate(replayCar.GetComponent<Arcader>());
        DestroyImmediate(replayCar.GetComponent<AerodynamicResistance>());
        DestroyImmediate(replayCar.GetComponent<PointsManager>());
        DestroyImmediate(replayCar.GetComponent<UpsideDownChecker>());
        DestroyImmediate(replayCar.GetComponent<WrongDirectionChecker>());
        // With no shift, playback progress maps straight onto playbackTime.
        playbackSnapShot.startPlaybackShift = 0f;
    }

    /// <summary>
    /// Chooses the car that playback will move and caches the player's components that recording
    /// and playback read.
    /// </summary>
    private void InitReplayCar()
    {
        // The player's car is reused outside ghost mode, when the replay was recorded with the
        // same vehicle index, or when either index is unset. Otherwise, for example with
        // playerIndexC 2 and replayIndexC 5 in ghost mode, the prefab of vehicle 5 is spawned once
        // at the player's pose, kept inactive, and reused on later calls.
        if (isGhostMode == false || playerIndexC == replayIndexC || playerIndexC == -1 || replayIndexC == -1)
        {
            replayCar = PersistentData.Instance.currentVehicle;
            body = replayCar.GetComponentInChildren<Body>().gameObject;
        }
        else
        {
            if (replayCar == null)
            {
                replayCar = (GameObject)Instantiate(Resources.Load(PersistentData.Instance.vehicles[replayIndexC].prefabPath), PersistentData.Instance.currentVehicle.transform.position, PersistentData.Instance.currentVehicle.transform.rotation);
                body = replayCar.GetComponentInChildren<Body>().gameObject;
                replayCar.SetActive(false);
            }
        }

        ghostCarDynamics = replayCar.GetComponent<CarDynamics>();
        drivetrain = PersistentData.Instance.currentVehicle.GetComponent<Drivetrain>();
        carDynamics = PersistentData.Instance.currentVehicle.GetComponent<CarDynamics>();
        rigidbody = PersistentData.Instance.currentVehicle.GetComponent<Rigidbody>();
        recordTransform = PersistentData.Instance.currentVehicle.transform;
    }

    /// <summary>
    /// Builds a ghost: an empty root holding a clone of replayCar's body and a clone of each of its
    /// wheels, optionally switched to a tinted transparent shader, then left inactive until Update
    /// shows it.
    /// </summary>
    public void InitGhost(bool makeTrasparent = true)
    {
        isGhostMode = true;
        // Red body tint and grey reflection tint, both at alphaLevel, which are passed to
        // MakeTrasparent.
        Color mainColor = new Color(0.75f, 0f, 0f, alphaLevel);
        Color specColor = new Color(0.5f, 0.5f, 0.5f, alphaLevel);

        InitReplayCar();
        ghostObject = new GameObject("Ghost");
        ghostObject.transform.position = replayCar.transform.position;
        ghostObject.transform.rotation = replayCar.transform.rotation;

        //Body
        Transform ghostBody = Instantiate(body.transform);
        ghostBody.position = body.transform.position;
        ghostBody.rotation = body.transform.rotation;
        // The body and wheel clones are parented to the ghost root, so moving playbackTransform
        // moves them together.
        ghostBody.parent = ghostObject.transform;

        // Interior objects are removed only in transparent mode; an opaque ghost keeps them.
        if (makeTrasparent)
        {
            //Interiors
            Interior[] interiors = ghostBody.gameObject.GetComponentsInChildren<Interior>();
            foreach (Interior interior in interiors)
                Destroy(interior.gameObject);
        }

        //W Creation & Parenting
        if (playbackWheels == null)
        {
            // As in InitReplay, the arrays are created only when missing, here sized by
            // replayCar's wheel count.
            playbackWheels = new Wheel[ghostCarDynamics.axles.allWheels.Length];
        }

        if (playbackSnapShot.wheelValues == null)
        {
            playbackSnapShot.wheelValues = new List<WheelValue>[ghostCarDynamics.axles.allWheels.Length];
        }

        if (recordSnapShot.wheelValues == null)
        {
            recordSnapShot.wheelValues = new List<WheelValue>[ghostCarDynamics.axles.allWheels.Length];
        }

        for (int i = 0; i < ghostCarDynamics.axles.allWheels.Length; i++)
        {
            if (playbackSnapShot.wheelValues[i] == null)
            {
                playbackSnapShot.wheelValues[i] = new List<WheelValue>();
            }

            if (recordSnapShot.wheelValues[i] == null)
            {
                recordSnapShot.wheelValues[i] = new List<WheelValue>();
            }
            // Each wheel is cloned from replayCar and placed at that wheel's current world pose,
            // so playback drives the clones and not the source car's wheels.
            playbackWheels[i] = Instantiate(ghostCarDynamics.axles.allWheels[i]);
            playbackWheels[i].transform.position = ghostCarDynamics.axles.allWheels[i].transform.position;
            playbackWheels[i].transform.rotation = ghostCarDynamics.axles.allWheels[i].transform.rotation;
            playbackWheels[i].replayMode = true;
            playbackWheels[i].groundNormal = playbackWheels[i].transform.up;
            playbackWheels[i].transform.parent = ghostObject.transform;


            //Brakes destroy
            if(makeTrasparent)
            {
                 // The caliper model is destroyed and its reference cleared to null along with it.
                 if (playbackWheels[i].caliperModel != null)
                {
                    DestroyImmediate(playbackWheels[i].caliperModel.gameObject);
                    playbackWheels[i].caliperModel = null;
                }
                //Material changing
                MakeTrasparent(alphaLevel, mainColor, specColor, playbackWheels[i].model);
            }
        }


        if (makeTrasparent)
        {
            //Material changing for body part
            MakeTrasparent(alphaLevel, mainColor, specColor, ghostObject);

            // Wings get their own call because MakeTrasparent changes only the first MeshRenderer
            // it finds under an object.
            Wing_[] wings = ghostObject.GetComponentsInChildren<Wing_>();
            foreach (Wing_ w in wings)
            {
                MakeTrasparent(alphaLevel, mainColor, specColor, w.gameObject);
            }
        }
        else
        {
            // An opaque ghost instead gets its own FS_ShadowSimple with settings copied from the
            // car's shadow; this throws if replayCar has no such component.
            FS_ShadowSimple carShadow = replayCar.GetComponent<FS_ShadowSimple>();
            FS_ShadowSimple ghostShadow = ghostObject.AddComponent<FS_ShadowSimple>();
            ghostShadow.maxProjectionDistance = carShadow.maxProjectionDistance;
            ghostShadow.girth = carShadow.girth;
            ghostShadow.xSize = carShadow.xSize;
            ghostShadow.zSize = carShadow.zSize;
            ghostShadow.shadowHoverHeight = carShadow.shadowHoverHeight;
            ghostShadow.layerMask = carShadow.layerMask;
            ghostShadow.shadowMaterial = carShadow.shadowMaterial;
        }

        // From here on, playback moves the ghost root; it stays hidden until Update activates it
        // during playback, when the showGhost setting allows.
        playbackTransform = ghostObject.transform;
        ghostObject.SetActive(false);
    }

    /// <summary>
    /// Switches every material of the first MeshRenderer under myObject (itself included) to
    /// trasparentShader with the given colors, and disables a BlurredWheelEffect on myObject
    /// itself. Renderer.materials returns this renderer's own material instances, so the source
    /// car's shared materials stay unchanged. Throws if no MeshRenderer is found.
    /// </summary>
    private void MakeTrasparent(float alphaLevel, Color mainColor, Color specColor, GameObject myObject)
    {
        MeshRenderer mr = myObject.GetComponentInChildren<MeshRenderer>();

        for (int j = 0; j < mr.materials.Length; j++)
        {
            mr.materials[j].shader = trasparentShader;
            mr.materials[j].SetColor("_Color", mainColor);
            mr.materials[j].SetColor("_ReflectColor", specColor);
        }

        BlurredWheelEffect be = myObject.GetComponent<BlurredWheelEffect>();
        if (be != null)
        {
            be.enabled = false;
        }
    }

    /// <summary>
    /// Copies the range [startRecordPoint, endRecordPoint) of each recorded list into the playback
    /// data; for example, start 20 and end 120 give 100 samples, record indexes 20 to 119. GetRange
    /// builds new lists that still hold the same WheelValue and CarValue objects, and it throws if
    /// the range runs past the recorded count.
    /// </summary>
    public void CopyRecordDataToPlaybackData()
    {
        playbackSnapShot.snapShotsCount = endRecordPoint - startRecordPoint;
        playbackSnapShot.bodyPositions = recordSnapShot.bodyPositions.GetRange(startRecordPoint, playbackSnapShot.snapShotsCount);
        playbackSnapShot.bodyRotations = recordSnapShot.bodyRotations.GetRange(startRecordPoint, playbackSnapShot.snapShotsCount);

        for (int i = 0; i < carDynamics.axles.allWheels.Length; i++)
        {
            playbackSnapShot.wheelValues[i] = recordSnapShot.wheelValues[i].GetRange(startRecordPoint, playbackSnapShot.snapShotsCount);
        }

        playbackSnapShot.carValues = recordSnapShot.carValues.GetRange(startRecordPoint, playbackSnapShot.snapShotsCount);

        // Playback length is the accumulated lapTimer, and playbackShift becomes the offset that
        // UpdatePlayback adds to both the time and the length.
        playbackSnapShot.startPlaybackShift = playbackShift;
        playbackSnapShot.playbackTime = lapTimer;
        // The recorded vehicle index travels with the data, so a saved file can later lead
        // InitReplayCar to spawn the matching ghost car.
        playbackSnapShot.replayIndexC = recordSnapShot.replayIndexC;
    }

    /// <summary>
    /// Samples are appended to whatever recordSnapShot already holds; ClearRecordData has to be
    /// called first for a fresh recording.
    /// </summary>
    public void StartRecording()
    {
        isRecording = true;
        // A counter of 0 makes the immediate AddSnapshot store the first sample at once.
        counter = 0;
        totalRecordTimer = 0f;
        recordSnapShot.replayIndexC = playerIndexC;
        AddSnapshot();
        Debug.Log("ReplayManager: Recording started");
    }

    public void StopRecording()
    {
        isRecording = false;
    }

    /// <summary>
    /// Poses the car on the first sample and rewinds without playing; it needs at least one sample,
    /// since UpdatePositions indexes sample 0 directly.
    /// </summary>
    public void InitializePlayback()
    {
        isPlaying = false;
        UpdatePositions(0,0f);
        playbackIndex = 0;
        playbackTimer = 0f;
    }

    /// <summary>
    /// Rewinds when called with resetPosition or when the last sample was reached, so resuming
    /// after the end starts over.
    /// </summary>
    public void StartPlayback(bool resetPosition = false)
    {
        if (playbackIndex == playbackSnapShot.snapShotsCount - 1 || resetPosition == true)
        {
            playbackIndex = 0;
            playbackTimer = 0f;
        }

        // Gravity is switched off on the replayed car, so only the recorded poses and velocities
        // move it.
        if (isGhostMode == false)
        {
            playbackTransform.gameObject.GetComponent<Rigidbody>().useGravity = false;
        }
        
        // Playing is enabled only when samples are present; the immediate UpdatePlayback poses the
        // car in this same frame.
        if (playbackSnapShot.snapShotsCount > 0)
        {
            isPlaying = true;
            UpdatePlayback();
        }
        Debug.Log("ReplayManager: Playback started");
    }

    /// <summary>
    /// Marks scrubbing, so UpdatePlayback takes its time from the slider; wheel spin is stopped
    /// while the slider is held.
    /// </summary>
    public void OnReplaySliderPress()
    {
        isReplaySliderPressed = true;
        if (carDynamics)
        {
            carDynamics.stopWheelRotation = true;
        }
    }

    /// <summary>
    /// Ends scrubbing; time then advances from the point the slider set.
    /// </summary>
    public void OnReplaySliderRelease()
    {
        isReplaySliderPressed = false;
        if (carDynamics)
        {
            carDynamics.stopWheelRotation = false;
        }
    }

    /// <summary>
    /// Unlike PausePlayback, this also rewinds the index and timer to the start.
    /// </summary>
    public void StopPlayback()
    {
        isPlaying = false;
        playbackIndex = 0;
        playbackTimer = 0f;
    }

    public void PausePlayback()
    {
        isPlaying = false;
    }

    /// <summary>
    /// StartPlayback without a reset keeps the current position unless the last sample was reached.
    /// </summary>
    public void ResumePlayback()
    {
        StartPlayback(false);
    }

    /// <summary>
    /// Empties the playback lists; the wheel lists are cleared only once carDynamics exists, and
    /// wheelValues must already be allocated by InitReplay or InitGhost at that point.
    /// </summary>
    public void ClearPlaybackData()
    {
        isPlaying = false;
        playbackSnapShot.snapShotsCount = 0;
        playbackSnapShot.bodyPositions.Clear();
        playbackSnapShot.bodyRotations.Clear();

        if (carDynamics != null)
        {
            for (int i = 0; i < carDynamics.axles.allWheels.Length; i++)
            {
                playbackSnapShot.wheelValues[i].Clear();
            }
        }

        playbackSnapShot.carValues.Clear();
    }

    /// <summary>
    /// Record-side counterpart of ClearPlaybackData, which also stops recording.
    /// </summary>
    public void ClearRecordData()
    {
        isRecording = false;
        recordSnapShot.snapShotsCount = 0;
        recordSnapShot.bodyPositions.Clear();
        recordSnapShot.bodyRotations.Clear();

        if (carDynamics != null)
        {
            for (int i = 0; i < carDynamics.axles.allWheels.Length; i++)
            {
                recordSnapShot.wheelValues[i].Clear();
            }
        }

        recordSnapShot.carValues.Clear();
    }

    /// <summary>
    /// Runs from FixedUpdate (and once from StartRecording), where Time.deltaTime is the fixed
    /// step, so both timers grow on every call, for example by 0.02 s, even on calls that store no
    /// sample.
    /// </summary>
    private void AddSnapshot()
    {
        totalRecordTimer += Time.deltaTime;
        lapTimer += Time.deltaTime;

        // Each list gets exactly one entry per stored sample, which keeps the same index aligned
        // across positions, rotations, wheels and car values.
        if (counter % frameToSkip == 0)
        {
            recordSnapShot.bodyPositions.Add(recordTransform.position);
            recordSnapShot.bodyRotations.Add(recordTransform.rotation);

            for (int i = 0; i < carDynamics.axles.allWheels.Length; i++)
            {
                // Steering is recorded as 0 for wheels whose maxSteeringAngle is 0.
                recordSnapShot.wheelValues[i].Add(new WheelValue(carDynamics.axles.allWheels[i].compression, carDynamics.axles.allWheels[i].angularVelocity,
                     carDynamics.axles.allWheels[i].maxSteeringAngle != 0 ? carDynamics.axles.allWheels[i].steering : 0, carDynamics.axles.allWheels[i].dynamicCamber,
                     carDynamics.axles.allWheels[i].slipVelo, carDynamics.axles.allWheels[i].slipVeloSmoke, carDynamics.axles.allWheels[i].wheelVelo, carDynamics.axles.allWheels[i].materialIndex,
                     carDynamics.axles.allWheels[i].squeal));
            }

            recordSnapShot.carValues.Add(new CarValue(drivetrain.rpm, drivetrain.throttle, drivetrain.currentTurboPressure, drivetrain.blowOff, drivetrain.gear, carDynamics.carController.brake, rigidbody.velocity, rigidbody.angularVelocity));
            recordSnapShot.snapShotsCount++;
            counter = 0;
        }
        counter++;
    }

    private void FixedUpdate()
    {
        // Once totalRecordTimer passes MAX_RECORDING_TIME seconds, no more samples are stored,
        // though isRecording stays true.
        if (isRecording && isActive && totalRecordTimer <= MAX_RECORDING_TIME)
        {
            AddSnapshot();
        }

        // The full replay car has no gravity and keeps the velocity playback gave it, so while it
        // is not played (paused or at the end) it is held where it stands.
        if (!isGhostMode && !isPlaying)
        {
            rigidbody.velocity = Vector3.zero;
            rigidbody.angularVelocity = Vector3.zero;
        }
    }

    private void Update()
    {
        if (isPlaying && playbackSnapShot.snapShotsCount > 0 && isActive)
        {
            // Every frame, the replayed object is shown for full replay, and for a ghost only when
            // the showGhost setting is on.
            playbackTransform.gameObject.SetActive((PersistentData.Instance.showGhost || isGhostMode == false) ? true : false);
            UpdatePlayback();
        }
    }

    /// <summary>
    /// Advances or scrubs playbackTimer, converts it to a fractional sample index and applies that
    /// sample to the car.
    /// </summary>
    private void UpdatePlayback()
    {
        // While scrubbing or paused, wheel spin and all audio are stopped, and time does not
        // advance on its own.
        if (isReplaySliderPressed || isPaused)
        {
            carDynamics.stopWheelRotation = true;
            AudioListener.pause = true;

            if (isReplaySliderPressed)
            {
                // The slider's 0 to 1 value times playbackTime gives the new time; for example,
                // 0.25 of 60 s is 15 s.
                playbackTimer = (replaySlider.value) * playbackSnapShot.playbackTime;
            }
        }
        else
        {
            carDynamics.stopWheelRotation = false;
            AudioListener.pause = false;
            playbackTimer += Time.deltaTime;
        }

        // Clamping lets the end check below match playbackTime exactly.
        playbackTimer = Mathf.Clamp(playbackTimer, 0f, playbackSnapShot.playbackTime);

        // Progress adds startPlaybackShift to both the time and the length, so a shift starts
        // playback partway in: with shift 10, playbackTime 60 and timer 0, progress is 10 / 70 ≈
        // 0.143; with no shift and timer 30, progress is 0.5.
        float globalProgress = (playbackTimer + playbackSnapShot.startPlaybackShift) / (playbackSnapShot.playbackTime + playbackSnapShot.startPlaybackShift);
        // Progress maps onto sample indexes 0 to count - 1. For example, progress 0.5 over 301
        // samples gives 150, while over 300 samples it gives 149.5, that is, index 149 with
        // interpolator 0.5.
        float globalIndex = globalProgress * (playbackSnapShot.snapShotsCount - 1);
        playbackIndex = (int)(globalIndex);

        interpolator = globalIndex - playbackIndex;

        if (slerp == true)
        {
            UpdatePositions(playbackIndex, interpolator);
        }
        else
        {
            UpdatePositionsNoInterpolation(playbackIndex);
        }

        // The slider is driven back from progress, including while it is pressed.
        if (replaySlider)
        {
            replaySlider.value = globalProgress;
        }

        // At the end, a looping replay rewinds and any other replay stops; while the slider is
        // held, reaching the end does not stop playback.
        if (playbackTimer == playbackSnapShot.playbackTime && isReplaySliderPressed == false)
        {
            if (loopPlayback)
            {
                playbackIndex = 0;
                playbackTimer = 0f;
            }
            else
            {
                isPlaying = false;
            }
        }
    }

    /// <summary>
    /// Interpolated pose: position comes through GetCubicHermiteSpline, rotation by Slerp, and
    /// wheel values by Lerp between playbackIndex and the next sample; full replay also restores
    /// wheel materials, sound values, and drivetrain and rigidbody state.
    /// </summary>
    private void UpdatePositions(int playbackIndex, float interpolator)
    {
        //Base
        int nextIndex = 1;
        // On the last sample, the next index is that same sample, so nothing reads past the end of
        // the lists.
        if (playbackIndex == playbackSnapShot.snapShotsCount - 1)
            nextIndex = 0;

        playbackTransform.position = GetCubicHermiteSpline(playbackIndex, interpolator, 1);
        playbackTransform.rotation = Quaternion.Slerp(playbackSnapShot.bodyRotations[playbackIndex], playbackSnapShot.bodyRotations[playbackIndex + nextIndex], interpolator);

        for (int i = 0; i < carDynamics.axles.allWheels.Length; i++)
        {
            playbackWheels[i].compression = Mathf.Lerp(playbackSnapShot.wheelValues[i][playbackIndex].compression, playbackSnapShot.wheelValues[i][playbackIndex + nextIndex].compression, interpolator);
            playbackWheels[i].angularVelocity = Mathf.Lerp(playbackSnapShot.wheelValues[i][playbackIndex].angularVelocity, playbackSnapShot.wheelValues[i][playbackIndex + nextIndex].angularVelocity, interpolator);
            playbackWheels[i].steering = Mathf.Lerp(playbackSnapShot.wheelValues[i][playbackIndex].steering, playbackSnapShot.wheelValues[i][playbackIndex + nextIndex].steering, interpolator);
            playbackWheels[i].dynamicCamber = Mathf.Lerp(playbackSnapShot.wheelValues[i][playbackIndex].dynamicCamber, playbackSnapShot.wheelValues[i][playbackIndex + nextIndex].dynamicCamber, interpolator);

            if (isGhostMode == false)
            {
                //v1.4
                playbackWheels[i].materialIndex = playbackSnapShot.wheelValues[i][playbackIndex].materialIndex;
                // The material index is discrete, so it comes from the lower sample only and
                // selects a physic material from carDynamics.
                playbackWheels[i].SetMyPhysicMaterial(carDynamics.physicMaterials[playbackWheels[i].materialIndex]);

                //Compability with old replays
                if (isNewVersion == true)
                {
                    // isNewVersion reflects the file format that LoadPlaybackData found: squeal is
                    // replayed for V2 files, slipVelo and slipVeloSmoke for older ones.
                    playbackWheels[i].squeal = Mathf.Lerp(playbackSnapShot.wheelValues[i][playbackIndex].squeal, playbackSnapShot.wheelValues[i][playbackIndex + nextIndex].squeal, interpolator);
                }
                else
                {
                    playbackWheels[i].slipVelo = Mathf.Lerp(playbackSnapShot.wheelValues[i][playbackIndex].slipVelo, playbackSnapShot.wheelValues[i][playbackIndex + nextIndex].slipVelo, interpolator);
                    playbackWheels[i].slipVeloSmoke = Mathf.Lerp(playbackSnapShot.wheelValues[i][playbackIndex].slipVeloSmoke, playbackSnapShot.wheelValues[i][playbackIndex + nextIndex].slipVeloSmoke, interpolator);
                }

                //v1.3
                playbackWheels[i].skidmarks = raceManager.physicMaterials[0].skidmarks;

                // Contact point one radius below the wheel model along groundNormal.
                playbackWheels[i].hitDownPoint = playbackWheels[i].model.transform.position - playbackWheels[i].groundNormal * playbackWheels[i].radius;
            }
        }

        //Ghost mode ends here
        if (isGhostMode)
        {
            // Ghost playback stops here and leaves the player's drivetrain and rigidbody
            // untouched.
            return;
        }

        drivetrain.rpm = Mathf.Lerp(playbackSnapShot.carValues[playbackIndex].rpm, playbackSnapShot.carValues[playbackIndex + nextIndex].rpm, interpolator);
        drivetrain.throttle = Mathf.Lerp(playbackSnapShot.carValues[playbackIndex].throttle, playbackSnapShot.carValues[playbackIndex + nextIndex].throttle, interpolator);
        drivetrain.currentTurboPressure = Mathf.Lerp(playbackSnapShot.carValues[playbackIndex].currentTurboPressure, playbackSnapShot.carValues[playbackIndex + nextIndex].currentTurboPressure, interpolator);
        drivetrain.blowOff = Mathf.Lerp(playbackSnapShot.carValues[playbackIndex].blowOff, playbackSnapShot.carValues[playbackIndex + nextIndex].blowOff, interpolator);
        // Gear and brake come from the lower sample without blending.
        drivetrain.gear = playbackSnapShot.carValues[playbackIndex].gear;
        carDynamics.carController.brake = playbackSnapShot.carValues[playbackIndex].brake;

        // Velocities are interpolated along the same spline as position and written to the
        // player's rigidbody, while its pose is also set directly.
        rigidbody.velocity = GetCubicHermiteSpline(playbackIndex, interpolator, 2);
        rigidbody.angularVelocity = GetCubicHermiteSpline(playbackIndex, interpolator, 3);
    }

    /// <summary>
    /// Catmull-Rom interpolation through four consecutive samples of the field chosen by indexObj:
    /// 1 for body position, 2 for velocity, 3 for angular velocity, and any other value gives
    /// Vector3.zero. The curve passes through samples playbackIndex and playbackIndex + 1 as
    /// interpolator goes from 0 to 1.
    /// </summary>
    private Vector3 GetCubicHermiteSpline(int playbackIndex, float interpolator, int indexObj)
    {
        if (playbackIndex < 0)
        {
            playbackIndex = 0;
        }

        // Neighbour indexes are clamped to the list ends by repeating the edge sample: with 5
        // samples, index 0 uses {0, 0, 1, 2} and index 4 uses {3, 4, 4, 4}.
        int[] indexes = new int[4]
        {
            playbackIndex - 1 >= 0 ? playbackIndex - 1 : 0,
            playbackIndex,
            playbackIndex + 1 < playbackSnapShot.snapShotsCount ? playbackIndex + 1 : playbackIndex,
            0
        };
        indexes[3] = playbackIndex + 2 < playbackSnapShot.snapShotsCount ? playbackIndex + 2 : indexes[2];

        Vector3 v1 = Vector3.zero;
        Vector3 v2 = Vector3.zero;
        Vector3 v3 = Vector3.zero;
        Vector3 v4 = Vector3.zero;


        if (indexObj == 1)
        {
            v1 = playbackSnapShot.bodyPositions[indexes[0]];
            v2 = playbackSnapShot.bodyPositions[indexes[1]];
            v3 = playbackSnapShot.bodyPositions[indexes[2]];
            v4 = playbackSnapShot.bodyPositions[indexes[3]];
        }
        else if (indexObj == 2)
        {
            v1 = playbackSnapShot.carValues[indexes[0]].velocity;
            v2 = playbackSnapShot.carValues[indexes[1]].velocity;
            v3 = playbackSnapShot.carValues[indexes[2]].velocity;
            v4 = playbackSnapShot.carValues[indexes[3]].velocity;
        }
        else if (indexObj == 3)
        {
            v1 = playbackSnapShot.carValues[indexes[0]].angularVelocity;
            v2 = playbackSnapShot.carValues[indexes[1]].angularVelocity;
            v3 = playbackSnapShot.carValues[indexes[2]].angularVelocity;
            v4 = playbackSnapShot.carValues[indexes[3]].angularVelocity;
        }



        float interpolator2 = interpolator * interpolator;
        float interpolator3 = interpolator2 * interpolator;

        // Basis weights, halved below: at interpolator 0 they are (0, 2, 0, 0) and the result is
        // v2; at 1 they are (0, 0, 2, 0) and the result is v3; at 0.5 they are (-0.125, 1.125,
        // 1.125, -0.125).
        Vector4 t = new Vector4(-interpolator3 + 2f * interpolator2 - interpolator, 3f * interpolator3 - 5f * interpolator2 + 2f, -3f * interpolator3 + 4f * interpolator2 + interpolator, interpolator3 - interpolator2);

        Vector3 result = new Vector3(0.5f * (t.x * v1.x + t.y * v2.x + t.z * v3.x + t.w * v4.x),
                                     0.5f * (t.x * v1.y + t.y * v2.y + t.z * v3.y + t.w * v4.y),
                                     0.5f * (t.x * v1.z + t.y * v2.z + t.z * v3.z + t.w * v4.z));

        return result;
    }

    /// <summary>
    /// Unblended pose from a single sample: position, rotation and four wheel values, plus rpm and
    /// throttle in full replay; velocities, gear and materials are not restored here.
    /// </summary>
    private void UpdatePositionsNoInterpolation(int playbackIndex)
    {
        playbackTransform.position = playbackSnapShot.bodyPositions[playbackIndex];
        playbackTransform.rotation = playbackSnapShot.bodyRotations[playbackIndex];

        for (int i = 0; i < carDynamics.axles.allWheels.Length; i++)
        {
            playbackWheels[i].compression = playbackSnapShot.wheelValues[i][playbackIndex].compression;
            playbackWheels[i].angularVelocity = playbackSnapShot.wheelValues[i][playbackIndex].angularVelocity;
            playbackWheels[i].steering = playbackSnapShot.wheelValues[i][playbackIndex].steering;
            playbackWheels[i].dynamicCamber = playbackSnapShot.wheelValues[i][playbackIndex].dynamicCamber;
        }

        if (isGhostMode)
        {
            return;
        }

        drivetrain.rpm = playbackSnapShot.carValues[playbackIndex].rpm;
        drivetrain.throttle = playbackSnapShot.carValues[playbackIndex].throttle;
    }

    /// <summary>
    /// Loads a replay file into playbackSnapShot, preferring the V2 file over the plain one.
    /// Existing playback data is cleared first, so on any failure the playback data is left empty
    /// and fileLoaded is false.
    /// </summary>
    public void LoadPlaybackData(string fileName)
    {
        ClearPlaybackData();
        string filename = Application.persistentDataPath + "/" + fileName;
        string filenameNEW = Application.persistentDataPath + "/" + fileName + NEWVERSIONEXT;
        string fileToLoad = filename;
        fileLoaded = true;
        try
        {
            if (!File.Exists(filenameNEW))
            {
                if (!File.Exists(filename))
                {
                    Debug.LogWarning("ReplayManager: File \"" + filename + "\" does not exist");
                    fileLoaded = false;
                    // A missing file leaves isNewVersion true.
                    isNewVersion = true;
                    return;
                }
                isNewVersion = false;
                fileToLoad = filename;
            }
            else
            {
                isNewVersion = true;
                fileToLoad = filenameNEW;
            }

            using (StreamReader streamReader = new StreamReader(fileToLoad))
            {
                serializedObj = streamReader.ReadToEnd();
                // Deserialize replaces the whole playbackSnapShot object, including its per-wheel
                // lists.
                playbackSnapShot = SnapShot.Deserialize(serializedObj);
                // The recorded vehicle index decides, in the next InitReplayCar, whether a
                // different ghost car is spawned, so loading has to come before InitGhost.
                replayIndexC = playbackSnapShot.replayIndexC;
                Debug.Log("ReplayManager: File \"" + fileToLoad + "\" successfully loaded");
            }
        }
        catch (Exception e)
        {
            Debug.LogError("ReplayManager: Error while loading \"" + fileToLoad + "\" file: " + e.Message);
            fileLoaded = false;
            ClearPlaybackData();
        }
    }

    /// <summary>
    /// Writes playbackSnapShot, not the raw recording, to the V2 file name, replacing any existing
    /// file; a fresh recording needs CopyRecordDataToPlaybackData first. fileSaved becomes false if
    /// writing throws.
    /// </summary>
    public void SavePlaybackData(string fileName)
    {
        string filename = Application.persistentDataPath + "/" + fileName + NEWVERSIONEXT;
        fileSaved = true;
        try
        {
            using (StreamWriter streamWriter = new StreamWriter(filename, false))
            {
                serializedObj = SnapShot.Serialize(playbackSnapShot);
                streamWriter.Write(serializedObj);
                Debug.Log("ReplayManager: File \"" + filename + "\" successfully saved");
            }
        }
        catch (Exception e)
        {
            Debug.LogError("ReplayManager: Error while saving \"" + filename + "\" file: " + e.Message);
            fileSaved = false;
        }
    }
}
