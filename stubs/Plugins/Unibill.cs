// Stand-in for the Unibill store plugin (not on this machine). The store answers unpaid: a
// purchase never completes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unibill
{
    public class PurchasableItem
    {
        public string Id { get; private set; }

        public PurchasableItem(string id) { Id = id; }
    }

    public class PurchaseEvent { }

    public static class Unibiller
    {
        static readonly List<PurchasableItem> items = new List<PurchasableItem>();

        public static event Action<PurchaseEvent> onPurchaseCompleteEvent;

        /// <summary>Starts the store; `runtimeItems`, when given, replace the items on sale.</summary>
//REVIEW24         public static void Initialise(IList<PurchasableItem> runtimeItems)
//REVIEW24         {
//REVIEW24             if (runtimeItems == null) return;
//REVIEW24             items.Clear();
//REVIEW24             items.AddRange(runtimeItems);
//REVIEW24         }

        public static PurchasableItem[] AllPurchasableItems => items.ToArray();

//REVIEW33         public static PurchasableItem GetPurchasableItemById(string id)
//REVIEW33         {
//REVIEW33             return items.Find(i => i.Id == id);
//REVIEW33         }

        /// <summary>Asks the store to buy `item`. Unpaid, it never completes.</summary>
//REVIEW39         public static void initiatePurchase(PurchasableItem item, string developerPayload)
//REVIEW39         {
//REVIEW39             if (item == null)
//REVIEW39             {
//REVIEW39                 Debug.Log("Unibill: no such item");
//REVIEW39                 return;
//REVIEW39             }
//REVIEW39             Debug.Log("Unibill: purchase of " + item.Id + " not paid");
//REVIEW39         }
    }
}
