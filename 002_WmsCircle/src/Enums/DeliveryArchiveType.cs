namespace WmsCircle.Enums
{
    /// <summary>
    /// Delivery is 0, so an unset value means the live list, not the archive.
    /// </summary>
    public enum DeliveryArchiveType
    {
        Delivery=0,
        ArchiveDelivery=1
    }

}
