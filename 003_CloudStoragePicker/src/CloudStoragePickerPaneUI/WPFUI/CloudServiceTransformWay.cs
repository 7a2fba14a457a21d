namespace CloudStoragePickerPaneUI.WPFUI
{
    /// <summary>
    /// The WPFUI cloud page's names of the conversions it hands the host (OnFilePaneTransform),
    /// the same numbers as TransformType.
    /// </summary>
    public enum CloudServiceTransformWay
    {
        Word2PDF = TransformType.ConvertToPDF,
        PDF2Word = TransformType.ConvertFromPDF,
        MergePDF = TransformType.CombinePDF,
        SignPDF = TransformType.SignPDF,
        Compress = TransformType.ResizePhotos,
        RemovePersonalData = TransformType.RemovePersonalData,
        PhotoConvert = TransformType.ConvertPhotos,
        PhotoWatermark = TransformType.Watermark,
    }
}
