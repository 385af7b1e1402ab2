/*
 * Destroys or deactivates its object after KillDelay. This is triggered at Start when
 * destroyOnStart is set, or on disable when destroyOnDisable is set.
 */
using UnityEngine;

public class MrSelfdestruct : MonoBehaviour
{
	public bool destroyOnDisable, disableOnly;
	public float KillDelay;
  public bool destroyOnStart = true;

	void  Start()
	{
		// Drops a deactivation still pending from an earlier run before any new one is scheduled.
		CancelInvoke("Deactivate");
    if(destroyOnStart){
      DestroyMe();
    }
	}

	void  OnDisable()
	{
    if(gameObject && destroyOnDisable)
    {
      DestroyMe();
    }
	}

  void  Anihilate()
  {
    DestroyMe();
  }

  void  DestroyMe()
  {
    // With disableOnly the object is only switched off after the delay and is not destroyed.
    if(disableOnly)
      Invoke("Deactivate", KillDelay);
    else
      Object.Destroy(gameObject, KillDelay);
  }

  void  Deactivate()
  {
    gameObject.SetActive(false);
  }
}
