/*
 * Loads a result file into a list of image frames or text pages and serves one page at a time to
 * the preview pane. UpdateFileToPreview reads the file off the UI thread and resets the page count
 * through the view's dispatcher. UpdatePreviewImageAsync and TurnToNextPage then pick pages by
 * index, image frames first and text pages after, and raise PageUpdateFinishEvent. A text page is
 * drawn into a frozen bitmap only when it is shown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using PIIScanner.WPFUI.Model;
using PIIScanner.WPFUI.Utils;

namespace PIIScanner.WPFUI.ViewModel
{
    /// <summary>
    /// Page preview of a result file. Images are shown frame by frame (one page per frame) and
    /// text files page by page; other types have no page renderer here and show no page.
    /// </summary>
    internal class PreviewPageViewModel : ViewModelBase
    {
        private const int LinesPerPage = 60;

        private PIIScannerViewModel _pIIScannerViewModel;
        private List<BitmapSource> _imagePages = new List<BitmapSource>();
        private List<string> _textPages = new List<string>();
        private int _previewPageNumber;
        private int _totalPageCount;
        private BitmapSource _previewPageImage;

        public PreviewPageViewModel(PIIScannerViewModel pIIScannerViewModel, Action<bool> adjustPaneCursor)
            : base(pIIScannerViewModel.Owner, adjustPaneCursor)
        {
            _pIIScannerViewModel = pIIScannerViewModel;
        }

        /// <summary>
        /// Raised after a page image has been set.
        /// </summary>
        public event Action PageUpdateFinishEvent;

        /// <summary>
        /// Shows the exception message in a warning box over the scanner window and returns true.
        /// </summary>
        protected override bool HandleException(Exception ex)
        {
            FlatMessageWindows.DisplayWarningMessage(_pIIScannerViewModel.PIIScannerView.WindowHandle, ex.Message);
            return true;
        }

        public int PreviewPageNumber
        {
            get { return _previewPageNumber; }
            private set { _previewPageNumber = value; Notify("PreviewPageNumber"); }
        }

        public int TotalPageCount
        {
            get { return _totalPageCount; }
            private set { _totalPageCount = value; Notify("TotalPageCount"); }
        }

        public BitmapSource PreviewPageImage
        {
            get { return _previewPageImage; }
            private set { _previewPageImage = value; Notify("PreviewPageImage"); }
        }

        /// <summary>
        /// Loads the file's pages; runs off the UI thread, so decoded frames are frozen.
        /// </summary>
        public void UpdateFileToPreview(string filePath)
        {
            // New lists are filled locally and swapped in only at the end, so the old pages stay
            // in place if reading throws.
            var imagePages = new List<BitmapSource>();
            var textPages = new List<string>();
            // Lowercased so the extension matches regardless of its letter case.
            string extension = Path.GetExtension(filePath).ToLowerInvariant();

            if (ScanItem.ImageFileType.Contains(extension))
            {
                using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    // OnLoad reads all pixel data at once, so the frames stay usable after the
                    // stream closes at the end of the using block.
                    BitmapDecoder decoder = BitmapDecoder.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    foreach (BitmapFrame frame in decoder.Frames)
                    {
                        frame.Freeze();
                        imagePages.Add(frame);
                    }
                }
            }
            else if (extension == ".txt" || extension == ".csv")
            {
                string[] lines = File.ReadAllLines(filePath);
                // Example: 130 lines give pages of 60, 60 and 10 lines, and an empty file gives no
                // pages.
                for (int i = 0; i < lines.Length; i += LinesPerPage)
                {
                    textPages.Add(string.Join(Environment.NewLine, lines.Skip(i).Take(LinesPerPage)));
                }
            }

            _imagePages = imagePages;
            _textPages = textPages;
            // The bindable properties are set on the UI thread. Clearing the image makes the next
            // call with index 0 draw page 1 instead of treating it as already shown.
            _pIIScannerViewModel.PIIScannerView.Dispatcher.Invoke(() =>
            {
                TotalPageCount = imagePages.Count + textPages.Count;
                PreviewPageNumber = TotalPageCount > 0 ? 1 : 0;
                PreviewPageImage = null;
            });
        }

        /// <summary>
        /// Shows the page at index (from 0). forceUpdate draws it again even when it is the page
        /// shown.
        /// </summary>
        public Task UpdatePreviewImageAsync(int index, bool forceUpdate)
        {
            // Example: with page 3 shown, index 2 returns at once unless forceUpdate is set. An
            // index outside the page range is ignored.
            if (index < 0 || index >= TotalPageCount || (!forceUpdate && index == PreviewPageNumber - 1 && PreviewPageImage != null))
            {
                // The work is done synchronously, and the returned task is already complete.
                return Task.FromResult(0);
            }

            // Indexes below the image count pick an image frame and the rest pick a text page, so
            // with 0 images index 0 is text page 0.
            PreviewPageImage = index < _imagePages.Count ? _imagePages[index] : RenderTextPage(_textPages[index - _imagePages.Count]);
            PreviewPageNumber = index + 1;
            PageUpdateFinishEvent?.Invoke();
            return Task.FromResult(0);
        }

        public void TurnToNextPage(bool isPageDown)
        {
            // Moving up from page 1 gives index -1, and moving down from the last page gives the
            // page count. Both fall outside the range and change nothing.
            int index = PreviewPageNumber - 1 + (isPageDown ? 1 : -1);
            UpdatePreviewImageAsync(index, false);
        }

        private static BitmapSource RenderTextPage(string text)
        {
            var formattedText = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface("Consolas"), 12, Brushes.Black) { MaxTextWidth = 760 };
            // The 28-unit margin on each side of the 760-unit text width makes up the 816 width.
            int width = 816;
            // The height grows past 1056 for long text: formatted text 1200 high gives 1256, where
            // 56 is the top and bottom margins of 28.
            int height = Math.Max(1056, (int)formattedText.Height + 56);

            var visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
            {
                context.DrawRectangle(Brushes.White, null, new Rect(0, 0, width, height));
                context.DrawText(formattedText, new Point(28, 28));
            }
            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            // Frozen so the bitmap can be handed to the UI binding.
            bitmap.Freeze();
            return bitmap;
        }
    }
}
