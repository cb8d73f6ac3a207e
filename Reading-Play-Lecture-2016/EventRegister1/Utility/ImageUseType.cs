namespace EventRegister1.Utility
{
    public enum ImageUseType
    {
        /// <summary>
        /// These numbers are matched against ActivityImageMappings.ImageUseType, so they must equal
        /// the stored values.
        /// </summary>
        ListPage = 1,
        DetalPage = 2
    }
}
