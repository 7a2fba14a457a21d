/*
 * Clears selected built-in document properties on GroupDocs.Metadata root packages for
 * word-processing, spreadsheet, presentation and PDF files. Each public method takes an already
 * loaded package plus a RemoveOptions, walks its DocumentData list once and maps each entry, cast
 * to DOCUMENTENUM, to one property. Text properties are set to string.Empty and dates to
 * DateTime.MinValue. The methods share no state and can be called in any order. They only change
 * the package object in memory and contain no save call, so writing the result back to a file
 * happens elsewhere.
 */
using GroupDocs.Metadata.Formats.Document;
// using GroupDocs.Metadata.Formats.Document.OpenDocument; (nothing from it is used)
using System;
// using static SYRITRO.Common.CommonUtility; (that class is not in the repo, and nothing from it is used)

namespace SYRITRO.MetaDataUtil
{
    /// <summary>
    /// Holds one removal method per package type, and the four bodies follow the same switch. An
    /// entry added to DOCUMENTENUM is ignored by every method until each switch gets its own case.
    /// DocumentData is declared as List&lt;object&gt; in RemoveOptions, so the compiler cannot
    /// check what the list holds, and bad entries only show up at run time in the casts below.
    /// </summary>
    class DocumentData : MetaDataBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentData"/> class.
        /// </summary>
        public DocumentData()
        {

        }

