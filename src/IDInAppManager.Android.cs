/*
 * Runs in-app purchases and restores on Android through the GoogleIAB plugin, turning its
 * callbacks into the base manager's purchase events. When billing is reported as supported, a
 * silent restore starts. That restore sends an inventory query, and the query's answer updates
 * product prices. In a non-silent restore, the answer also replays owned products. Consumable
 * products are consumed before success is reported, so their success arrives through the consume
 * callback. The refund handlers and the inventory handler share m_bRetrievingRefund and
 * m_bSomethingWasRestored to decide which of them shows the restore toast.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

public class IDInAppManagerAndroid : IDInAppManager
{
	/// <summary>
	/// Set only by the billing supported and not-supported callbacks; through IsShopReady it gates
	/// purchases, restores and product-list requests.
	/// </summary>
	private bool							m_bBillingSupported = false;
	/// <summary>
	/// Set when a non-consumable is replayed during a non-silent restore; it chooses between the
	/// "succeeded" and "Nothing to restore" toasts.
	/// </summary>
	private bool							m_bSomethingWasRestored = false;
	/// <summary>
	/// Each call to PurchaseProduct overwrites this value, so if purchases overlap, a failure is
	/// reported against the most recent ID.
	/// </summary>
	private string							m_strPurchasingProductID = string.Empty;	// the store's failure names no product
	
	protected override void Awake()
	{
		base.Awake();
		
		// Only the singleton instance subscribes, so an extra instance never adds a second handler
		// to the same static events.
		if ( this == singleton )
		{
			GoogleIABManager.purchaseSucceededEvent 	+= EvPurchaseSuccesfull;
			GoogleIABManager.billingSupportedEvent		+= EvBillingSupported;
			GoogleIABManager.billingNotSupportedEvent	+= EvBillingNotSupported;
			GoogleIABManager.queryInventorySucceededEvent += EvQueryInventorySucceeded;
			GoogleIABManager.queryInventoryFailedEvent	+= EvQueryInventoryFailed;
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += EvPurchaseCompleteAwaitingVerification;
			GoogleIABManager.purchaseFailedEvent 		+= EvPurchaseFailed;
			GoogleIABManager.consumePurchaseSucceededEvent += EvConsumePurchaseSucceeded;
			GoogleIABManager.consumePurchaseFailedEvent += EvConsumePurchaseFailed;
			
			IDRefundator.EventRetrieveDataSuccess += EvRetrieveRefundSuccess;
			IDRefundator.EventRetrieveDataFailed += EvRetrieveRefundFailed;
			
			// no init required !
		}
	}
	
	protected override void OnDestroy()
	{
		// Mirrors the check in Awake, so only the instance that subscribed unsubscribes, before
		// base.OnDestroy runs.
		if ( this == singleton )
		{
			GoogleIABManager.purchaseSucceededEvent -= EvPurchaseSuccesfull;
			GoogleIABManager.billingSupportedEvent -= EvBillingSupported;
			GoogleIABManager.billingNotSupportedEvent -= EvBillingNotSupported;
			GoogleIABManager.queryInventorySucceededEvent -= EvQueryInventorySucceeded;
			GoogleIABManager.queryInventoryFailedEvent -= EvQueryInventoryFailed;
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= EvPurchaseCompleteAwaitingVerification;
			GoogleIABManager.purchaseFailedEvent -= EvPurchaseFailed;
			
			GoogleIABManager.consumePurchaseSucceededEvent -= EvConsumePurchaseSucceeded;
			GoogleIABManager.consumePurchaseFailedEvent -= EvConsumePurchaseFailed;
			
			IDRefundator.EventRetrieveDataSuccess -= EvRetrieveRefundSuccess;
			IDRefundator.EventRetrieveDataFailed -= EvRetrieveRefundFailed;
		}
		
		base.OnDestroy();
	}
	
	public override void PurchaseProduct( string strProductID )
	{
		if ( IsShopReady() )
		{
			// The ID is stored before the store call because EvPurchaseFailed reads it back.
			// Before billing is supported, the call does nothing.
			m_strPurchasingProductID = strProductID;
			GoogleIAB.purchaseProduct( strProductID );
		}
	}
	
	public override bool IsShopReady()
	{
		return m_bBillingSupported;
	}
	
	public override void RestoreCompletedTransactions( bool bSilent )
	{
		base.RestoreCompletedTransactions( bSilent );
		
		if ( IsShopReady() )
		{
			// State goes to Requesting here; inventory success moves it to Retrieved, and failure
			// moves it back to Idle. If there are no product IDs, no query is sent and the state
			// stays Requesting.
			m_eStateRetrievingProductsList = RequestProductsListState.Requesting;
			
			string[] vProducts = GetAllInAppsID();
			
			if ( vProducts != null && vProducts.Length > 0 )
			{
				GoogleIAB.queryInventory( vProducts );
			}
		}
	}
	
	public override void RetrieveProductsList()
	{
		// Runs only while Idle, so no second query starts while one is pending or after products
		// were retrieved; the silent restore's inventory query fetches the prices.
		if ( IsShopReady() && m_eStateRetrievingProductsList == RequestProductsListState.Idle )
		{
			base.RetrieveProductsList();

			RestoreCompletedTransactions( true );
		}
	}
	
	
	//
	// Google events
	//
	private void EvPurchaseSuccesfull( GooglePurchase purchase )
	{
		// A consumable is consumed first, and its success is reported from
		// EvConsumePurchaseSucceeded; if the consume fails, nothing is reported.
		if ( IsConsumableByID( purchase.productId ) )
		{
			GoogleIAB.consumeProduct( purchase.productId );
		}
		else
		{
			FireEventPurchaseSuccesfull( purchase.productId );
		}
	}
	
	private void EvBillingSupported()
	{
		m_bBillingSupported = true;
		// As soon as billing is confirmed, a silent restore runs, and its inventory query fetches
		// the prices.
		RestoreCompletedTransactions( true );
	}
	
	private void EvBillingNotSupported( string error )
	{
		m_bBillingSupported = false;
	}
	
	private void EvRetrieveRefundSuccess()
	{
		m_bRetrievingRefund = false;
		
		// No toast while an inventory query is pending or its result has been retrieved.
		if ( m_eStateRetrievingProductsList == RequestProductsListState.Idle )
		{
			EtceteraAndroid.showToast( "Restore Purchases succeeded.", true );
		}
	}
	
	private void EvRetrieveRefundFailed()
	{
		m_bRetrievingRefund = false;
		
		if ( m_eStateRetrievingProductsList == RequestProductsListState.Idle )
		{
			if ( HasRestoredTransactions )
			{
				if ( m_bSomethingWasRestored )
				{
					EtceteraAndroid.showToast( "Restore Purchases succeeded.", true );
				}
				else
				{
					EtceteraAndroid.showToast( "Nothing to restore.", true );
				}
			}
			else
			{
				EtceteraAndroid.showToast( "Restore Purchases failed.\n" + (SystemManager.IsInternetConnection ? "Please try again" : "No Internet Connection." ), true );
			}
		}
	}
	
	private void EvQueryInventorySucceeded( List< GooglePurchase > purchases, List< GoogleSkuInfo > skus )
	{
		m_eStateRetrievingProductsList = RequestProductsListState.Retrieved;
		
		// Update in app data
		foreach( GoogleSkuInfo skuInfo in skus )
		{
			// SKUs that are missing from the dictionary are skipped.
			if ( m_vInAppsDictionary.ContainsKey( skuInfo.productId ) )
			{
				m_vInAppsDictionary[skuInfo.productId]._Price = skuInfo.price;
			}
		}
		
		// Restore Purchases
		if ( ! m_bSilentRestore )
		{
			// Consumables found in the inventory are consumed, and they report success from the
			// consume callback.
			foreach( GooglePurchase purchase in purchases )
			{
				if ( IsConsumableByID( purchase.productId ) )
				{
					GoogleIAB.consumeProduct( purchase.productId );
				}
				else
				{
					FireEventPurchaseSuccesfull( purchase.productId );
					m_bSomethingWasRestored = true;
				}
			}
			
			IDInAppManager.HasRestoredTransactions = true;
			
			// While a refund retrieval is still running, the refund handlers show the toast, and
			// m_bSomethingWasRestored stays set for them.
			if ( ! m_bRetrievingRefund )
			{
				if ( m_bSomethingWasRestored )
				{
					EtceteraAndroid.showToast( "Restore Purchases succeeded.", true );
				}
				else
				{
					EtceteraAndroid.showToast( "Nothing to restore.", true );
				}
				
				m_bSomethingWasRestored = false;
			}
		}
	}
	
	private void EvQueryInventoryFailed( string error )
	{
		// Returning to Idle lets RetrieveProductsList try again.
		m_eStateRetrievingProductsList = RequestProductsListState.Idle;
		
		if ( ! m_bSilentRestore )
		{
			EtceteraAndroid.showToast( "Restore Purchases failed.\nPlease try again later.", true );
		}
	}
	
	private void EvPurchaseCompleteAwaitingVerification( string purchaseData, string signature )
	{
	}
	
	private void EvPurchaseFailed( string error, int val )
	{
		// special case if purchase was already there
		if ( error.Contains( "Item Already Owned" ) )
		{
			// The failure is still reported after this toast.
			EtceteraAndroid.showToast( "Item already owned. Try to restore purchases in options menu.", true );
		}

		FireEventPurchaseFailed( m_strPurchasingProductID, error );
	}
	
	private void EvConsumePurchaseSucceeded( GooglePurchase purchase )
	{
		// Consumables, both newly bought and restored, report success only here.
		FireEventPurchaseSuccesfull( purchase.productId );
	}
	
	private void EvConsumePurchaseFailed( string error )
	{
	}
}
