/*
 * Second-player ship that removes itself when a game starts without co-op mode and turns gamepad 2
 * stick input into a move target.
 */
using UnityEngine;

public class PlayerCoop : Player
{
	protected override void Awake()
	{
		secondPlayer = this;
		Init();
	}
	
	// The scene holds the co-op ship; a stage started without co-op mode leaves it out.
	protected override void EvStartGame()
	{
		if (!GameSettings.CooperativeMode)
		{
			secondPlayer = null;
			Destroy(gameObject);
			return;
		}
		base.EvStartGame();
	}
	
	protected override void RegisterInput()
	{
		// Unsubscribing first keeps a repeated call from adding the handler twice.
		UnregisterInput();
		GameInput.EventGamePad2AxisUpdated += EvInputVectorChanged;
	}
	
	protected override void UnregisterInput()
	{
		GameInput.EventGamePad2AxisUpdated -= EvInputVectorChanged;
	}
	
	private void EvInputVectorChanged(float fHorizontal, float fVertical, bool bMoved)
	{
		// The axes are swapped here: vertical goes to x and horizontal to y.
		EvInputVectorChanged(new Vector3(fVertical, fHorizontal, 0.0f));
	}
	
	private void EvInputVectorChanged(Vector3 vInputVector)
	{
		//movement
		m_vMoveTarget = m_COTransform.localPosition;
		
		// Each event restarts from the current local position; input x drives x and input y drives
		// z.
		m_vMoveTarget +=  new Vector3(vInputVector.x * m_fCurrentSpeed * _JoystickSpeed * Time.deltaTime, 0, vInputVector.y * _JoystickSpeed * m_fCurrentSpeed * Time.deltaTime);		
		m_vLastJoystickInput = vInputVector;
	}	
}