        /// <summary>
        /// Removes the word meta data.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        /// <param name="options">The options.</param>
        public void RemoveWordMetaData(WordProcessingRootPackage metadata, RemoveOptions options)
        {
            // Reads options.DocumentData.Count on each pass, so a null DocumentData throws
            // NullReferenceException before any property is touched. An empty list runs no
            // iterations and leaves the package unchanged. Entries are handled independently, so
            // their order in the list does not change the outcome.
            for (var i = 0; i < options.DocumentData.Count; i++)
            {
                // This is an unboxing cast from object. Each element must be a boxed DOCUMENTENUM
                // or a boxed value of exactly its underlying type. Any other boxed type, such as a
                // string or a long, throws InvalidCastException. A null element throws
                // NullReferenceException. Entries after the failing one are not processed, but
                // properties already cleared stay cleared.
                DOCUMENTENUM test = (DOCUMENTENUM)options.DocumentData[i];
                // Each case touches exactly one property, so a duplicate entry is harmless. For
                // example, with the list [Author, Title, Author], the first pass empties Author,
                // the second empties Title, and the third finds Author already empty and skips the
                // write.
                switch (test)
                {
                    case DOCUMENTENUM.Author:
                        // Writes only when the property currently holds text. A null or already
                        // empty value is left untouched, so a property that was null stays null
                        // rather than becoming an empty string.
                        if (!string.IsNullOrEmpty(metadata.DocumentProperties.Author))
                        {
                            metadata.DocumentProperties.Author = string.Empty;
                        }
                        break;
                    case DOCUMENTENUM.Category:
                        if (!string.IsNullOrEmpty(metadata.DocumentProperties.Category))
                        {
                            metadata.DocumentProperties.Category = string.Empty;
                        }
                        break;
                    case DOCUMENTENUM.Comments:
                        if (!string.IsNullOrEmpty(metadata.DocumentProperties.Comments))
                        {
                            metadata.DocumentProperties.Comments = string.Empty;
                        }
                        break;
                    case DOCUMENTENUM.Company:
                        if (!string.IsNullOrEmpty(metadata.DocumentProperties.Company))
                        {
                            metadata.DocumentProperties.Company = string.Empty;
                        }
                        break;
                    case DOCUMENTENUM.HyperlinkBase:
                        if (!string.IsNullOrEmpty(metadata.DocumentProperties.HyperlinkBase))
                        {
                            metadata.DocumentProperties.HyperlinkBase = string.Empty;
                        }
                        break;
                    case DOCUMENTENUM.Keywords:
                        if (!string.IsNullOrEmpty(metadata.DocumentProperties.Keywords))
                        {
                            metadata.DocumentProperties.Keywords = string.Empty;
                        }
                        break;
                    case DOCUMENTENUM.Manager:
                        if (!string.IsNullOrEmpty(metadata.DocumentProperties.Manager))
                        {
                            metadata.DocumentProperties.Manager = string.Empty;
                        }
                        break;
                    case DOCUMENTENUM.Title:
                        if (!string.IsNullOrEmpty(metadata.DocumentProperties.Title))
                        {
                            metadata.DocumentProperties.Title = string.Empty;
                        }
                        break;
                    case DOCUMENTENUM.Subject:
                        if (!string.IsNullOrEmpty(metadata.DocumentProperties.Subject))
                        {
                            metadata.DocumentProperties.Subject = string.Empty;
                        }
                        break;
                    case DOCUMENTENUM.LastSavedBy:
                        if (!string.IsNullOrEmpty(metadata.DocumentProperties.LastSavedBy))
                        {
                            metadata.DocumentProperties.LastSavedBy = string.Empty;
                        }
                        break;
                    case DOCUMENTENUM.ContentStatus:
                        if (!string.IsNullOrEmpty(metadata.DocumentProperties.ContentStatus))
                        {
                            metadata.DocumentProperties.ContentStatus = string.Empty;
                        }
                        break;
                    case DOCUMENTENUM.CreatedDate:
                        // DateTime.MinValue is the value written for a cleared date. Comparing
                        // against it detects a date that is already cleared, so a repeated entry
                        // does no second write.
                        if (metadata.DocumentProperties.CreatedTime != DateTime.MinValue)
                        {
                            metadata.DocumentProperties.CreatedTime = DateTime.MinValue;
                        }
                        break;
                    case DOCUMENTENUM.ModifiedDate:
                        if (metadata.DocumentProperties.LastSavedTime != DateTime.MinValue)
                        {
                            metadata.DocumentProperties.LastSavedTime = DateTime.MinValue;
                        }
                        break;
                    // Numeric values that do not match any named case, including values of an enum
                    // member added later, fall through here and are silently ignored. No error is
                    // reported.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Removes the sheet meta data.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        /// <param name="options">The options.</param>
        public void RemoveSheetMetaData(SpreadsheetRootPackage metadata, RemoveOptions options)
        {
            // Spreadsheet version of the same loop. The same rules apply: a null list throws, an
            // empty list does nothing, and each element must unbox to DOCUMENTENUM.
            for (var i = 0; i < options.DocumentData.Count; i++)
            {
                // Same unboxing cast as in the word-processing method, with the same
                // InvalidCastException for elements of any other type.
                DOCUMENTENUM test = (DOCUMENTENUM)options.DocumentData[i];
                switch (test)
                {
                    case DOCUMENTENUM.Author:
                        // Follows the word-processing rule: the property is emptied only when it
                        // holds text, so null stays null.
                        if (!string.IsNullOrEmpty(metadata.DocumentProperties.Author))
                        {
                            metadata.DocumentProperties.Author = string.Empty;
                        }
                        break;
                    case DOCUMENTENUM.Category:
                        if (!string.IsNullOrEmpty(metadata.DocumentProperties.Category))
                        {
                            metadata.DocumentProperties.Category = string.Empty;
                        }
                        break;
                    case DOCUMENTENUM.Comments:
                        if (!string.IsNullOrEmpty(metadata.DocumentProperties.Comments))
                        {
                            metadata.DocumentProperties.Comments = string.Empty;
                        }
                        break;
                    case DOCUMENTENUM.Company:
                        if (!string.IsNullOrEmpty(metadata.DocumentProperties.Company))
                        {
                            metadata.DocumentProperties.Company = string.Empty;
                        }
                        break;
                    case DOCUMENTENUM.HyperlinkBase:
                        if (!string.IsNullOrEmpty(metadata.DocumentProperties.HyperlinkBase))
                        {
                            metadata.DocumentProperties.HyperlinkBase = string.Empty;
                        }
                        break;
                    case DOCUMENTENUM.Keywords:
                        if (!string.IsNullOrEmpty(metadata.DocumentProperties.Keywords))
                        {
                            metadata.DocumentProperties.Keywords = string.Empty;
                        }
                        break;
                    case DOCUMENTENUM.Manager:
                        if (!string.IsNullOrEmpty(metadata.DocumentProperties.Manager))
                        {
                            metadata.DocumentProperties.Manager = string.Empty;
                        }
                        break;
                    case DOCUMENTENUM.Title:
                        if (!string.IsNullOrEmpty(metadata.DocumentProperties.Title))
                        {
                            metadata.DocumentProperties.Title = string.Empty;
                        }
                        break;
                    case DOCUMENTENUM.Subject:
                        if (!string.IsNullOrEmpty(metadata.DocumentProperties.Subject))
                        {
                            metadata.DocumentProperties.Subject = string.Empty;
                        }
                        break;
                    case DOCUMENTENUM.LastSavedBy:
                        if (!string.IsNullOrEmpty(metadata.DocumentProperties.LastSavedBy))
                        {
                            metadata.DocumentProperties.LastSavedBy = string.Empty;
                        }
                        break;
                    case DOCUMENTENUM.ContentStatus:
                        if (!string.IsNullOrEmpty(metadata.DocumentProperties.ContentStatus))
                        {
                            metadata.DocumentProperties.ContentStatus = string.Empty;
                        }
                        break;
                    // The spreadsheet package names its dates CreatedTime and LastSavedTime.
                    // CreatedDate and ModifiedDate entries are mapped onto those two properties.
                    case DOCUMENTENUM.CreatedDate:
                        if (metadata.DocumentProperties.CreatedTime != DateTime.MinValue)
                        {
                            metadata.DocumentProperties.CreatedTime = DateTime.MinValue;
                        }
                        break;
                    case DOCUMENTENUM.ModifiedDate:
                        if (metadata.DocumentProperties.LastSavedTime != DateTime.MinValue)
                        {
                            metadata.DocumentProperties.LastSavedTime = DateTime.MinValue;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Removes the PPT meta data.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        /// <param name="options">The options.</param>
        public void RemovePptMetaData(PresentationRootPackage metadata, RemoveOptions options)
        {
            // Presentation version of the loop. It matches the other two Office-style methods
            // except for the ModifiedDate case below.
            for (var i = 0; i < options.DocumentData.Count; i++)
            {
                // Same unboxing cast, so any element that is not a boxed DOCUMENTENUM value throws
                // here.
                DOCUMENTENUM test = (DOCUMENTENUM)options.DocumentData[i];
                switch (test)
                {
                    case DOCUMENTENUM.Author:
                        if (!string.IsNullOrEmpty(metadata.DocumentProperties.Author))
                        {
                            metadata.DocumentProperties.Author = string.Empty;
                        }
                        break;
                    case DOCUMENTENUM.Category:
                        if (!string.IsNullOrEmpty(metadata.DocumentProperties.Category))
                        {
                            metadata.DocumentProperties.Category = string.Empty;
                        }
                        break;
                    case DOCUMENTENUM.Comments:
                        if (!string.IsNullOrEmpty(metadata.DocumentProperties.Comments))
                        {
                            metadata.DocumentProperties.Comments = string.Empty;
                        }
                        break;
                    case DOCUMENTENUM.Company:
                        if (!string.IsNullOrEmpty(metadata.DocumentProperties.Company))
                        {
                            metadata.DocumentProperties.Company = string.Empty;
                        }
                        break;
                    case DOCUMENTENUM.HyperlinkBase:
                        if (!string.IsNullOrEmpty(metadata.DocumentProperties.HyperlinkBase))
                        {
                            metadata.DocumentProperties.HyperlinkBase = string.Empty;
                        }
                        break;
                    case DOCUMENTENUM.Keywords:
                        if (!string.IsNullOrEmpty(metadata.DocumentProperties.Keywords))
                        {
                            metadata.DocumentProperties.Keywords = string.Empty;
                        }
                        break;
                    case DOCUMENTENUM.Manager:
                        if (!string.IsNullOrEmpty(metadata.DocumentProperties.Manager))
                        {
                            metadata.DocumentProperties.Manager = string.Empty;
                        }
                        break;
                    case DOCUMENTENUM.Title:
                        if (!string.IsNullOrEmpty(metadata.DocumentProperties.Title))
                        {
                            metadata.DocumentProperties.Title = string.Empty;
                        }
                        break;
                    case DOCUMENTENUM.Subject:
                        if (!string.IsNullOrEmpty(metadata.DocumentProperties.Subject))
                        {
                            metadata.DocumentProperties.Subject = string.Empty;
                        }
                        break;
                    case DOCUMENTENUM.LastSavedBy:
                        if (!string.IsNullOrEmpty(metadata.DocumentProperties.LastSavedBy))
                        {
                            metadata.DocumentProperties.LastSavedBy = string.Empty;
                        }
                        break;
                    case DOCUMENTENUM.ContentStatus:
                        if (!string.IsNullOrEmpty(metadata.DocumentProperties.ContentStatus))
                        {
                            metadata.DocumentProperties.ContentStatus = string.Empty;
                        }
                        break;
                    // The created date is reset through the typed CreatedTime setter, the same way
                    // as the other two Office-style packages.
                    case DOCUMENTENUM.CreatedDate:
                        if (metadata.DocumentProperties.CreatedTime != DateTime.MinValue)
                        {
                            metadata.DocumentProperties.CreatedTime = DateTime.MinValue;
                        }
                        break;
                    case DOCUMENTENUM.ModifiedDate:
                        if (metadata.DocumentProperties.LastSavedTime != DateTime.MinValue)
                        {
                            // The current value is read through the typed LastSavedTime property.
                            // The reset, however, goes through the generic Set call with the name
                            // "LastSavedTime" and DateTime.MinValue. Keep the name string exactly
                            // as written, because it is not checked by the compiler and a typo
                            // would only fail at run time.
                            metadata.DocumentProperties.Set("LastSavedTime", DateTime.MinValue);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Removes the PDF meta data.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        /// <param name="options">The options.</param>
        public void RemovePdfMetaData(PdfRootPackage metadata, RemoveOptions options)
        {
            // PDF version of the loop. It mixes typed setters (Author, Keywords, Title, Subject,
            // CreatedDate, ModifiedDate) with name-based Set calls for the remaining entries.
            for (var i = 0; i < options.DocumentData.Count; i++)
            {
                // Same unboxing cast, with the same exceptions for null elements or elements of
                // another type.
                DOCUMENTENUM test = (DOCUMENTENUM)options.DocumentData[i];
                switch (test)
                {
                    case DOCUMENTENUM.Author:
                        // Typed text properties here keep the read-then-clear pattern, so they are
                        // written only when they currently hold text.
                        if (!string.IsNullOrEmpty(metadata.DocumentProperties.Author))
                        {
                            metadata.DocumentProperties.Author = string.Empty;
                        }
                        break;
                    case DOCUMENTENUM.Category:
                        // Unlike the typed cases, the name-based Set calls write string.Empty
                        // without reading the current value first. They therefore run on every
                        // matching entry, including duplicates and properties that are already
                        // empty. The name strings are matched only at run time, so renaming them
                        // breaks the lookup without a compile error.
                        metadata.DocumentProperties.Set("Category", string.Empty);
                        break;
                    case DOCUMENTENUM.Comments:
                        metadata.DocumentProperties.Set("Comments", string.Empty);
                        break;
                    case DOCUMENTENUM.Company:
                        metadata.DocumentProperties.Set("Company", string.Empty);
                        break;
                    case DOCUMENTENUM.HyperlinkBase:
                        metadata.DocumentProperties.Set("HyperlinkBase", string.Empty);
                        break;
                    case DOCUMENTENUM.Keywords:
                        if (!string.IsNullOrEmpty(metadata.DocumentProperties.Keywords))
                        {
                            metadata.DocumentProperties.Keywords = string.Empty;
                        }
                        break;
                    case DOCUMENTENUM.Manager:
                        metadata.DocumentProperties.Set("Manager", string.Empty);
                        break;
                    case DOCUMENTENUM.Title:
                        if (!string.IsNullOrEmpty(metadata.DocumentProperties.Title))
                        {
                            metadata.DocumentProperties.Title = string.Empty;
                        }
                        break;
                    case DOCUMENTENUM.Subject:
                        if (!string.IsNullOrEmpty(metadata.DocumentProperties.Subject))
                        {
                            metadata.DocumentProperties.Subject = string.Empty;
                        }
                        break;
                    case DOCUMENTENUM.LastSavedBy:
                        // LastSavedBy and ContentStatus are also cleared by name, unconditionally,
                        // in the same way as Category through Manager above.
                        metadata.DocumentProperties.Set("LastSavedBy", string.Empty);
                        break;
                    case DOCUMENTENUM.ContentStatus:
                        metadata.DocumentProperties.Set("ContentStatus", string.Empty);
                        break;
                    case DOCUMENTENUM.CreatedDate:
                        // PDF dates use the typed CreatedDate and ModifiedDate properties rather
                        // than the CreatedTime and LastSavedTime names used by the Office-style
                        // packages. DateTime.MinValue still serves as the cleared value.
                        if (metadata.DocumentProperties.CreatedDate != DateTime.MinValue)
                        {
                            metadata.DocumentProperties.CreatedDate = DateTime.MinValue;
                        }
                        break;
                    case DOCUMENTENUM.ModifiedDate:
                        // The same MinValue comparison means a repeated ModifiedDate entry skips
                        // the second write.
                        if (metadata.DocumentProperties.ModifiedDate != DateTime.MinValue)
                        {
                            metadata.DocumentProperties.ModifiedDate = DateTime.MinValue;
                        }
                        break;
                    // Unmatched enum values are ignored here too, so an entry can be valid for one
                    // package type and still have no effect on another package type that lacks a
                    // case for it.
                    default:
                        break;
                }
            }
        }
    }
}
