// Stands in for Word (the Office host of the add-in): open documents with their text, saved to
// and read from files; the Documents collection; the Save As dialog, where the user's choice is
// SaveAsChoice (null: the user cancels); comparing documents into tracked revisions, which
// RejectAllRevisions takes back.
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
      /// <summary>
      /// The text before the tracked revisions (what rejecting them all gives); null when none.
      /// </summary>
      public string Original;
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
      Dictionary<string, Func<Variant[], int>> byName = new Dictionary<string, Func<Variant[], int>>
      {
        { "Compare", args => Compare(doc, args) },
      };
      doc.Native = NativeComObject.Create<Word.Document>(byName,
        new GetPtrFn((IntPtr self, out IntPtr ret) => { ret = Marshal.StringToBSTR(doc.FullName); return 0; }),
        new GetShortFn((IntPtr self, out short ret) => { ret = (short)(doc.Saved ? -1 : 0); return 0; }),
        new GetIntFn((IntPtr self, out int ret) => { ret = wdFormatDocumentDefault; return 0; }),
        new Call5Fn((self, fileName, fileFormat, lockComments, password, addToRecent) => SaveAs(doc, fileName.AsString())),
        new CallFn(self => RejectAllRevisions(doc)),
        new Call3Fn((self, saveChanges, originalFormat, route) => { documents.Remove(doc); return 0; }));
      documents.Add(doc);
      return doc;
    }

    /// <summary>
    /// Document.Compare(Name, AuthorName, CompareTarget, ...): doc is the original, the document
    /// named Name the revised one. The target (0: the named document, 1: doc) then shows the
    /// revised text as revisions of the original.
    /// </summary>
    int Compare(Document doc, Variant[] args)
    {
      string name = args.Length > 0 ? args[0].AsString() : null;
      Document revised = documents.Find(d => d.FullName == name);
      int? target = args.Length > 2 ? args[2].AsInt() : null;
      if (revised == null || (target ?? 0) > 1)
        return unchecked((int)0x80070057);
      Document marked = target == 1 ? doc : revised;
      string original = doc.Text;
      marked.Text = revised.Text;
      marked.Original = original;
      return 0;
    }

    int RejectAllRevisions(Document doc)
    {
      if (doc.Original != null)
        doc.Text = doc.Original;
      doc.Original = null;
      return 0;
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
