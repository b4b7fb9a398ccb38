namespace IAP
{
    /// <summary>
    /// The store items: one for each vehicle that is bought.
    /// </summary>
    public enum IAPItemID
    {
        iap_car1,
        iap_car2,
        iap_car3,
        iap_car4,
        iap_car5,
        iap_car6,
        iap_car7,
        iap_car8,
        iap_car9
    }
}
