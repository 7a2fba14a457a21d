/*
 * Three preview source kinds with the explicit values 0, 1 and 2.
 */
namespace CloudStoragePicker.V230.WPFUI
{
    public enum PreviewSourceType
    {
        Local = 0,
        Cloud = 1,
        Zip = 2
    }
}
