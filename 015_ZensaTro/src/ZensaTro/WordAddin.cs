/*
 * Lets the add-in work on Word's active document: GetOfficeDoc wraps it in a WordDocument, and the
 * base class receives the document's full name. Save runs Word's Save As dialog, and SaveCopyAs
 * writes the document to a given file through a hidden second document. Each COM object fetched is
 * released in a finally block, and the finalizer releases the document itself.
 */
using System;
using Word = Microsoft.Office.Interop.Word;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ZensaTro
{
  class WordAddin : OfficeAddin
  {
    Word._Application wordApp;

    public WordAddin(Word._Application app)
    {
      wordApp = app;
    }

    protected override OfficeDocument GetOfficeDoc()
    {
      return new WordDocument(wordApp);
    }

    class WordDocument : OfficeDocument
    {
      protected Word.Document currentDoc;
      Word._Application wordApp;

      public WordDocument(Word._Application app)
        : base(app.ActiveDocument.FullName)
      {
        this.wordApp = app;
        this.currentDoc = app.ActiveDocument;
      }
      ~WordDocument()
      { 
        DisposeCom();
      }

      public override bool Save()
      {
        Word.Dialogs wordDialogs = wordApp.Dialogs;
        try
        {
          Word.Dialog wordDialog = wordDialogs[Word.WdWordDialog.wdDialogFileSaveAs];
          try
          {
            for (; ; )
            {
              try
              {
                // Show returns -1 when the user confirms, and any other result makes Save return
                // false. An exception offers Retry, which reopens the dialog, or Cancel, which
                // returns false.
                if (-1 != wordDialog.Show())
                  return false;
                break;
              }
              catch (Exception ex)
              {
                if (DialogResult.Retry != MessageBox.Show(ex.Message, ex.Source, MessageBoxButtons.RetryCancel, MessageBoxIcon.Exclamation))
                  return false;
              }
            }
          }
          finally
          {
            Marshal.ReleaseComObject(wordDialog);
          }
        }
        finally
        {
          Marshal.ReleaseComObject(wordDialogs);
        }
        // The dialog may have saved under a new name, so the base is refreshed with the current
        // FullName before Saved is reported.
        Refresh(currentDoc.FullName);
        return currentDoc.Saved;
      }

      public override void SaveCopyAs(string filename)
      {
        Word.Documents documents = wordApp.Documents;
        try
        {
          Word._Document savedCopy;
          // For an IsNew document, a hidden blank document is saved to filename. The current
          // document is then compared against it through a late-bound Compare call, with
          // Type.Missing for skipped optional arguments. The blank copy's revisions are rejected,
          // and it is saved again and closed.
          if (IsNew)
          {
            Word._Document blankCopy = documents.Add(Visible: false);
            try
            {
              blankCopy.SaveAs(filename, this.currentDoc.SaveFormat, AddToRecentFiles: false);
              this.currentDoc.GetType().InvokeMember("Compare",
                System.Reflection.BindingFlags.InvokeMethod,
                null,
                this.currentDoc,
                new Object[] { blankCopy.FullName, Type.Missing, 0, true, true, false, Type.Missing, Type.Missing }
              );
              blankCopy.RejectAllRevisions();
              blankCopy.SaveAs(filename, this.currentDoc.SaveFormat, AddToRecentFiles: false);
              blankCopy.Close(Word.WdSaveOptions.wdDoNotSaveChanges);
            }
            finally
            {
              Marshal.ReleaseComObject(blankCopy);
            }
            return;
          }
          // Otherwise a hidden document is created from the current file's FullName, saved to
          // filename in the same format, and closed without saving changes.
          savedCopy = documents.Add(this.currentDoc.FullName, Visible: false);
          try
          {
            savedCopy.SaveAs(filename, this.currentDoc.SaveFormat, AddToRecentFiles: false);
            savedCopy.Close(Word.WdSaveOptions.wdDoNotSaveChanges);
          }
          finally
          {
            Marshal.ReleaseComObject(savedCopy);
          }
        }
        finally
        {
          Marshal.ReleaseComObject(documents);
        }
      }

      protected override void DisposeCom()
      {
        Marshal.ReleaseComObject(currentDoc);
      }
    }
  }
}
