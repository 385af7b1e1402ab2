// RK4: a damped spring on one value, advanced with the classic fourth-order Runge-Kutta step.
// The value is pulled toward the target: acceleration = k * (target - value) - b * velocity.
// WindNode.RK4vec drives two of these for a Vector3.
public class RK4
{
	public float k = 50.0f;		// stiffness
	public float b = 5.0f;		// damping

	private const float MAX_STEP = 0.02f;	// longer frames are split into steps of this size

	private float m_fTarget;
	private float m_fValue;
	private float m_fVelocity;

	public void setTarget(float fTarget)
	{
		m_fTarget = fTarget;
	}

	public float getValue()
	{
		return m_fValue;
	}

	public void Update(float dt)
	{
		while (dt > 0.0f)
		{
			float h = dt > MAX_STEP ? MAX_STEP : dt;
			Step(h);
			dt -= h;
		}
	}

	private void Step(float h)
	{
		float x = m_fValue;
		float v = m_fVelocity;

		float k1x = v;
		float k1v = Acceleration(x, v);

		float k2x = v + 0.5f * h * k1v;
		float k2v = Acceleration(x + 0.5f * h * k1x, k2x);

		float k3x = v + 0.5f * h * k2v;
		float k3v = Acceleration(x + 0.5f * h * k2x, k3x);

		float k4x = v + h * k3v;
		float k4v = Acceleration(x + h * k3x, k4x);

		m_fValue = x + h / 6.0f * (k1x + 2.0f * k2x + 2.0f * k3x + k4x);
		m_fVelocity = v + h / 6.0f * (k1v + 2.0f * k2v + 2.0f * k3v + k4v);
	}

	private float Acceleration(float x, float v)
	{
		return k * (m_fTarget - x) - b * v;
	}
}
