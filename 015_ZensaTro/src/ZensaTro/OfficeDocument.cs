using System;

namespace ZensaTro
{
  /// <summary>
  /// A document of the host application, named by its full name. A document never saved has a
  /// bare name without a folder, such as "Document1".
  /// </summary>
  abstract class OfficeDocument : IDisposable
  {
    protected OfficeDocument(string fullName)
    {
      Refresh(fullName);
    }

    public string FullName { get; private set; }

    public bool IsNew { get; private set; }

    /// <summary>
    /// Takes the document's name again after the application may have changed it.
    /// </summary>
    protected void Refresh(string fullName)
    {
      FullName = fullName;
      IsNew = fullName.IndexOfAny(new[] { '\\', '/' }) < 0;
    }

    /// <summary>
    /// Saves the document through the application's Save As dialog; false when not saved.
    /// </summary>
    public abstract bool Save();

    /// <summary>
    /// Writes the document's current content to filename; the open document keeps its name.
    /// </summary>
    public abstract void SaveCopyAs(string filename);

    protected abstract void DisposeCom();

    public void Dispose()
    {
      DisposeCom();
      GC.SuppressFinalize(this);
    }
  }
}
