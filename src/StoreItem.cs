/*
 * Serializable pair of a store item ID and its TextMeshPro price label.
 */
using System;

using UnityEngine;

using TMPro;

[Serializable]
public class StoreItem {
	public string itemStoreID;
	public TextMeshProUGUI priceText;
}
