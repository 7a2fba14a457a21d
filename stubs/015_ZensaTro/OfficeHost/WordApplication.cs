// Stands in for Word (the Office host of the add-in): open documents with their text, saved to
// and read from files; the Documents collection; the Save As dialog, where the user's choice is
// SaveAsChoice (null: the user cancels).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Word = Microsoft.Office.Interop.Word;

namespace OfficeHost
{
  [UnmanagedFunctionPointer(CallingConvention.StdCall)] delegate int GetPtrFn(IntPtr self, out IntPtr ret);
  [UnmanagedFunctionPointer(CallingConvention.StdCall)] delegate int GetShortFn(IntPtr self, out short ret);
  [UnmanagedFunctionPointer(CallingConvention.StdCall)] delegate int GetIntFn(IntPtr self, out int ret);
  [UnmanagedFunctionPointer(CallingConvention.StdCall)] delegate int CallFn(IntPtr self);
  [UnmanagedFunctionPointer(CallingConvention.StdCall)] delegate int Call3Fn(IntPtr self, Variant a, Variant b, Variant c);
  [UnmanagedFunctionPointer(CallingConvention.StdCall)] delegate int Call5Fn(IntPtr self, Variant a, Variant b, Variant c, Variant d, Variant e);
  [UnmanagedFunctionPointer(CallingConvention.StdCall)] delegate int AddFn(IntPtr self, Variant a, Variant b, Variant c, Variant d, out IntPtr ret);
  [UnmanagedFunctionPointer(CallingConvention.StdCall)] delegate int ItemFn(IntPtr self, int index, out IntPtr ret);
  [UnmanagedFunctionPointer(CallingConvention.StdCall)] delegate int ShowFn(IntPtr self, Variant timeOut, out int ret);

  public sealed class WordApplication
  {
    const int wdFormatDocumentDefault = 16;

    public sealed class Document
    {
      internal IntPtr Native;
      public string FullName;
      public string Text;
      public bool Saved;
      public bool Visible = true;
    }

    readonly List<Document> documents = new List<Document>();
    readonly IntPtr native;

    /// <summary>
    /// What the user picks in the Save As dialog; null when the user cancels it.
    /// </summary>
    public string SaveAsChoice;

    public Document ActiveDocument { get; private set; }

    public IReadOnlyList<Document> Documents { get { return documents; } }

    /// <summary>
    /// Word as the add-in sees it through COM.
    /// </summary>
    public object Application { get; private set; }

    public WordApplication()
    {
      IntPtr dialog = NativeComObject.Create<Word.Dialog>(new ShowFn(ShowSaveAs));
      IntPtr dialogs = NativeComObject.Create<Word.Dialogs>(new ItemFn((IntPtr self, int index, out IntPtr ret) =>
      {
        ret = index == (int)Word.WdWordDialog.wdDialogFileSaveAs ? dialog : IntPtr.Zero;
        return ret == IntPtr.Zero ? unchecked((int)0x80020009) : 0;
      }));
      IntPtr docs = NativeComObject.Create<Word.Documents>(new AddFn(Add));
      native = NativeComObject.Create<Word._Application>(
        new GetPtrFn((IntPtr self, out IntPtr ret) => { ret = ActiveDocument.Native; return 0; }),
        new GetPtrFn((IntPtr self, out IntPtr ret) => { ret = dialogs; return 0; }),
        new GetPtrFn((IntPtr self, out IntPtr ret) => { ret = docs; return 0; }));
      Application = NativeComObject.Wrap<Word._Application>(native);
    }

    /// <summary>
    /// Opens a document from its file, or a new unsaved one ("Document1") when path is null.
    /// </summary>
    public Document Open(string path)
    {
      Document doc = NewDocument(path ?? "Document" + (documents.Count + 1), path == null ? "" : File.ReadAllText(path));
      doc.Saved = path != null;
      ActiveDocument = doc;
      return doc;
    }

    Document NewDocument(string fullName, string text)
    {
      Document doc = new Document { FullName = fullName, Text = text };
      doc.Native = NativeComObject.Create<Word.Document>(
        new GetPtrFn((IntPtr self, out IntPtr ret) => { ret = Marshal.StringToBSTR(doc.FullName); return 0; }),
        new GetShortFn((IntPtr self, out short ret) => { ret = (short)(doc.Saved ? -1 : 0); return 0; }),
        new GetIntFn((IntPtr self, out int ret) => { ret = wdFormatDocumentDefault; return 0; }),
        new Call5Fn((self, fileName, fileFormat, lockComments, password, addToRecent) => SaveAs(doc, fileName.AsString())),
        new CallFn(self => 0),
        new Call3Fn((self, saveChanges, originalFormat, route) => { documents.Remove(doc); return 0; }));
      documents.Add(doc);
      return doc;
    }

    int SaveAs(Document doc, string fileName)
    {
      if (String.IsNullOrEmpty(fileName))
        return unchecked((int)0x80070057);
      File.WriteAllText(fileName, doc.Text);
      doc.FullName = fileName;
      doc.Saved = true;
      return 0;
    }

    /// <summary>
    /// Documents.Add: a new document, based on the template file when one is given.
    /// </summary>
    int Add(IntPtr self, Variant template, Variant newTemplate, Variant documentType, Variant visible, out IntPtr ret)
    {
      string path = template.AsString();
      Document doc = NewDocument("Document" + (documents.Count + 1), path == null ? "" : File.ReadAllText(path));
      doc.Visible = visible.AsInt() != 0;
      ret = doc.Native;
      return 0;
    }

    /// <summary>
    /// The Save As dialog saves the active document under the user's choice: -1 when saved, 0 on
    /// Cancel.
    /// </summary>
    int ShowSaveAs(IntPtr self, Variant timeOut, out int ret)
    {
      ret = 0;
      if (SaveAsChoice == null)
        return 0;
      ret = -1;
      return SaveAs(ActiveDocument, SaveAsChoice);
    }
  }
}
