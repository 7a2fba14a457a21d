/*
 * Where a preview comes from: local, cloud or zip, numbered 0 to 2.
 */
namespace CloudStoragePicker.V215.WPFUI
{
    public enum PreviewSourceType
    {
        Local = 0,
        Cloud,
        Zip
    }
}
