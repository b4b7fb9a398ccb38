// Stand-in for the billing service (not available here): nothing can be bought, so every item
// answers unpaid unless test code marked it bought, and no purchase ever succeeds.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("ParkingGame.Tests")]

namespace IAP
{
    public class StoreManager
    {
        static StoreManager instance;

        /// <summary>Items that test code marked bought; nothing in the game can add to it.</summary>
        internal readonly HashSet<IAPItemID> bought = new HashSet<IAPItemID>();

        public static StoreManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new StoreManager();
                }
                return instance;
            }
        }

        /// <summary>Raised by a successful purchase, which this stand-in cannot make.</summary>
        public event Action<string> InAppPurchuaseSuccess;

        public bool ItemOrDependenciesPurchaseCheck(IAPItemID item)
        {
            return bought.Contains(item);
        }

        /// <summary>Would grant an item without payment; the stand-in grants nothing.</summary>
        public void ForceUnlockFakeIAP(IAPItemID item)
        {
        }
    }
}
