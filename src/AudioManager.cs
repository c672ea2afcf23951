/*
 * Plays, stops and fades the AudioSources found under this object, addressing each by its
 * GameObject name through a table built once in Awake. Other components reach it through the
 * static instance. They can start sounds directly, start one sound per tag so that a new one
 * replaces or cross-fades the previous holder of that tag, fade by time or by distance between two
 * transforms, and chain sounds into endless rings. Public calls only queue fade, distance and loop
 * records in lists. Update advances those records each frame and writes the volumes, so a queued
 * record overrides any volume set by other calls. The m_FadingIn and m_FadingOut flags on each
 * source record track whether the source has an entry in the fade lists, and the Remove helpers
 * clear an entry and its flag together.
 */
using System.Collections;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the instance that woke last, and null before any has woken. Other components
    /// reach the manager only through this field.
    /// </summary>
    public static AudioManager ms_Instance;
    public bool m_EnableDebugLog;
    
    /// <summary>
    /// Maps a child GameObject name to its AudioSourceInfo. The Hashtable indexer returns null for
    /// a missing key, so every public call quietly ignores an unknown name.
    /// </summary>
    Hashtable m_SoundTable = new Hashtable();
    /// <summary>
    /// Maps a tag to the source that last claimed it in PlaySoundWithTag. StopSoundWithTag sets the
    /// entry to null rather than removing the key.
    /// </summary>
    Hashtable m_SoundTagTable = new Hashtable();
    /// <summary>
    /// FadeInfo records still in progress. Update walks these lists each frame and removes a fade
    /// once it finishes.
    /// </summary>
    ArrayList m_FadeOut = new ArrayList();
    ArrayList m_FadeIn = new ArrayList();
    /// <summary>
    /// Distance records are never removed from this list, so each one keeps setting its source's
    /// volume every frame.
    /// </summary>
    ArrayList m_FadeDist = new ArrayList();
    /// <summary>
    /// Holds only the first node of each loop ring, since that node carries the ring's tag and its
    /// current position.
    /// </summary>
    ArrayList m_Loops = new ArrayList();
    
    /// <summary>
    /// Per-source state shared by direct play, tags, fades, distance fades and loops.
    /// </summary>
    class AudioSourceInfo
    {
        public AudioSource m_AudioSource;
        /// <summary>
        /// Volume read in Awake. Every fade, distance ratio and volume factor scales from it, and a
        /// finished fade-out restores it.
        /// </summary>
        public float m_StartVolume;
        public bool m_FadingIn;
        public bool m_FadingOut;
        
        public AudioSourceInfo(AudioSource audioSource)
        {
            m_AudioSource = audioSource;
            m_StartVolume = audioSource.volume;
        }
    }
    
    class FadeInfo
    {
        public AudioSourceInfo m_AudioSourceInfo;
        public float m_FadeCurrent;
        /// <summary>
        /// Progress per second, equal to one over the fade time. A 0.5 s fade gives 2, so it
        /// completes in about 0.5 s at any frame rate.
        /// </summary>
        public float m_FadeSpeed;
    }
    
    class DistFadeInfo
    {
        public AudioSourceInfo m_AudioSourceInfo;
        public Transform m_TransformSource;
        public Transform m_TransformTarget;
        /// <summary>
        /// At or below m_DistMin the source plays at its full start volume; at or above m_DistMax
        /// it is silent.
        /// </summary>
        public float m_DistMin;
        public float m_DistMax;
    }
    
    class LoopInfo
    {
        public AudioSourceInfo m_AudioSourceInfo;
        /// <summary>
        /// Playback time of this node's source, in seconds, at which the next node in the ring is
        /// started.
        /// </summary>
        public float m_NextTime;
        public LoopInfo m_NextInLoop;
        /// <summary>
        /// Read and advanced only on the first node; it names the node whose source currently
        /// drives the ring.
        /// </summary>
        public LoopInfo m_Current;
        /// <summary>
        /// Tag of the ring, set only on the first node and matched by StopLoopSounds.
        /// </summary>
        public string m_Name;
    }
    
    void Awake()
    {
        ms_Instance = this;
        // Sources are gathered once, so AudioSources added later are never in the table.
        // Hashtable.Add throws if two sources share a GameObject name.
        AudioSource[] sources = GetComponentsInChildren<AudioSource>();
        foreach(AudioSource source in sources)
        {
            m_SoundTable.Add(source.gameObject.name, new AudioSourceInfo(source));
        }
    }
    
    public void PlaySound(string name)
    {
        AudioSourceInfo audioSourceInfo = m_SoundTable[name] as AudioSourceInfo;
        if (null != audioSourceInfo)
        {
            AudioSource audioSource = audioSourceInfo.m_AudioSource;
            // A sound that is already playing or fading in is not restarted, so repeated calls do
            // not cut it off.
            if (false == audioSource.isPlaying && false == audioSourceInfo.m_FadingIn)
            {
                if (m_EnableDebugLog)
                    Debug.LogFormat("[AudioManager] Starting '{0}'", name);
                audioSource.Play();
            }
        }
    }
    
    /// <summary>
    /// A tag holds at most one sound. A positive crossFadeTime fades the old holder out while the
    /// new one fades in over the same time; otherwise the old one stops at once. Asking for the
    /// sound that already holds the tag does nothing, even if that sound has ended.
    /// </summary>
    public void PlaySoundWithTag(string name, string tag, float crossFadeTime = -1)
    {
        AudioSourceInfo audioSourceInfo = m_SoundTable[name] as AudioSourceInfo;
        if (null != audioSourceInfo)
        {
            // look for currently started sound with the same tag
            AudioSource audioSource = audioSourceInfo.m_AudioSource;
            AudioSourceInfo currentInfo = m_SoundTagTable[tag] as AudioSourceInfo;
            if (null == currentInfo)
            {
                // no other sound with the same tag, simply add a new one
                m_SoundTagTable[tag] = audioSourceInfo;
                if (m_EnableDebugLog)
                    Debug.LogFormat("[AudioManager] Starting tag '{0}': '{1}'", tag, name);
                audioSource.Play();
            }
            else if (currentInfo != audioSourceInfo)
            {
                // stop old sound
                AudioSource currentAudioSource = currentInfo.m_AudioSource;
                m_SoundTagTable[tag] = audioSourceInfo;
                // Unity object test: a destroyed source reads false, so it is only replaced in the
                // table and nothing is stopped or faded.
                if (currentAudioSource)
                {
                    if (crossFadeTime > 0.0f)
                    {
                        // setup fade out for current sound
                        FadeInfo fadeInfo = new FadeInfo();
                        fadeInfo.m_AudioSourceInfo = currentInfo;
                        fadeInfo.m_FadeCurrent = 1.0f;
                        // Example: a crossFadeTime of 2 gives a speed of 0.5 per second, so the
                        // fade-out and the fade-in both finish about two seconds later.
                        fadeInfo.m_FadeSpeed = 1.0f / crossFadeTime;
                        currentInfo.m_FadingOut = true;
                        m_FadeOut.Add(fadeInfo);
                    }
                    else
                    {
                        currentAudioSource.Stop();
                    }
                }
                
                // start new sound, ending a fade-out left from an earlier switch
                RemoveFromFadeOut (audioSourceInfo);
                // The new sound may still have a fade-out left from an earlier switch away from
                // it. Clearing that entry first keeps Update from stopping the sound again midway
                // through its fade-in.
                if (crossFadeTime > 0.0f)
                {
                    // setup fade in for new sound
                    FadeInfo fadeInfo = new FadeInfo();
                    fadeInfo.m_AudioSourceInfo = audioSourceInfo;
                    fadeInfo.m_FadeCurrent = 0.0f;
                    fadeInfo.m_FadeSpeed = 1.0f / crossFadeTime;
                    // The volume is zeroed before Play, so the first frame is not heard at full
                    // volume before Update starts raising it.
                    audioSource.volume = 0.0f;
                    audioSourceInfo.m_FadingIn = true;
                    m_FadeIn.Add (fadeInfo);
                }
                if (m_EnableDebugLog)
                {
                    if (crossFadeTime > 0.0f)
                    {
                        Debug.LogFormat("[AudioManager] Starting tag '{0}: '{1}' - cross-fading  with '{2}' ({3})", 
                            tag, name, currentAudioSource ? currentAudioSource.name : "[null]", crossFadeTime);
                    }
                    else
                    {
                        Debug.LogFormat("[AudioManager] Starting tag '{0}: '{1}' - replacing '{2}'", 
                            tag, name, currentAudioSource ? currentAudioSource.name : "[null]");
                    }
                }
                // Play restarts the clip from its beginning, even when the source was still
                // sounding from an earlier fade-out.
                audioSource.Play();
            }
        }
    }
    
    public void StopSound(string name)
    {
        AudioSourceInfo audioSourceInfo = m_SoundTable[name] as AudioSourceInfo;
        if (null != audioSourceInfo)
        {
            AudioSource audioSource = audioSourceInfo.m_AudioSource;
            // A sound that is fading in counts as playing. Both of its fade entries are removed,
            // so Update no longer touches its volume after the stop.
            if (false != audioSource.isPlaying || false != audioSourceInfo.m_FadingIn)
            {
                RemoveFromFadeIn (audioSourceInfo);
                RemoveFromFadeOut (audioSourceInfo);
                if (m_EnableDebugLog)
                    Debug.LogFormat("[AudioManager] Stopping '{0}'", name);
                audioSource.Stop();
            }
        }
    }
    
    public void StopSoundWithTag(string tag)
    {
        AudioSourceInfo audioSourceInfo = m_SoundTagTable[tag] as AudioSourceInfo;
        if (null != audioSourceInfo)
        {
            AudioSource audioSource = audioSourceInfo.m_AudioSource;
            if (false != audioSource.isPlaying || false != audioSourceInfo.m_FadingIn)
            {
                RemoveFromFadeIn (audioSourceInfo);
                RemoveFromFadeOut (audioSourceInfo);
                if (m_EnableDebugLog)
                    Debug.LogFormat("[AudioManager] Stopping tag '{0}': '{1}'", 
                        tag, audioSource.name);
                audioSource.Stop();
            }
            // The tag is released even if its sound had already ended. IsPlayingWithTag then
            // reports false, and the next PlaySoundWithTag starts plainly instead of cross-fading.
            m_SoundTagTable[tag] = null;
        }
    }
    
    public void FadeIn(string name, float time)
    {
        AudioSourceInfo audioSourceInfo = m_SoundTable[name] as AudioSourceInfo;
        if (null != audioSourceInfo)
        {
            AudioSource audioSource = audioSourceInfo.m_AudioSource;
            // A sound that is already running is stopped first, so the fade always starts from
            // silence at the start of the clip.
            if (false != audioSource.isPlaying || false != audioSourceInfo.m_FadingIn)
            {
                RemoveFromFadeIn (audioSourceInfo);
                RemoveFromFadeOut (audioSourceInfo);
                audioSource.Stop();
            }
            
            // With zero or a negative time, no fade is queued and the sound plays at whatever
            // volume the source currently has.
            if (time > 0.0f)
            {
                FadeInfo fadeInfo = new FadeInfo();
                fadeInfo.m_AudioSourceInfo = audioSourceInfo;
                fadeInfo.m_FadeCurrent = 0.0f;
                fadeInfo.m_FadeSpeed = 1.0f / time;
                audioSource.volume = 0.0f;
                audioSourceInfo.m_FadingIn = true;
                m_FadeIn.Add(fadeInfo);
            }
            if (m_EnableDebugLog)
                Debug.LogFormat("[AudioManager] Starting '{0}' - fade in ({1})", name, time);
            audioSource.Play();
        }
    }
    
    public void FadeOut(string name, float time)
    {
        AudioSourceInfo audioSourceInfo = m_SoundTable[name] as AudioSourceInfo;
        if (null != audioSourceInfo)
        {
            // Only a sound that is playing or fading in gets a fade-out, and any earlier fade-out
            // entry for it is replaced.
            if (false != audioSourceInfo.m_AudioSource.isPlaying || false != audioSourceInfo.m_FadingIn)
            {
                RemoveFromFadeOut (audioSourceInfo);
                if (time > 0.0f)
                {
                    FadeInfo fadeInfo = new FadeInfo();
                    fadeInfo.m_AudioSourceInfo = audioSourceInfo;
                    fadeInfo.m_FadeCurrent = 1.0f;
                    fadeInfo.m_FadeSpeed = 1.0f / time;
                    // If the source is still fading in, Update pauses this fade-out at full
                    // progress until the fade-in completes, and only then lowers the volume.
                    audioSourceInfo.m_FadingOut = true;
                    m_FadeOut.Add(fadeInfo);
                    if (m_EnableDebugLog)
                        Debug.LogFormat("[AudioManager] Stopping '{0}' - fade out ({1})", name, time);
                }
            }
        }
    }
    
    /// <summary>
    /// Each call adds another record, and the record lasts as long as the manager. If one source
    /// has two records, the later one in the list sets the volume each frame.
    /// </summary>
    public void FadeFromDistance(string name, Transform source, Transform target, float distMin, float distMax)
    {
        AudioSourceInfo audioSourceInfo = m_SoundTable[name] as AudioSourceInfo;
        if (null != audioSourceInfo)
        {
            DistFadeInfo distFadeInfo = new DistFadeInfo();
            distFadeInfo.m_AudioSourceInfo = audioSourceInfo;
            distFadeInfo.m_TransformSource = source;
            distFadeInfo.m_TransformTarget = target;
            distFadeInfo.m_DistMin = distMin;
            distFadeInfo.m_DistMax = distMax;
            m_FadeDist.Add(distFadeInfo);
            if (m_EnableDebugLog)
                Debug.LogFormat("[AudioManager] Distance fade '{0}' - '{1}'/'{2}'",
                    name, source.name, target.name);
        }
    }
    
    /// <summary>
    /// Builds a ring of the named sounds, skips unknown names, and starts the first sound. times[i]
    /// belongs to names[i], so times needs at least as many entries as names. Example: names {A, B}
    /// with times {3, 5} plays A, starts B when A reaches 3 s or ends, then starts A again when B
    /// reaches 5 s.
    /// </summary>
    public void LoopSounds(string tag, string[] names, float[] times)
    {
        LoopInfo first = null;
        LoopInfo last = null;
        for (int i = 0; i < names.Length; ++i)
        {
            string name = names[i];
            AudioSourceInfo audioSourceInfo = m_SoundTable[name] as AudioSourceInfo;
            if (null != audioSourceInfo)
            {
                LoopInfo loopInfo = new LoopInfo();
                loopInfo.m_AudioSourceInfo = audioSourceInfo;
                loopInfo.m_NextTime = times[i];
                if (null != last)
                    last.m_NextInLoop = loopInfo;
                if (null == first)
                {
                    first = loopInfo;
                    first.m_Current = first;
                    first.m_Name = tag;
                }
                last = loopInfo;
            }
        }
        if (null != first)
        {
            // Closes the ring. With only one known name, the node points to itself and replays
            // once it reaches its own time.
            last.m_NextInLoop = first;
            m_Loops.Add (first);
            first.m_AudioSourceInfo.m_AudioSource.Play();
        }
    }
    
    /// <summary>
    /// Removes only the first ring with this tag from Update's list. No source is stopped here, so
    /// a sound that is already playing runs to its end.
    /// </summary>
    public void StopLoopSounds(string tag)
    {
        for (int i = 0; i < m_Loops.Count; ++i)
        {
            LoopInfo loopInfo = m_Loops[i] as LoopInfo;
            if (loopInfo.m_Name == tag)
            {
                m_Loops.RemoveAt (i);
                break;
            }
        }
    }
    
    /// <summary>
    /// Scales the volume captured in Awake; for example, a value of 0.5 with a start volume of 0.8
    /// gives 0.4. A fade or distance record on the same source overwrites this on the next Update.
    /// </summary>
    public void SetVolumeFactor (string name, float value)
    {
        AudioSourceInfo audioSourceInfo = m_SoundTable[name] as AudioSourceInfo;
        if (null != audioSourceInfo)
        {
            AudioSource audioSource = audioSourceInfo.m_AudioSource;
            audioSource.volume = value * audioSourceInfo.m_StartVolume;
        }
    }
    
    public void SetPitch (string name, float value)
    {
        AudioSourceInfo audioSourceInfo = m_SoundTable[name] as AudioSourceInfo;
        if (null != audioSourceInfo)
        {
            AudioSource audioSource = audioSourceInfo.m_AudioSource;
            audioSource.pitch = value;
        }
    }
    
    public void SetStereoPan (string name, float value)
    {
        AudioSourceInfo audioSourceInfo = m_SoundTable[name] as AudioSourceInfo;
        if (null != audioSourceInfo)
        {
            AudioSource audioSource = audioSourceInfo.m_AudioSource;
            audioSource.panStereo = value;
        }
    }

    public bool IsPlaying(string name)
    {
        AudioSourceInfo audioSourceInfo = m_SoundTable[name] as AudioSourceInfo;
        if (null != audioSourceInfo)
        {
            // A sound that is fading in counts as playing, matching what PlaySound and StopSound
            // test.
            return (audioSourceInfo.m_FadingIn || audioSourceInfo.m_AudioSource.isPlaying);
        }
        return false;
    }

    public bool IsPlayingWithTag(string tag)
    {
        AudioSourceInfo audioSourceInfo = m_SoundTagTable[tag] as AudioSourceInfo;
        if (null != audioSourceInfo)
        {
            return (audioSourceInfo.m_FadingIn || audioSourceInfo.m_AudioSource.isPlaying);
        }
        return false;
    }

    /// <summary>
    /// Processes fade-ins first, then fade-outs, distance records and loops. When a source is in
    /// several lists, the volume written by the later step is the one that stands for the frame.
    /// </summary>
    void Update()
    {
        // fades in progress
        for (int i = 0; i < m_FadeIn.Count; )
        {
            FadeInfo fadeInfo = m_FadeIn[i] as FadeInfo;
            AudioSourceInfo audioSourceInfo = fadeInfo.m_AudioSourceInfo;
            AudioSource audioSource = audioSourceInfo.m_AudioSource;
            // Example: with a speed of 0.5 and a 20 ms frame, progress rises by 0.01. Once
            // progress passes 1, the volume is capped at the start volume.
            fadeInfo.m_FadeCurrent += fadeInfo.m_FadeSpeed * Time.deltaTime;
            audioSource.volume = audioSourceInfo.m_StartVolume * Mathf.Min (1.0f, fadeInfo.m_FadeCurrent);
            // The index advances only when nothing was removed, because RemoveAt shifts the next
            // entry into slot i.
            if (fadeInfo.m_FadeCurrent >= 1.0f)
            {
                // completely faded-in
                m_FadeIn.RemoveAt(i);
                audioSourceInfo.m_FadingIn = false;
            }
            else
                ++i;
        }
        
        for (int i = 0; i < m_FadeOut.Count; )
        {
            FadeInfo fadeInfo = m_FadeOut[i] as FadeInfo;
            AudioSourceInfo audioSourceInfo = fadeInfo.m_AudioSourceInfo;
            // A fade-out on a source that is still fading in is skipped, and keeps its progress,
            // until the fade-in has ended.
            if (audioSourceInfo.m_FadingIn)
                ++i;
            else
            {
                AudioSource audioSource = audioSourceInfo.m_AudioSource;
                fadeInfo.m_FadeCurrent -= fadeInfo.m_FadeSpeed * Time.deltaTime;
                audioSource.volume = audioSourceInfo.m_StartVolume * Mathf.Max (0.0f, fadeInfo.m_FadeCurrent);
                if (fadeInfo.m_FadeCurrent <= 0.0f)
                {
                    // completely faded-out
                    audioSource.Stop();
                    // The stopped source gets its start volume back, so a later Play is heard at
                    // full level.
                    audioSource.volume = audioSourceInfo.m_StartVolume;
                    m_FadeOut.RemoveAt(i);
                    audioSourceInfo.m_FadingOut = false;
                }
                else
                    ++i;
            }
        }
        
        // distance fades
        for (int i = 0; i < m_FadeDist.Count; ++i)
        {
            DistFadeInfo distFadeInfo = m_FadeDist[i] as DistFadeInfo;
            AudioSourceInfo audioSourceInfo = distFadeInfo.m_AudioSourceInfo;
            
            float distance = Vector3.Distance(distFadeInfo.m_TransformSource.position, 
                distFadeInfo.m_TransformTarget.position);
            // Example: with a minimum of 2 and a maximum of 10, a distance of 6 gives a ratio of
            // 0.5 and half the start volume. Distances of 1 and 12 clamp to full volume and to
            // silence.
            float distRatio = (distance - distFadeInfo.m_DistMin) / (distFadeInfo.m_DistMax - distFadeInfo.m_DistMin);
            float volumeRatio = 1.0f - Mathf.Clamp01 (distRatio);

            AudioSource audioSource = audioSourceInfo.m_AudioSource;
            audioSource.volume = audioSourceInfo.m_StartVolume * volumeRatio;
        }
        
        // loops
        for (int i = 0; i < m_Loops.Count; ++i)
        {
            LoopInfo loopInfo = m_Loops[i] as LoopInfo;
            LoopInfo currentLoop = loopInfo.m_Current;
            // The next sound starts when the current one reaches its cue time or stops playing.
            // The current source is not stopped here, so the rest of it can overlap the next
            // sound.
            if (false == currentLoop.m_AudioSourceInfo.m_AudioSource.isPlaying ||
                currentLoop.m_AudioSourceInfo.m_AudioSource.time >= currentLoop.m_NextTime)
            {
                loopInfo.m_Current = currentLoop.m_NextInLoop;
                loopInfo.m_Current.m_AudioSourceInfo.m_AudioSource.Play();
            }
        }
    }
    
    /// <summary>
    /// Removes the entry only when the flag says one exists, and clears the flag together with it.
    /// </summary>
    void RemoveFromFadeIn(AudioSourceInfo audioSourceInfo)
    {
        if (audioSourceInfo.m_FadingIn)
        {
            RemoveFromFadeList (audioSourceInfo, m_FadeIn);
            audioSourceInfo.m_FadingIn = false;
        }
    }
    
    void RemoveFromFadeOut(AudioSourceInfo audioSourceInfo)
    {
        if (audioSourceInfo.m_FadingOut)
        {
            RemoveFromFadeList (audioSourceInfo, m_FadeOut);
            audioSourceInfo.m_FadingOut = false;
        }
    }
    
    /// <summary>
    /// Removes only the first entry found for this source and leaves the flags to its callers.
    /// </summary>
    void RemoveFromFadeList(AudioSourceInfo audioSourceInfo, ArrayList fadeList)
    {
        for (int i = 0; i < fadeList.Count; ++i)
        {
            FadeInfo fadeInfo = fadeList[i] as FadeInfo;
            if (fadeInfo.m_AudioSourceInfo == audioSourceInfo)
            {
                fadeList.RemoveAt (i);
                break;
            }
        }
    }
}
