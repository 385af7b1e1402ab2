using System.Collections.Generic;

using UnityEngine;

public class IDInAppManager : TSingleton<IDInAppManager>
{
	#region Defines
	public enum RequestProductsListState
	{
		Idle,
		Requesting,
		Retrieved
	}

	[System.Serializable]
	public class InAppData
	{
		public string Name;
		public string _InAppID;
		public bool _Consumable;
		public string _Price;
	}
	#endregion
	#region Members
	protected Dictionary<string, InAppData> m_vInAppsDictionary = new Dictionary<string, InAppData>();
	protected Dictionary<string, string> m_vInAppsInvDictionary = new Dictionary<string, string>();

	protected Dictionary<string, object> m_vInitParams = new Dictionary<string, object>();

	protected bool m_bRestoringTransactions = false;
	protected bool m_bSilentRestore = false;
	protected bool m_bRetrievingRefund = false;
	protected RequestProductsListState m_eStateRetrievingProductsList = RequestProductsListState.Idle;
	#endregion
	#region Methods
	public static event System.Action<string> EventPurchaseSuccesfull;
	public static event System.Action<string, string> EventPurchaseFailed;
	public static event System.Action<string> EventPurchaseRevokeSuccess;
	public static event System.Action<string, string> EventPurchaseRevokeFailed;
	public static event System.Action EventRetrieveProductsListSuccess;
	public static event System.Action<string> EventRetrieveProductsListFailed;
	public static event System.Action EventRestoreCompletedTransactionsSuccess;
	public static event System.Action<string> EventRestoreCompletedTransactionsFailed;

	public static bool HasRestoredTransactions
	{
		get{ return ( 1 == PlayerPrefs.GetInt( "RestoredTransactions", 0 ) ); }
		set{ PlayerPrefs.SetInt( "RestoredTransactions", value ? 1 : 0 ); }
	}
	#endregion
	#region Proeprties
	public bool ProductsListRetrieved
	{
		get{ return ( RequestProductsListState.Retrieved == m_eStateRetrievingProductsList ); }
	}


	public bool IsRetrievingProductsList
	{
		get{ return ( RequestProductsListState.Requesting == m_eStateRetrievingProductsList ); }
	}


	protected virtual string ProviderName
	{
		get{ return "BASE"; }
	}
	#endregion
	#region Unity Methods
	protected override void Awake()
	{
		base.Awake();
		if( singleton == this )
		{
			LoadConfig( string.Format( "InApp/{0}_json", ProviderName ) );
		}
	}


	protected override void OnDestroy()
	{
		if( singleton == this )
		{

		}
		base.OnDestroy();
	}
	#endregion
	#region "Inherited Methods"
	public virtual void Initialize()
	{

	}


	protected virtual void LoadConfig( string strPath )
	{
		TextAsset coConfig = Resources.Load<TextAsset>( strPath );

		try
		{
			Prime31.JsonObject kJson = (Prime31.JsonObject)Prime31.Json.decode( coConfig.text );
			foreach( string strKey in kJson.Keys )
			{
				m_vInitParams.Add( strKey, kJson[ strKey ] );
			}

			List<InAppData> vInAppsData = new List<InAppData>();
			if( m_vInitParams.ContainsKey( "InAppsData" ) )
			{
				vInAppsData = Prime31.Json.decode<List<InAppData>>( m_vInitParams[ "InAppsData" ].ToString(),  null );
				
				for(int nInAppData=0; nInAppData<vInAppsData.Count; nInAppData++)
				{
					m_vInAppsDictionary.Add( vInAppsData[nInAppData].Name,  vInAppsData[nInAppData] );
					m_vInAppsInvDictionary.Add( vInAppsData[nInAppData]._InAppID,  vInAppsData[nInAppData].Name );
				}
				#if DEBUG_IAP
				Log("Partner " + this.ProviderName + ":");
				foreach(var product in m_vInAppsDictionary)
				{
					Log("[ID=" + product.Value._InAppID + " Name=" + product.Key + " Price=" + product.Value._Price + "]");
				}
				#endif
			}
		}
		catch( System.Exception e )
		{
			m_vInitParams = new Dictionary<string, object>();
			m_vInAppsDictionary = new Dictionary<string, InAppData>();

			Debug.LogWarning(string.Format( "/Resources/InApp/{0} - {1}!", strPath, e.Message ));
		}
	}


	public virtual bool IsShopReady()
	{
		return false;
	}

	public virtual void PurchaseProduct( string strProductName )
	{
	}


	public virtual void RestoreCompletedTransactions( bool bSilent = false )
	{
		m_bSilentRestore = bSilent;
		m_bRestoringTransactions = true;
	}


	public virtual void RetrieveProductsList()
	{
		m_eStateRetrievingProductsList = RequestProductsListState.Requesting;
	}
	#endregion
	#region Public Methods
	public bool HasProductByID( string strProductID )
	{
		return m_vInAppsInvDictionary.ContainsKey( strProductID );
	}


	public InAppData GetProductByID( string strProductID )
	{
		if( HasProductByID( strProductID ) )
			return m_vInAppsDictionary[ m_vInAppsInvDictionary[ strProductID ] ];

		return null;
	}


