/*
 * Animates a row of light objects as chasing groups. Each Wave lights _NumLights consecutive bulbs
 * from its own index, wrapping past the end. Awake turns every bulb off and lights each wave's
 * first group. Update then moves every wave on by one bulb each time _SwitchTime of unscaled time
 * has passed.
 */
using System;
using UnityEngine;

public class SpecialOfferBilboardLights : MonoBehaviour
{
    [Serializable]
    public class Wave
    {
        public int _StartIndex;
        private int m_nCurrentIndex;

        public int _NumLights = 3;

        public Wave() { }

        public void Init(GameObject[] tLights)
        {
            m_nCurrentIndex = _StartIndex;
            UpdateLights(tLights);
        }

        /// <summary>
        /// Turns off only the trailing bulb, then relights the group one step on; with 5 bulbs,
        /// _NumLights 3 and index 3, bulb 3 goes off and bulbs 4, 0 and 1 are lit.
        /// </summary>
        public void MoveToNext(GameObject[] tLights)
        {
            tLights[m_nCurrentIndex].SetActive(false);

            ++m_nCurrentIndex;

            if (m_nCurrentIndex >= tLights.Length)
            {
                m_nCurrentIndex = 0;
            }

            UpdateLights(tLights);
        }

        private void UpdateLights(GameObject[] tLights)
        {
            int i = m_nCurrentIndex;

            for (int counter = 0; counter < _NumLights; ++counter)
            {
                tLights[i].SetActive(true);

                ++i;

                if (i >= tLights.Length)
                {
                    i = 0;
                }
            }
        }
    }

    [ArrayPrettyIndexer(1, "Bulb")]
    public GameObject[] _Lights;

    [ArrayPrettyIndexer(1, "Wave")]
    public Wave[] _Waves;

    private float m_fTimer;

    [TimedValue]
    public float _SwitchTime = 0.25f;

    private void Awake()
    {
        for (int lightIndex = 0; lightIndex < _Lights.Length; ++lightIndex)
        {
            _Lights[lightIndex].SetActive(false);
        }

        for (int waveIndex = 0; waveIndex < _Waves.Length; ++waveIndex)
        {
            _Waves[waveIndex].Init(_Lights);
        }
    }

    private void Update()
    {
        // Unscaled time keeps the lights moving even when Time.timeScale is 0.
        m_fTimer += Time.unscaledDeltaTime;

        if (m_fTimer >= _SwitchTime)
        {
            // Reset to zero rather than reduced by _SwitchTime, so leftover time is dropped and at
            // most one step happens per frame.
            m_fTimer = 0.0f;

            UpdateWaves();
        }
    }

    private void UpdateWaves()
    {
        for (int waveIndex = 0; waveIndex < _Waves.Length; ++waveIndex )
        {
            _Waves[waveIndex].MoveToNext(_Lights);
        }
    }
}
