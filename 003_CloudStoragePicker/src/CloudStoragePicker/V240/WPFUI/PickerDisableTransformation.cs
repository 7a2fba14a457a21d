using System;

namespace CloudStoragePicker.V240.WPFUI
{
    /// <summary>
    /// The bits of the DisableTransform policy (PickerRegeditOperationForWPF.GetDisableTransform)
    /// the file pane's transform menu items test: those the panes share (TransformControlMenuItem)
    /// and the 2.40 pane's own.
    /// </summary>
    [Flags]
    internal enum PickerDisableTransformation
    {
        DIS_SPID_CONVERTTOPDF = TransformControlMenuItem.ConvertToPDF,
        DIS_SPID_RESIZEPHOTOS = TransformControlMenuItem.ResizePhotos,
        DIS_SPID_CONVERTPHOTOSTOJPEG = TransformControlMenuItem.ConvertPhotos,
        DIS_SPID_REMOVEPERSONALINFO = TransformControlMenuItem.RemovePersonalData,
        DIS_SPID_COMBINEPDF = 16,
        DIS_SPID_WATERMARKPHOTOS = 32,
    }
}
