// Stand-in for the Unibill store plugin (not on this machine). The store answers unpaid: a
// purchase never completes, unless a test has called Unibiller.ApproveNextPurchaseForTest().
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

    public class PurchaseEvent
    {
        public PurchasableItem PurchasedItem { get; private set; }
        public string Receipt { get; private set; }

        public PurchaseEvent(PurchasableItem item, string receipt)
        {
            PurchasedItem = item;
            Receipt = receipt;
        }
    }

    public static class Unibiller
    {
        static readonly List<PurchasableItem> items = new List<PurchasableItem>();
        static bool approveNext;

        static Unibiller()
        {
            Engine.OnReset += () => approveNext = false;
        }

        public static event Action<PurchaseEvent> onPurchaseCompleteEvent;

        /// <summary>Sets the items on sale (from the host's shop packs).</summary>
        public static void SetItems(params string[] ids)
        {
            items.Clear();
            foreach (string id in ids) items.Add(new PurchasableItem(id));
        }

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

        /// <summary>Test only: the next purchase is paid and completes on a later frame.</summary>
        public static void ApproveNextPurchaseForTest() { approveNext = true; }

        /// <summary>Asks the store to buy `item`. Unpaid, it never completes.</summary>
        public static void initiatePurchase(PurchasableItem item, string developerPayload)
        {
            if (item == null)
            {
                Debug.Log("Unibill: no such item");
                return;
            }
            if (!approveNext)
            {
                Debug.Log("Unibill: purchase of " + item.Id + " not paid");
                return;
            }
            approveNext = false;
            Later.Do(() => onPurchaseCompleteEvent?.Invoke(new PurchaseEvent(item, "receipt-" + item.Id)));
        }
    }
}
