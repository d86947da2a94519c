/*
 * Plays race sound effects and a background music playlist. Start gives each assigned effect clip
 * its own child AudioSource through CreateAudioSource, and it sets up this object's AudioSource
 * for music when backgroundMusics has entries. Update keeps the music volume in step with the
 * stored settings. While audio is on, it calls PlayMusic whenever the track has stopped, and it
 * hides the track-name panel five seconds after a track starts. Tracks are loaded from Resources
 * by name, either in list order or at random without repeating the previous one, and the random
 * pick is kept in PersistentData.
 */
using UnityEngine;
using TMPro;
 
 
 public class RaceAudioManager : MonoBehaviour
 {
     public AudioClip raceCountDown;
     public AudioClip raceCheckPoint;
     public AudioClip raceStart;
     public AudioClip raceWon;
     public AudioClip raceLost;
     public AudioClip pointsEarned;
     public GameObject backgroundMusicPanel;
     public TMP_Text backgroundMusicText;
 
     public string[] backgroundMusics;
     public int musicIndex;
     public bool loopBackgroundMusic = false;
     public bool RandomizeBackgroundMusic = false;
     bool timerStarted = false;
     float timer = 0.0f;
     int randomIndex;
     int nextTrackIndex;
     int nextRandomIndex;
     ////////// Audio Clip Settings
 
     [HideInInspector] public AudioSource raceCountDownSource;
     public float raceCountDownVolume = 1f;
     public float raceCountDownPitch = 1f;
 
     [HideInInspector] public AudioSource raceCheckPointSource;
     public float raceCheckPointVolume = 1f;
     public float raceCheckPointPitch = 1f;
 
     [HideInInspector] public AudioSource raceStartSource;
     public float raceStartVolume = 1f;
     public float raceStartPitch = 1f;
 
     [HideInInspector] public AudioSource raceWonSource;
     public float raceWonVolume = 1f;
     public float raceWonPitch = 1f;
 
     [HideInInspector] public AudioSource raceLostSource;
     public float raceLostVolume = 1f;
     public float raceLostPitch = 1f;
 
     [HideInInspector] public AudioSource pointsEarnedSource;
     public float pointsEarnedVolume = 1f;
     public float pointsEarnedPitch = 1f;
     
     [HideInInspector] public AudioSource backgroundMusicSource;
     public float backgroundMusicVolume = 1f;
     
     //////////
 
     AudioSource CreateAudioSource(AudioClip clip, bool loop, bool playImmediately, float volume, float pitch, Vector3 position) {
         // Each source gets its own child object named after its clip, parented to this manager.
         GameObject newAudioSource = new GameObject(clip.name);
         newAudioSource.transform.parent = this.transform;
         newAudioSource.transform.localPosition = position;
         newAudioSource.transform.localRotation = Quaternion.identity;
         
         AudioSource source = newAudioSource.AddComponent(typeof(AudioSource)) as AudioSource;
         source.clip = clip;
         source.minDistance = 1f;
         // A spatial blend of 0 makes the sound fully 2D, so the given position does not change
         // what is heard.
         source.spatialBlend = 0f;
         source.volume = volume;
         source.pitch = pitch;
         source.playOnAwake = false;
         source.loop = loop;
         // Ignoring the listener volume leaves loudness set only by the volume passed in here.
         source.ignoreListenerVolume = true;
         
         if(playImmediately) {
             newAudioSource.GetComponent<AudioSource>().Play();
         }
         
         return newAudioSource.GetComponent<AudioSource>();
     }
 
     void Awake(){
 
         if(PersistentData.Instance){
             // Seeds the last random pick from persisted data, so the first random track differs
             // from the one chosen before.
             randomIndex = PersistentData.Instance.randomIndex;
         }
     }
     
     void OnEnable () {
 
     }
 
     void Start () {
         // Sources are created only for assigned clips and only if not already set, so a source
         // assigned elsewhere is kept.
         if(raceCountDown != null && raceCountDownSource == null) {
             raceCountDownSource = CreateAudioSource(raceCountDown, false, false, raceCountDownVolume, raceCountDownPitch, Vector3.zero);
         }
         if(raceCheckPoint != null && raceCheckPointSource == null) {
             raceCheckPointSource = CreateAudioSource(raceCheckPoint, false, false, raceCheckPointVolume, raceCheckPointPitch, Vector3.zero);
         }
         if(raceWon != null && raceWonSource == null) {
             raceWonSource = CreateAudioSource(raceWon, false, false, raceWonVolume, raceWonPitch, Vector3.zero);
         }
         if(raceLost != null && raceLostSource == null) {
             raceLostSource = CreateAudioSource(raceLost, false, false, raceLostVolume, raceLostPitch, Vector3.zero);
         }
         if(raceStart != null && raceStartSource == null) {
             raceStartSource = CreateAudioSource(raceStart, false, false, raceStartVolume, raceStartPitch, Vector3.zero);
         }
         if(pointsEarned != null && pointsEarnedSource == null) {
             pointsEarnedSource = CreateAudioSource(pointsEarned, false, false, pointsEarnedVolume, pointsEarnedPitch, Vector3.zero);
         }
         if(backgroundMusics.Length > 0) {
             // Music uses the AudioSource on this same GameObject, so one must be attached
             // whenever tracks are listed.
             backgroundMusicSource = GetComponent<AudioSource>();
             backgroundMusicSource.minDistance = 1f;
             backgroundMusicSource.spatialBlend = 0f;
             backgroundMusicSource.volume = PersistentData.Instance.musicVolume * backgroundMusicVolume * OptionsManager.Instance.volumeFactor;
             backgroundMusicSource.pitch = 1f;
             backgroundMusicSource.playOnAwake = false;
             backgroundMusicSource.loop = false;
             backgroundMusicSource.ignoreListenerVolume = true;
         } 
     }
 
     void PlayMusic(){
         
         if(RandomizeBackgroundMusic) {
         
             nextRandomIndex = randomIndex;
             // With one track no different index exists, and without this guard the loop would
             // never end. With 3 tracks and a last pick of 1, it keeps drawing until it gets 0 or
             // 2.
             if(backgroundMusics.Length > 1) {
                 while(nextRandomIndex == randomIndex) {
                     nextRandomIndex = Random.Range(0, backgroundMusics.Length);
                 }
             }
             randomIndex = nextRandomIndex;
             PersistentData.Instance.randomIndex = randomIndex;
             musicIndex = randomIndex;
         } else {
             // Without randomizing, nextTrackIndex walks the list in order and is advanced after every play.
             musicIndex = nextTrackIndex;
         }
 
         backgroundMusicSource.clip = Resources.Load(backgroundMusics[musicIndex]) as AudioClip;
         // Frees clips that nothing references any more, such as the track that was just replaced.
         Resources.UnloadUnusedAssets();
         if(backgroundMusicPanel != null) {
             backgroundMusicPanel.SetActive(true);
             // Underscores in the resource name are shown as spaces on the panel.
             backgroundMusicText.text = backgroundMusicSource.clip.name.Replace("_", " ");
             timer = 0;
             timerStarted = true;
         }
         backgroundMusicSource.Play();
         // In random mode this only counts plays, so after backgroundMusics.Length tracks the
         // music stops unless looping resets the count.
         nextTrackIndex++;
     }
 
     void Update () {
 
         if(backgroundMusicSource != null && !AudioListener.pause) {
             // The volume is recomputed every frame, so changes to the settings apply right away.
             backgroundMusicSource.volume = PersistentData.Instance.musicVolume * backgroundMusicVolume * OptionsManager.Instance.volumeFactor;
             
             if(PersistentData.Instance.isAudioOn){
                if(timerStarted) {
                 timer += Time.deltaTime;
                 if(timer >= 5.0f) {
                     if(backgroundMusicPanel != null) {
                         backgroundMusicPanel.SetActive(false);
                     }
                     timerStarted = false;
                 }
             }
 
                 if(!backgroundMusicSource.isPlaying){
                     
                     // When every track has played and looping is off, the music stays silent.
                     if(nextTrackIndex == backgroundMusics.Length){
                         if(loopBackgroundMusic ==  true){
                             // On reaching the end with looping, the playlist starts again from
                             // the first track.
                             nextTrackIndex = 0;
                             PlayMusic();
                         }
                         
                     }else{
                         
                         PlayMusic();
                     }
                 }
 
             }else{
                 // Turning audio off stops the track and hides the panel. nextTrackIndex is left
                 // alone, so turning audio back on continues with the next track.
                 if(backgroundMusicSource.isPlaying){
                     backgroundMusicSource.Stop();
                 }
                if(backgroundMusicPanel != null) {
                    backgroundMusicPanel.SetActive(false);
                }
             }
         }
     }
 }
