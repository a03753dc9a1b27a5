/*
 * Declares callbacks for catalog item grants and revocations and for purchase and unlock outcomes;
 * the failure callbacks carry a ServiceError.
 */
namespace EldeTo.Economy
{
    // Delegates -----------------------------------------------
    public delegate void ItemGranted(CatalogItem item);
    public delegate void ItemRevoked(CatalogItem item);
    public delegate void PurchaseFailed(CatalogItem item, string currency, ServiceError error);
    public delegate void PurchaseSucceeded(CatalogItem item, string currency);
    public delegate void UnlockFailed(CatalogItem item, ServiceError error);
    public delegate void UnlockSucceeded(CatalogItem item);
}
