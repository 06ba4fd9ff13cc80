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
        public static void Initialise(IList<PurchasableItem> runtimeItems)
        {
            if (runtimeItems == null) return;
            items.Clear();
            items.AddRange(runtimeItems);
        }

        public static PurchasableItem[] AllPurchasableItems => items.ToArray();

        public static PurchasableItem GetPurchasableItemById(string id)
        {
            return items.Find(i => i.Id == id);
        }

        /// <summary>Asks the store to buy `item`. Unpaid, it never completes.</summary>
        public static void initiatePurchase(PurchasableItem item, string developerPayload)
        {
            if (item == null)
            {
                Debug.Log("Unibill: no such item");
                return;
            }
            Debug.Log("Unibill: purchase of " + item.Id + " not paid");
        }
    }
}
