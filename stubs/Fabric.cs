// Stand-in for the Fabric SDK (Fabric.Runtime, Fabric.Answers): writes each event to the log.
using UnityEngine;

namespace Fabric.Runtime
{
    public class Fabric
    {
        public static void Initialize()
        {
            Debug.Log("[Fabric] Initialize");
        }
    }
}

namespace Fabric.Answers
{
    /// <summary>
    /// Each method here only writes its arguments to the log, whereas Fabric Answers sends the
    /// event to its service.
    /// </summary>
    public class Answers
    {
        public static void LogAddToCart(decimal? itemPrice, string currency, string itemName, string itemType, string itemId)
        {
            Debug.Log("[Fabric] AddToCart " + itemName + " " + itemPrice + " " + currency + " " + itemType + " " + itemId);
        }

        public static void LogStartCheckout(decimal? totalPrice, string currency, int? itemCount)
        {
            Debug.Log("[Fabric] StartCheckout " + totalPrice + " " + currency + " x" + itemCount);
        }

        public static void LogPurchase(decimal? price, string currency, bool? success, string itemName, string itemType, string itemId)
        {
            Debug.Log("[Fabric] Purchase " + itemName + " " + price + " " + currency + " success=" + success + " " + itemType + " " + itemId);
        }

        public static void LogContentView(string contentName, string contentType, string contentId)
        {
            Debug.Log("[Fabric] ContentView " + contentName + " " + contentType + " " + contentId);
        }

        public static void LogLevelStart(string level)
        {
            Debug.Log("[Fabric] LevelStart " + level);
        }

        public static void LogLevelEnd(string level, double? score, bool? success)
        {
            Debug.Log("[Fabric] LevelEnd " + level + " score=" + score + " success=" + success);
        }
    }
}
