namespace CloudStoragePicker.V220.WPFUI
{
    /// <summary>
    /// NormalFolder is 0, so a default value means an ordinary folder.
    /// </summary>
    enum VirtualSpecialFolder
    {
        NormalFolder,
        VirtualFrequentFolder,
        VirtualSharedFolder
    }

    /// <summary>
    /// FilepaneRootViewPage is 0, so it is the default page.
    /// </summary>
    enum ViewPage
    {
        FilepaneRootViewPage,
        FilePaneAddCloudViewPage,
        FilepaneCloudViewpage

    }
}
