/*
 * Base for one asynchronous step. The constructor attaches a completion listener, Start marks the
 * step enabled, EvCompleted passes the step itself to its listeners, and Dispose detaches every
 * listener and disables the step.
 */
using UnityEngine;
using System;
public class IDFBAction 
{
#region Constructor
	public IDFBAction(Action<IDFBAction> eventCompleted) 
	{
		EventCompleted += eventCompleted;
	}
#endregion
#region Public Vars
	public event Action<IDFBAction> EventCompleted;
#endregion
#region Protected Vars
	protected bool  m_bEnabled;
#endregion
#region Public Methods
	public bool IsEnabled {get{return m_bEnabled;}}
	public virtual void Start()
	{
		m_bEnabled = true;
	}
	public virtual void Dispose()
	{
		EventCompleted	= null;
		m_bEnabled 		= false;
	}
#endregion
#region Protected Methods

	protected virtual void EvCompleted()
	{
		if(EventCompleted != null)
		{
			EventCompleted(this);
		}
	}
#endregion
#region Debug
	/// <summary>
	/// Calls, including evaluation of their argument, are compiled out unless DEBUG_FB is defined.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG_FB")]
	public void Log(string strLog)
	{
		Debug.Log(strLog);
	}
#endregion
}
