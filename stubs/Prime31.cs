// Stand-in for Prime31's Google billing and Etcetera plug-ins. The store answers unpaid: a purchase
// fails unless a test sets GoogleIAB.PurchasesSucceed, and its catalogue is empty unless a test
// fills GoogleIAB.Catalogue. The share sheet prints what it would show.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Prime31
{
    public class GooglePurchase
    {
        public string productId;
        public override string ToString() { return productId; }
    }

    public class GoogleSkuInfo
    {
        public string productId, price;
        public override string ToString() { return productId + " " + price; }
    }

    public static class GoogleIABManager
    {
        public static Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static Action<string> queryInventoryFailedEvent;
        public static Action<GooglePurchase> purchaseSucceededEvent;
        public static Action<string, int> purchaseFailedEvent;
    }

    public static class GoogleIAB
    {
        public static readonly List<GoogleSkuInfo> Catalogue = new List<GoogleSkuInfo>();
        public static bool PurchasesSucceed;

        public static void init(string publicKey) { Console.WriteLine("Billing: init"); }

        public static void queryInventory(string[] skus)
        {
            // The success event fires at once, with no owned purchases and only the catalogue
            // entries whose ids were asked for; the plug-in answers later, from the store.
            GoogleIABManager.queryInventorySucceededEvent?.Invoke(new List<GooglePurchase>(), Catalogue.Where(s => skus.Contains(s.productId)).ToList());
        }

        public static void purchaseProduct(string sku)
        {
            if (PurchasesSucceed) GoogleIABManager.purchaseSucceededEvent?.Invoke(new GooglePurchase { productId = sku });
            else GoogleIABManager.purchaseFailedEvent?.Invoke("unpaid", 1);
        }

        public static void consumeProduct(string sku) { Console.WriteLine("Billing: consumed " + sku); }
    }

    public static class Utils
    {
        public static void logObject(object obj)
        {
            if (obj is IList list) foreach (var item in list) Console.WriteLine(item);
            else Console.WriteLine(obj);
        }
    }

    public static class EtceteraAndroid
    {
        public static void shareWithNativeShareIntent(string body, string subject, string chooserTitle, string imagePath)
        {
            Console.WriteLine("Share: {0}\n{1}", subject, body);
        }
    }
}
