using UnityEngine;

public class CubeScore : MonoBehaviour
{
    public float            _Size = 0.001f;
    public ParticleSystem   ps;
    public GameObject       _LowQualityScore;

	int currently_visible;
    float set_points;
    float target_points;
    float vel;
    float anim_speed;
    string score;

    public Mesh [] digits;
    
    AnimationState m_CubePointsPop;
    Transform m_coParticleSysTransf;
    bool show_me;

    AnimationState CubePointsPop
    {
        get
        {
            if (m_CubePointsPop == null)
                m_CubePointsPop = animation["Cube Points Pop"];
            return m_CubePointsPop;
        }
    }

    Transform CoParticleSysTransf
    {
        get
        {
            if (m_coParticleSysTransf == null)
                m_coParticleSysTransf = ps.transform;
            return m_coParticleSysTransf;
        }
    }

    void Start()
    {
        if (QualityManager._Selected != null && !QualityManager._Selected._ParticlePixelScore)
		{
			_LowQualityScore.SetActive(true);
			Destroy(gameObject);
			return;
		}
		else
		{
			Destroy(_LowQualityScore);
            GameCamera.EventGameCameraEnabled += EvGameCameraEnabled;
        }

        float distance = Vector3.Distance(GameCamera.singleton.MainCamera.transform.position, transform.position);
        float pos = ResizeViewport.IsIphoneX ? 0.94f : 0.972f;
        transform.position = GameCamera.singleton.MainCamera.ViewportToWorldPoint(new Vector3(0.5f, pos, distance));

        show_me = false;
    }

    void OnEnable()
    {
        Stage.EventPointsChanged += onPointsChanged;
        Player.EventEndAnimFlyIntoStage += EvShowScore;
    }

    void OnDisable()
    {
        Stage.EventPointsChanged -= onPointsChanged;
        Player.EventEndAnimFlyIntoStage -= EvShowScore;
    }

    void OnDestroy()
    {
        GameCamera.EventGameCameraEnabled -= EvGameCameraEnabled;
    }

    void EvShowScore()
    {
        CubeFonts.singleton.PrintNumber(0, _Size, ps);
        currently_visible = 0;
        set_points = 0;
        target_points = 0;
        show_me = true;
    }

    void Update()
    {
        if (!show_me)
            return;

        int rounded = Mathf.RoundToInt(set_points);
        set_points = Mathf.SmoothDamp(set_points, target_points, ref vel, 0.5f);

		if (currently_visible != rounded)
		{
			CubeFonts.singleton.PrintNumber(rounded, _Size, ps);
			currently_visible = rounded;
		}

        CoParticleSysTransf.localRotation = Quaternion.AngleAxis(Mathf.Sin(Time.time * 0.18f * anim_speed) * 6, Vector3.right) *
                         Quaternion.AngleAxis(Mathf.Sin(Time.time * 0.1f * anim_speed) * 3, Vector3.forward);

        CubePointsPop.normalizedSpeed = Mathf.Lerp(CubePointsPop.normalizedSpeed, anim_speed, 10 * Time.deltaTime);

        anim_speed = Mathf.Lerp(anim_speed, 0, 0.1f);
    }

    void PrintNumber(int number)
    {
        int current_width = 0;
        int text_width = 0;

        Vector3 v = Vector3.zero;

        for(int i=0; i!=9; ++i)
        {
            int digit = number % 10;
            number /= 10;
        }
    }

    void onPointsChanged(int new_points, bool bAnimScore)
    {
        target_points = new_points;

        if (bAnimScore == true)
            anim_speed = 6.0f;
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawCube(transform.position, Vector3.one * 0.1f);
    }

    void EvGameCameraEnabled(bool bEnabled)
    {
        if (bEnabled && show_me)
        {
            int rounded = Mathf.RoundToInt(set_points);
            CubeFonts.singleton.PrintNumber(rounded, _Size, ps);
            anim_speed = 6f;
        }
    }
}