	public bool HasProductByName( string strProductName )
	{
		return m_vInAppsDictionary.ContainsKey( strProductName );
	}


	public InAppData GetProductByName( string strProductName )
	{
		if( HasProductByName( strProductName ) )
			return m_vInAppsDictionary[ strProductName ];

		return null;
	}


	public bool IsConsumableByID( string strProductID )
	{
		if( HasProductByID( strProductID ) )
			return GetProductByID( strProductID )._Consumable;

		return false;
	}


	public bool IsConsumableByName( string strProductName )
	{
		if( HasProductByName( strProductName ) )
			return GetProductByName( strProductName )._Consumable;

		return false;
	}


	public InAppData[] GetInAppsData( bool bConsumable )
	{
		List<InAppData> vInApps = new List<InAppData>();
		foreach(var kItem in m_vInAppsDictionary)
		{
			if( kItem.Value._Consumable == bConsumable )
				vInApps.Add( kItem.Value );
		}

		return vInApps.ToArray();
	}


	public string[] GetInAppsID( bool bConsumable )
	{
		List<string> vInApps = new List<string>();
		foreach(var kItem in m_vInAppsDictionary)
		{
			if( kItem.Value._Consumable == bConsumable )
				vInApps.Add( kItem.Value._InAppID );
		}

		return vInApps.ToArray();
	}


	public string[] GetAllInAppsID()
	{
		List<string> strAllInAppsIDs = new List<string>( m_vInAppsInvDictionary.Keys );
		return strAllInAppsIDs.ToArray();
	}


	public string GetInAppPrice( string strProductName )
	{
		string strInAppPrice = string.Empty;
		if( m_vInAppsDictionary.ContainsKey( strProductName ) )
		{
			strInAppPrice = m_vInAppsDictionary[ strProductName ]._Price;
		}

		return strInAppPrice;
	}


	protected void FireEventPurchaseSuccesfull( string strProductID )
	{
		if( m_vInAppsInvDictionary.ContainsKey( strProductID ) )
		{
			string strProductName = m_vInAppsInvDictionary[ strProductID ];

			if( null != EventPurchaseSuccesfull )
				EventPurchaseSuccesfull( strProductName );
		}
		else
		{
			Log( "FireEventPurchaseSuccesfull -> Not Registered! ProductID = [" + strProductID + "]" );
		}
	}


	protected void FireEventPurchaseFailed( string strProductID, string strError )
	{
		if( m_vInAppsInvDictionary.ContainsKey( strProductID ) )
		{
			string strProductName = m_vInAppsInvDictionary[ strProductID ];

			if( null != EventPurchaseFailed )
				EventPurchaseFailed( strProductName, strError );
		}
		else
		{
			Log( "FireEventPurchaseFailed -> Not Registered! ProductID = [" + strProductID + "]" );
		}
	}


	protected void FireEventPurchaseRevokeSuccess( string strProductID )
	{
		if( m_vInAppsInvDictionary.ContainsKey( strProductID ) )
		{
			string strProductName = m_vInAppsInvDictionary[ strProductID ];

			if( null != EventPurchaseRevokeSuccess )
				EventPurchaseRevokeSuccess( strProductName );
		}
		else
		{
			Log( "FireEventPurchaseRevokeSuccess -> Not Registered! ProductID = [" + strProductID + "]" );
		}
	}


	protected void FireEventPurchaseRevokeFailed( string strProductID, string strError )
	{
		if( m_vInAppsInvDictionary.ContainsKey( strProductID ) )
		{
			string strProductName = m_vInAppsInvDictionary[ strProductID ];

			if( null != EventPurchaseRevokeFailed )
				EventPurchaseRevokeFailed( strProductName, strError );
		}
		else
		{
			Log( "FireEventPurchaseRevokeFailed -> Not Registered! ProductID = [" + strProductID + "]" );
		}
	}


	protected void FireEventRetrieveProductsListSuccess()
	{
		m_eStateRetrievingProductsList = RequestProductsListState.Retrieved;

		if( null != EventRetrieveProductsListSuccess )
			EventRetrieveProductsListSuccess();
	}


	protected void FireEventRetrieveProductsListFailed( string strError )
	{
		m_eStateRetrievingProductsList = RequestProductsListState.Idle;

		if( null != EventRetrieveProductsListFailed )
			EventRetrieveProductsListFailed( strError );
	}


	protected void FireEventRestoreCompletedTransactionsSuccess()
	{
		m_bRestoringTransactions = false;

		if( null != EventRestoreCompletedTransactionsSuccess )
			EventRestoreCompletedTransactionsSuccess();
	}


	protected void FireEventRestoreCompletedTransactionsFailed( string strError )
	{
		m_bRestoringTransactions = false;

		if( null != EventRestoreCompletedTransactionsFailed )
			EventRestoreCompletedTransactionsFailed( strError );
	}


	[System.Diagnostics.Conditional( "DEBUG_IAP" )]
	protected void Log( string msg )
	{
		Debug.Log( GetType() + " -> " + msg );
	}
	#endregion
}
