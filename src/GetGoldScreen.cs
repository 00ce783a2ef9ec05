/*
 * Runs the in-app gold purchase screen on Google Play billing. Enabling it shows the loading view,
 * subscribes handlers to the GoogleIABManager events and starts billing. Once billing is
 * supported, the five gold packs are queried and the buttons appear. A purchase starts in
 * BuyGoldPack. On success the inventory is queried again and owned items are consumed. A
 * successful consume credits gold, saves and closes the screen. Errors show an alert, and billing
 * or purchase errors also close the screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class GetGoldScreen : MonoBehaviour
{
	public GameObject buttons;
	public GameObject loading;

	bool productsReceived = false;
	float timer = 0;
	string productBeingPurchased = string.Empty;
	string userCurrency;
	
	void ShowButtons()
	{
		productBeingPurchased = string.Empty;
		buttons.SetActiveRecursively(true);
		loading.SetActiveRecursively(false);
	}
	
	void ShowLoading()
	{
		buttons.SetActiveRecursively(false);
		loading.SetActiveRecursively(true);
	}
	
	void OnEnable()
	{
		// Close only deactivates the object, so this same instance is enabled again next time and
		// its state must be reset here.
		productsReceived = false;
		
		timer = 0f;
		
		ShowLoading();

		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent += consumeSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent += consumeFailedEvent;
		GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
		
		GoogleIAB.init( "YOUR_GOOGLE_PLAY_PUBLIC_KEY" );
	}
	
	void OnDisable()
	{
		// Every handler added in OnEnable is removed here; otherwise a hidden screen would still
		// react to billing events, and re-enabling would register each handler twice.
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
		GoogleIABManager.consumePurchaseSucceededEvent -= consumeSucceededEvent;
		GoogleIABManager.consumePurchaseFailedEvent -= consumeFailedEvent;
		GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
		GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
	}
	
	private void billingSupportedEvent()
	{
		// These ids match the gold_pack_ ids built by BuyGoldPack and checked in
		// consumeSucceededEvent; the result comes back through queryInventorySucceededEvent.
		GoogleIAB.queryInventory( new string[] {"gold_pack_0", "gold_pack_1", "gold_pack_2", "gold_pack_3", "gold_pack_4"} );
		
		ShowButtons();
	}
	
	private void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
	{
		// Any product still in Purchased state is consumed, including one left from an earlier
		// session; the result arrives in consumeSucceededEvent or consumeFailedEvent.
		foreach (GooglePurchase purchase in purchases)
		{
			if(purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased )
			{
				GoogleIAB.consumeProduct( purchase.productId );
			}
		}
	}
	
	void queryInventoryFailedEvent( string error )
	{
		Helper.Alert(Language.Get("GetGold_Error_Title", "Interface"), error);
	}

	void consumeFailedEvent( string error )
	{
		Helper.Alert(Language.Get("GetGold_Error_Title", "Interface"), error);
	}

	void consumeSucceededEvent( GooglePurchase purchase )
	{
		// Each pack grants its base amount plus a bonus scaled by goldBonusWhenBought; gold_pack_1
		// with a bonus of 0.25 gives 800 + RoundToInt(200) = 1000 gold before saving. An unmatched
		// id grants nothing but still plays the chat line and closes.
		if (purchase.productId == "gold_pack_0")
		{
			GameManager.Instance.GainGold(300);
			
			GameManager.Instance.GainGold(Mathf.RoundToInt(300 * GameManager.Instance.goldBonusWhenBought));
			
			Crypt.Instance.SaveLocalFile();
		}
		else if (purchase.productId == "gold_pack_1")
		{
			GameManager.Instance.GainGold(800);
			
			GameManager.Instance.GainGold(Mathf.RoundToInt(800 * GameManager.Instance.goldBonusWhenBought));
			
			Crypt.Instance.SaveLocalFile();
		}
		else if (purchase.productId == "gold_pack_2")
		{
			GameManager.Instance.GainGold(1500);
			
			GameManager.Instance.GainGold(Mathf.RoundToInt(1500 * GameManager.Instance.goldBonusWhenBought));
			
			Crypt.Instance.SaveLocalFile();
		}
		else if (purchase.productId == "gold_pack_3")
		{
			GameManager.Instance.GainGold(10000);
			
			GameManager.Instance.GainGold(Mathf.RoundToInt(10000 * GameManager.Instance.goldBonusWhenBought));
			
			Crypt.Instance.SaveLocalFile();
		}
		else if (purchase.productId == "gold_pack_4")
		{
			GameManager.Instance.GainGold(50000);
			
			GameManager.Instance.GainGold(Mathf.RoundToInt(50000 * GameManager.Instance.goldBonusWhenBought));
			
			Crypt.Instance.SaveLocalFile();
		}

		ChatManager.Instance.RandomChat(ChatCategory.BuyGold, 1f);
		
		Close();
	}
	
	private void billingNotSupportedEvent( string error )
	{
		Helper.Alert(Language.Get("GetGold_Error_Title", "Interface"), error);
		
		Close();
	}
	
	private void purchaseSucceededEvent( GooglePurchase purchase )
	{
		// Gold is not credited here; re-querying the bought product lets
		// queryInventorySucceededEvent consume it, and the consume success handler does the
		// crediting.
		GoogleIAB.queryInventory( new string[]{purchase.productId} );
	}
	
	private void purchaseFailedEvent( string error )
	{
		Helper.Alert(Language.Get("GetGold_Error_Title", "Interface"), error);
		
		Close();
	}

	void BuyGoldPack(int index)
	{		
		ShowLoading();
		
		// Indexes 0 to 4 give the ids queried in billingSupportedEvent and handled in
		// consumeSucceededEvent.
		GoogleIAB.purchaseProduct("gold_pack_" + index);
	}
	
	void Close()
	{
		timer = 0;
		productBeingPurchased = string.Empty;
		gameObject.SetActiveRecursively(false);
	}
}
