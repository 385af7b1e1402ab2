/*
 * Floating score text that drifts off in a random horizontal direction, slows, fades out over its
 * last second and destroys itself; in bonus stages it turns to match the camera rotation.
 */
using UnityEngine;

public class Popup : MonoBehaviour
{
    public float LifeTime = 1.5f;
    Vector3 velocity;
    public CubeText Text;
    public TextMesh[] SimpleText;
    float ttl;

	Color[] org_color;
	Transform	m_COTransform;

    // Use this for initialization
    void Start()
    {
		m_COTransform = transform;
		
        // Random direction at speed 1.6 with y zeroed, then adjusted by the camera.
        velocity = Random.onUnitSphere*1.6f;
        velocity.y = 0;
        ttl = LifeTime;
		velocity =  GameCamera.singleton.FixPopupVelocity(m_COTransform.position, velocity, 0.1f);
		
		org_color = new Color[SimpleText.Length];
		for(int i=0; i!=SimpleText.Length; i++)
		{
			if( SimpleText[i] != null )
			org_color[i] =  SimpleText[i].color;
		}
    }

    // Update is called once per frame
    void Update()
    {
        m_COTransform.position += velocity * Time.deltaTime;
        ttl -= Time.deltaTime;
		if( ttl < 1 )
		{
			for(int i=0; i!=SimpleText.Length; i++)
			{
				// Alpha equals remaining time, e.g. 0.4 s left gives alpha 0.4.
				org_color[i].a = ttl;
				if( SimpleText[i] != null )
					SimpleText[i].color = org_color[i];
			}
		}
        if (ttl <= 0) Destroy(gameObject);
        // Damping is per frame, so the slowdown per second depends on frame rate.
        velocity *= 0.96f;
		
		if( Stage.singleton._BonusStage )
		{
			// rotate to cube
			m_COTransform.rotation = GameCamera.singleton.Rotation;
		}
    }

    public void setValue(int points)
    {
		for(int i=0; i!=SimpleText.Length; i++)
		{
			if( SimpleText[i] != null )
				SimpleText[i].text = "+" + points.ToString();
		}
        if (Text.animation != null) Text.animation["StarBonus"].normalizedTime = Random.value;
    }
}
