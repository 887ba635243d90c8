namespace WmsCircle.Enums
{
    /// <summary>
    /// Delivery is 0, so an unset value means the live list, not the archive. UnPicking and
    /// DeliveryPicking name the live orders an operation page opens; only ArchiveDelivery reads the
    /// archive.
    /// </summary>
    public enum DeliveryArchiveType
    {
        Delivery=0,
        ArchiveDelivery=1,
        UnPicking=2,
        DeliveryPicking=3
    }

}
