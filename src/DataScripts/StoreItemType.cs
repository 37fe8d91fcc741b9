/*
 * Store item kinds, plus preference keys made by appending the kind's name, for example
 * StoreItemInUseShirt.
 */
namespace DataScripts
{
    public enum StoreItemType
    {
        Shirt,
        Animation,
        Character
    }

    public static class PlayerPrefKeys
    {
        public static string StoreItemInUse(StoreItemType itemType)
        {
            return "StoreItemInUse" + itemType;
        }

        public static string PurchasedStoreItems(StoreItemType itemType)
        {
            return "PurchasedStoreItems" + itemType;
        }
    }
}
