/*
 * Plays footstep sounds that alternate between two names while m_SpeedCoeff is positive, stepping
 * faster as the coefficient rises. Update starts the step coroutine when the coefficient goes
 * above zero and stops it when the coefficient falls back.
 */
using System.Collections;
using UnityEngine;

public class CharacterSteps : MonoBehaviour
{
    [System.NonSerialized]
    public float m_SpeedCoeff;
    const float m_WaitTimeMin = 0.2f;
    const float m_WaitTimeMax = 0.5f;
    bool m_Playing;
    
    void Update()
    {
        if (m_SpeedCoeff > 0.0f)
        {
            if (false == m_Playing)
            {
                m_Playing = true;
                StartCoroutine (StepsUpdate());
            }
        }
        else if (m_Playing)
        {
            m_Playing = false;
            StopAllCoroutines();
        }
    }
    
    IEnumerator StepsUpdate()
    {
        int stepIndex = 1;
        for (;;)
        {
            // Recomputed before every step. A coefficient of 1 or more waits 0.2 s, and 0.5 waits
            // 0.35 s.
            float waitTime = Mathf.Lerp (m_WaitTimeMin, m_WaitTimeMax, 1.0f - Mathf.Clamp01 (m_SpeedCoeff));
            yield return new WaitForSeconds (waitTime);
            string soundName = string.Format ("Step{0}", stepIndex);
            AudioManager.ms_Instance.PlaySound (soundName);
            // Alternates the index between 1 and 2.
            stepIndex = 3 - stepIndex;
        }
    }
}
