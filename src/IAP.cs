using UnityEngine;
using TMPro;

public class IAP : MonoBehaviour
{
    internal static IAP manager;

    public StoreItem[] storeItems;
    public GameObject popup;
    public TextMeshProUGUI popupText;

    void Awake()
    {
        manager = this;
    }

    /// <summary>
    /// Puts each item's price from the store into its text. When the store can't be reached the
    /// popup says so, and back returns from it to the shop.
    /// </summary>
    internal void Load()
    {
        bool reached = true;
        foreach (StoreItem item in storeItems)
        {
            string price = Billing.Store.GetPrice(item.itemStoreID);
            if (price == null)
                reached = false;
            else
                item.priceText.text = price;
        }

        if (!reached)
        {
            popupText.text = "The store can't be reached. Please try again later.";
            popup.SetActive(true);
            BackButton.manager.prevGameState = BackButton.manager.gameState;
            BackButton.manager.gameState = GameState.SHOP_POPUP;
        }
    }

    internal void ClosePopup()
    {
        popup.SetActive(false);
    }
}
