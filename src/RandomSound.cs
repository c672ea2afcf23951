/*
 * Replays an AudioSource, by its GameObject name, through the audio manager after random delays
 * between m_DelayMin and m_DelayMax. When both transforms are set, Start also ties the sound's
 * volume to the distance between them.
 */
using UnityEngine;

public class RandomSound : MonoBehaviour
{
    public AudioSource m_AudioSource;
    
    public Transform m_SourceTransform;
    public Transform m_TargetTransform;
    public float m_DistanceMin;
    public float m_DistanceMax = 10.0f;
    
    public float m_DelayMin;
    public float m_DelayMax = 1.0f;
    
    float m_Timer;
    
    void Start()
    {
        if (null != m_SourceTransform && null != m_TargetTransform)
        {
            AudioManager.ms_Instance.FadeFromDistance (m_AudioSource.name, m_SourceTransform, 
                m_TargetTransform, m_DistanceMin, m_DistanceMax);
        }
        
        // Random.Range with floats returns a delay between the two bounds, inclusive.
        m_Timer = Random.Range (m_DelayMin, m_DelayMax);
    }

    void Update()
    {
        m_Timer -= Time.deltaTime;
        if (m_Timer <= 0.0f)
        {
            // PlaySound ignores the request while the clip is still playing, yet the timer
            // restarts anyway, so a delay shorter than the clip skips that play.
            AudioManager.ms_Instance.PlaySound (m_AudioSource.name);
            m_Timer = Random.Range (m_DelayMin, m_DelayMax);
        }
    }
}
