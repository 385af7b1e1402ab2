/*
 * Simulates store requests without a real store. Each static call creates a temporary GameObject
 * carrying this component, which runs a coroutine. The coroutine waits a random 0.1 to 0.5
 * seconds, succeeds about four times in five, raises the matching success or failure event, and
 * then destroys its host object. Event subscribers are static, so they receive results from every
 * request.
 */
using System.Collections;

using UnityEngine;

public class IDInAppBindingEditor : MonoBehaviour
{
	#region Members
	/// <summary>
	/// Starts true; only a failed simulated purchase sets it to false, and nothing in this class
	/// sets it back.
	/// </summary>
	private static bool m_bIsShopReady = true;
	#endregion

	#region Methods
	public static event System.Action<string> EventPurchaseSuccess;
	public static event System.Action<string, string> EventPurchaseFailed;
	public static event System.Action<string> EventRevokeSuccess;
	public static event System.Action<string, string> EventRevokeFailed;
	public static event System.Action<bool> EventRestoreCompletedTransactionsSuccess;
	public static event System.Action<bool, string> EventRestoreCompletedTransactionsFailed;
	#endregion

	#region Proeprties
	public static bool IsShopReady
	{
		get{ return m_bIsShopReady; }
	}
	#endregion
	#region "Inherited Methods"
	public static void Purchase( string strProductID )
	{
		// A fresh host object per call lets several simulated requests run at once, each with its
		// own coroutine.
		GameObject goIDInAppBindingEditor = new GameObject();
		IDInAppBindingEditor coIDInAppBindingEditor = goIDInAppBindingEditor.AddComponent<IDInAppBindingEditor>();
		coIDInAppBindingEditor.ObjPurchase( strProductID );
	}

	private void ObjPurchase( string strProductID )
	{
		StartCoroutine( PurchaseCoroutine( strProductID ));
	}

	private IEnumerator PurchaseCoroutine( string strProductID )
	{
		yield return new WaitForSeconds( Random.Range( 0.1f, 0.5f ));
		// Random.value lies in 0 to 1, so values below 0.8 give success roughly 80 percent of the
		// time.
		if( Random.value < 0.8f )
		{
			if( null != EventPurchaseSuccess )
			{
				EventPurchaseSuccess( strProductID );
			}
		}
		else
		{
			// Cleared before the failure event is raised, so handlers already see the shop as not
			// ready.
			m_bIsShopReady = false;
			if( null != EventPurchaseFailed )
			{
				EventPurchaseFailed( strProductID, "IDInAppBindingEditor -> Purchase -> Failed!" );
			}
		}

		// Removes the temporary host only after the event has been raised, ending this request.
		Destroy( gameObject );
	}

	public static void Revoke( string strProductID )
	{
		GameObject goIDInAppBindingEditor = new GameObject();
		IDInAppBindingEditor coIDInAppBindingEditor = goIDInAppBindingEditor.AddComponent<IDInAppBindingEditor>();
		coIDInAppBindingEditor.ObjRevoke( strProductID );
	}

	private void ObjRevoke( string strProductID )
	{
		StartCoroutine( RevokeCoroutine( strProductID ));
	}

	private IEnumerator RevokeCoroutine( string strProductID )
	{
		yield return new WaitForSeconds( Random.Range( 0.1f, 0.5f ));
		if( Random.value < 0.8f )
		{
			if( null != EventRevokeSuccess )
			{
				EventRevokeSuccess( strProductID );
			}
		}
		else
		{
			if( null != EventRevokeFailed )
			{
				EventRevokeFailed( strProductID, "IDInAppBindingEditor -> Revoke -> Failed!" );
			}
		}

		Destroy( gameObject );
	}

	public static void RestoreCompletedTransactions( bool bSilent )
	{
		GameObject goIDInAppBindingEditor = new GameObject();
		IDInAppBindingEditor coIDInAppBindingEditor = goIDInAppBindingEditor.AddComponent<IDInAppBindingEditor>();
		coIDInAppBindingEditor.ObjRestoreCompletedTransactions( bSilent );
	}

	private void ObjRestoreCompletedTransactions( bool bSilent )
	{
		StartCoroutine( RestoreCompletedTransactionsCoroutine( bSilent ));
	}

	private IEnumerator RestoreCompletedTransactionsCoroutine( bool bSilent )
	{
		yield return new WaitForSeconds( Random.Range( 0.1f, 0.5f ));
		if( Random.value < 0.8f )
		{
			if( null != EventRestoreCompletedTransactionsSuccess )
			{
				// The bSilent flag from the caller is passed through unchanged to both outcome
				// events.
				EventRestoreCompletedTransactionsSuccess( bSilent );
			}
		}
		else
		{
			if( null != EventRestoreCompletedTransactionsFailed )
			{
				EventRestoreCompletedTransactionsFailed( bSilent, "IDInAppBindingEditor -> RestoreCompletedTransactions -> Failed!" );
			}
		}

		Destroy( gameObject );
	}
	#endregion
}
