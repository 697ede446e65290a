// Stands in for the store's billing service: nothing is paid, and no store is reached unless a test says so.
using System.Collections.Generic;

namespace Billing
{
    public static class Store
    {
        public static bool reachable;
        public static Dictionary<string, string> prices = new Dictionary<string, string>();

        // Null when the store can't be reached or doesn't know the item.
        public static string GetPrice(string id) => reachable && prices.TryGetValue(id, out string price) ? price : null;
    }
}
