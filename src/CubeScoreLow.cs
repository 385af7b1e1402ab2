using UnityEngine;

public class CubeScoreLow : MonoBehaviour
{
    public Transform            _RotationPivot;
    public TextMesh             _ScoreText;
    public TextMesh             _ScoreShadowText;
    public Color                _ScoreColor;
    public Color                _ScoreShadowColor;

    int currently_visible;
    float set_points;
    float target_points;
    float vel;
    float anim_speed;
    string score;

    AnimationState m_CubePointsPop;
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

    void Start()
    {
        _ScoreText.color = _ScoreColor;
        _ScoreShadowText.color = _ScoreShadowColor;

        float distance = Vector3.Distance(GameCamera.singleton.MainCamera.transform.position, transform.position);
        transform.position = GameCamera.singleton.MainCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.972f, distance));

        show_me = false;

        if (QualityManager._Selected != null && !QualityManager._Selected._ParticlePixelScore)
        {
            GameCamera.EventGameCameraEnabled += EvGameCameraEnabled;
        }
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

    void PrintScore(int nScore)
    {
        _ScoreText.text = nScore.ToString("D9");
        _ScoreShadowText.text = nScore.ToString("D9");
    }

    void EvShowScore()
    {
        PrintScore(0);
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
			PrintScore(rounded);
			currently_visible = rounded;
		}

        _RotationPivot.localRotation = Quaternion.AngleAxis(Mathf.Sin(Time.time * 0.18f * anim_speed) * 6, Vector3.right) *
                                       Quaternion.AngleAxis(Mathf.Sin(Time.time * 0.1f * anim_speed) * 3, Vector3.forward);

        CubePointsPop.normalizedSpeed = Mathf.Lerp(CubePointsPop.normalizedSpeed, anim_speed, 10 * Time.deltaTime);

        anim_speed = Mathf.Lerp(anim_speed, 0, 0.1f);
    }

    void onPointsChanged(int new_points, bool bAnimScore)
    {
        target_points = new_points;

        if (bAnimScore == true)
            anim_speed = 6.0f;
    }

    void EvGameCameraEnabled(bool bEnabled)
    {
        if (bEnabled && show_me)
        {
            int rounded = Mathf.RoundToInt(set_points);
            PrintScore(rounded);
            anim_speed = 6;
        }
    }
}
