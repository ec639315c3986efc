// Stand-in for Unity IAP (UnityEngine.Purchasing) and the PurchaseManager that wraps the store.
// Billing: every product answers "not bought". Only a test's own call completes a purchase: it
// raises the purchase event and, for a non-consumable, marks the product bought.
using System.Collections.Generic;
using UnityEngine.Purchasing;

namespace UnityEngine.Purchasing
{
    public class ProductDefinition
    {
        public ProductDefinition(string id)
        {
            this.id = id;
        }

        public string id { get; }
    }

    public class Product
    {
        public Product(ProductDefinition definition)
        {
            this.definition = definition;
        }

        public ProductDefinition definition { get; }
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; }
    }
}

public static class PurchaseManager
{
    public delegate void OnSuccessConsumable(PurchaseEventArgs args);
    public delegate void OnSuccessNonConsumable(PurchaseEventArgs args);

    public static event OnSuccessConsumable OnPurchaseConsumable;
    public static event OnSuccessNonConsumable OnPurchaseNonConsumable;

    private static readonly HashSet<string> s_bought = new HashSet<string>();

    public static bool CheckBuyState(string id) => s_bought.Contains(id);

    /// <summary>
    /// A test's own purchase.
    /// </summary>
    public static void CompletePurchase(string id, bool consumable)
    {
        var args = new PurchaseEventArgs(new Product(new ProductDefinition(id)));
        if (consumable)
        {
            OnPurchaseConsumable?.Invoke(args);
        }
        else
        {
            s_bought.Add(id);
            OnPurchaseNonConsumable?.Invoke(args);
        }
    }

    /// <summary>
    /// A fresh store for a test: nothing bought and nobody listening.
    /// </summary>
    public static void Reset()
    {
        s_bought.Clear();
        OnPurchaseConsumable = null;
        OnPurchaseNonConsumable = null;
    }
}
