using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Microsoft.Win32;

namespace GalroVel.Controls
{
    /// <summary>
    /// The preview pane: images are drawn here with zoom and drag; other files are shown by the
    /// shell preview handler registered for their extension (IPreviewHandler).
    /// </summary>
    public class PreviewHandle : WindowsFormsHost
    {
        [ComImport, Guid("8895b1c6-b41f-4c1c-a562-0d564250836f"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IPreviewHandler
        {
            void SetWindow(IntPtr hwnd, ref RECT rect);
            void SetRect(ref RECT rect);
            void DoPreview();
            void Unload();
            void SetFocus();
            void QueryFocus(out IntPtr phwnd);
            [PreserveSig]
            uint TranslateAccelerator(ref Message pmsg);
        }

        [ComImport, Guid("b7d14566-0509-4cce-a71f-0a554233bd9b"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IInitializeWithFile
        {
            void Initialize([MarshalAs(UnmanagedType.LPWStr)] string pszFilePath, uint grfMode);
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int left, top, right, bottom;

            public RECT(Rectangle r)
            {
                left = r.Left;
                top = r.Top;
                right = r.Right;
                bottom = r.Bottom;
            }
        }

        private const string PreviewHandlerKey = "{8895b1c6-b41f-4c1c-a562-0d564250836f}";

        private readonly PreviewPanel _panel = new PreviewPanel();
        private IPreviewHandler _handler;

        /// <summary>
        /// The mouse over the preview (a WinForms surface): drag and wheel-zoom of images.
        /// </summary>
        public event MouseEventHandler ImageMouseDown;
        public event MouseEventHandler ImageMouseUp;
        public event MouseEventHandler ImageMouseMove;
        public event MouseEventHandler ImageMouseWheel;

        public PreviewHandle()
        {
            Child = _panel;
            _panel.MouseDown += (s, e) => ImageMouseDown?.Invoke(this, e);
            _panel.MouseUp += (s, e) => ImageMouseUp?.Invoke(this, e);
            _panel.MouseMove += (s, e) => ImageMouseMove?.Invoke(this, e);
            _panel.MouseWheel += (s, e) => ImageMouseWheel?.Invoke(this, e);
            _panel.Resize += (s, e) =>
            {
                if (_handler != null)
                {
                    RECT rect = new RECT(_panel.ClientRectangle);
                    _handler.SetRect(ref rect);
                }
            };
        }

        public void ClearPreview()
        {
            if (_handler != null)
            {
                try
                {
                    _handler.Unload();
                }
                catch (COMException)
                {
                }
                Marshal.FinalReleaseComObject(_handler);
                _handler = null;
            }
            _panel.SetImage(null);
        }

        public void SetPreviewBackground(Color color)
        {
            _panel.BackColor = color.A == 0 ? SystemColors.Window : color;
        }

        public bool PreviewFile(string filePath)
        {
            ClearPreview();
            try
            {
                _panel.SetImage(Image.FromFile(filePath));
                return true;
            }
            catch (Exception)
            {
            }
            Guid clsid;
            if (!TryGetPreviewHandler(Path.GetExtension(filePath), out clsid))
            {
                return false;
            }
            try
            {
                object handler = Activator.CreateInstance(Type.GetTypeFromCLSID(clsid));
                IInitializeWithFile init = handler as IInitializeWithFile;
                if (init == null)
                {
                    Marshal.FinalReleaseComObject(handler);
                    return false;
                }
                init.Initialize(filePath, 0);
                _handler = (IPreviewHandler)handler;
                RECT rect = new RECT(_panel.ClientRectangle);
                _handler.SetWindow(_panel.Handle, ref rect);
                _handler.DoPreview();
                return true;
            }
            catch (Exception)
            {
                ClearPreview();
                return false;
            }
        }

        private static bool TryGetPreviewHandler(string extension, out Guid clsid)
        {
            clsid = Guid.Empty;
            using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(extension + @"\ShellEx\" + PreviewHandlerKey))
            {
                string value = key?.GetValue(string.Empty) as string;
                return value != null && Guid.TryParse(value, out clsid);
            }
        }

        public void ZoomImage(double scale)
        {
            _panel.Zoom(scale);
        }

        public double GetActualSizeScale()
        {
            return _panel.GetActualSizeScale();
        }

        public void OnMoveImage(int dx, int dy)
        {
            _panel.Move(dx, dy);
        }

        public void SaveMoveImage()
        {
            _panel.SaveMove();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ClearPreview();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Draws the image fitted to the panel times the zoom, moved by the drag offset.
        /// </summary>
        private class PreviewPanel : Panel
        {
            private Image _image;
            private double _zoom = 1;
            private Point _offset;
            private Point _savedOffset;

            public PreviewPanel()
            {
                DoubleBuffered = true;
                ResizeRedraw = true;
            }

            public void SetImage(Image image)
            {
                _image?.Dispose();
                _image = image;
                _zoom = 1;
                _offset = _savedOffset = Point.Empty;
                Invalidate();
            }

            private double FitScale()
            {
                if (_image == null || _image.Width == 0 || _image.Height == 0)
                {
                    return 1;
                }
                return Math.Min(1.0, Math.Min((double)ClientSize.Width / _image.Width, (double)ClientSize.Height / _image.Height));
            }

            public void Zoom(double zoom)
            {
                _zoom = Math.Max(1, zoom);
                Invalidate();
            }

            public double GetActualSizeScale()
            {
                double fit = FitScale();
                return fit <= 0 ? 1 : 1 / fit;
            }

            public void Move(int dx, int dy)
            {
                _offset = new Point(_savedOffset.X + dx, _savedOffset.Y + dy);
                Invalidate();
            }

            public void SaveMove()
            {
                _savedOffset = _offset;
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                if (_image == null)
                {
                    return;
                }
                double scale = FitScale() * _zoom;
                int width = (int)(_image.Width * scale);
                int height = (int)(_image.Height * scale);
                int x = (ClientSize.Width - width) / 2 + _offset.X;
                int y = (ClientSize.Height - height) / 2 + _offset.Y;
                e.Graphics.DrawImage(_image, x, y, width, height);
            }
        }
    }
}
