using CloudStorageService;

namespace CloudStoragePicker
{
    public static partial class CloudFileExtension
    {
        /// <summary>
        /// Whether the entry's folder can be searched that way (every bit of capability). The
        /// providers' entries declare it as a SearchCapability property of their own (no interface
        /// names it); an entry of a provider that declares none can't be searched.
        /// </summary>
        public static bool GetSearchCapability(this ICloudEntry entry, SearchCapability capability)
        {
            var property = entry == null ? null : entry.GetType().GetProperty("SearchCapability", typeof(SearchCapability));
            return property != null && ((SearchCapability)property.GetValue(entry, null) & capability) == capability;
        }
    }
}
