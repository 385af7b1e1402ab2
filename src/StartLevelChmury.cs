/*
 * Scrolls layers of cloud objects along local z toward negative values, looping each layer back to
 * start once it passes end, and plays a wind sound when the ship equipment dialog appears. When
 * the game starts, the looping stops, the wind fades, and the object destroys itself just after
 * the fade ends.
 */
using UnityEngine;

public class StartLevelChmury : MonoBehaviour
{
    public float speed;
    
    public float start;
    public float end;

    [System.Serializable]
    public class ChmuraLayer
    {
        public GameObject Chmura;
        public float speed_multiplier = 1;
    }

    public ChmuraLayer[] Warstwy;

    public float _FadeOutTargetVolume;
    public float _FadeOutTargetPitch;
    public float _FadeOutTime;

    SfxFade m_WindSfx;
    	
	bool close = false;
	
	// Use this for initialization
	void Awake()
	{
        m_WindSfx = gameObject.GetComponent<SfxFade>();
	}

    void OnEnable()
    {
        Stage.EventStartGame += EvStartGame;
		
		DialogEquipShip.EventDialogIsVisible += EvEquipDialogVisible;
    }

    void OnDisable()
    {
        Stage.EventStartGame -= EvStartGame;
		DialogEquipShip.EventDialogIsVisible -= EvEquipDialogVisible;
    }
	
	void EvStartGame()
	{
        close = true;
        m_WindSfx.Fade(_FadeOutTargetVolume, _FadeOutTargetPitch, _FadeOutTime);
        speed = 12;
        Destroy(gameObject, _FadeOutTime + 0.1f);

        // Layers slower than the base speed are raised to a multiplier of 1, so a layer set to 0.5
        // moves 12 units per second instead of 6.
        for (int nIndexWarstwy = 0; nIndexWarstwy != Warstwy.Length; ++nIndexWarstwy)
            Warstwy[nIndexWarstwy].speed_multiplier = Mathf.Max(Warstwy[nIndexWarstwy].speed_multiplier, 1.0f);
	}
	
	void EvEquipDialogVisible()
	{
		//Play the wind sound
		m_WindSfx.audio.Play();
	}

    // Update is called once per frame
    void Update()
    {
        for (int nIndexWarstwy = 0; nIndexWarstwy != Warstwy.Length; ++nIndexWarstwy)
        {
            Vector3 pos = Warstwy[nIndexWarstwy].Chmura.transform.localPosition;

            pos.z -= speed * Warstwy[nIndexWarstwy].speed_multiplier * Time.deltaTime;

            // After the game starts, close stops the layers from wrapping, so they keep moving
            // past end.
            if (pos.z < end &&
			    !close)
                pos.z = start;

            Warstwy[nIndexWarstwy].Chmura.transform.localPosition = pos;
        }
    }
	
	
}
