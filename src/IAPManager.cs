/*
 * Connects the game to Google Play billing through Prime31's GoogleIAB. Start queries three
 * product ids once per process, and a successful query stores each product's price string in
 * IAPAmounts under its product id. Store events are subscribed in OnEnable and removed in
 * OnDisable. A successful purchase consumes the product, records the unlock through GameVars and
 * reloads the current scene so screens read the new state.
 */
using System.Collections.Generic;
using I2.Loc;
using Prime31;
using UnityEngine;
using UnityEngine.SceneManagement;

public class IAPManager : MonoBehaviour
{
    public static IAPManager Instance;

    /// <summary>
    /// Static, so the prices stay available to other scenes after a single query.
    /// </summary>
    public static Dictionary<string, string> IAPAmounts = new Dictionary<string, string>();
    private string androidPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
    /// <summary>
    /// Set only when a query succeeds, so after a failure the next Start queries again.
    /// </summary>
    private static bool productsLoaded;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        if (!productsLoaded)
            LoadProducts();
    }

    private void OnEnable()
    {
        Debug.Log("StoreManager OnEnable");
        GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
    }

    public void LoadProducts()
    {
        Debug.Log("Load Products");
        // The key is passed to init before the inventory query.
        GoogleIAB.init(androidPublicKey);
        Debug.Log("GoogleIAB.init");
        //Query the store
        var items = new[]
        {
            "traffic_racing_unlock_car1", "traffic_racing_unlock_car2", "unlock_desert_level"
        };
        GoogleIAB.queryInventory(items);
        Debug.Log("GoogleIAB.queryInventory");
    }

    public void BuyItem(string purchaseId)
    {
        Debug.Log(string.Format("buy {0}", purchaseId));
        GoogleIAB.purchaseProduct(purchaseId);
    }

    private void purchaseSucceededEvent(GooglePurchase purchase)
    {
        Debug.Log("purchaseSucceededEvent: " + purchase);
        // The product is consumed right away, and the unlock is kept through GameVars below.
        GoogleIAB.consumeProduct(purchase.productId);

        // car1 maps to "SLS" and car2 to "Ferrari", matching the keys GameVars seeds; any other id
        // changes nothing but still reloads.
        if (purchase.productId == "unlock_desert_level")
        {
            GameVars.SaveUnlockedDesert();
        }
        else if (purchase.productId == "traffic_racing_unlock_car1")
        {
            GameVars.SaveUnlockedCar("SLS");
        }
        else if (purchase.productId == "traffic_racing_unlock_car2")
        {
            GameVars.SaveUnlockedCar("Ferrari");
        }

        Application.LoadLevel(Application.loadedLevelName);
    }

    private void purchaseFailedEvent(string error, int response)
    {
        Debug.Log("purchaseFailedEvent: " + error);
    }

    private void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        Debug.Log(string.Format("queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count,
        skus.Count));
        Utils.logObject(purchases);
        Utils.logObject(skus);
        // Dictionary.Add throws if a product id is already in the map.
        foreach (var sku in skus) IAPAmounts.Add(sku.productId, sku.price);
        productsLoaded = true;
    }

    private void queryInventoryFailedEvent(string reason)
    {
        Debug.Log(string.Format("queryInventoryFailedEvent : {0}", reason));
    }

    private void OnDisable()
    {
        GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
        GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
    }
}
