using System;
using System.Collections.Generic;
using System.Linq;
using CloudStorageService;

namespace CloudStoragePicker
{
    /// <summary>
    /// A recent search of the file pane: the text typed and the filters it ran with. Kept in the
    /// registry as its format string: the text, then the date, kind and size filters as numbers,
    /// separated by tabs.
    /// </summary>
    public class SearchText
    {
        public SearchText(string text, SearchFileDateModified dateModified, SearchFileKind kind, SearchFileSize size)
        {
            Text = text;
            DateModified = dateModified;
            Kind = kind;
            Size = size;
        }

        public string Text { get; private set; }

        public SearchFileDateModified DateModified { get; private set; }

        public SearchFileKind Kind { get; private set; }

        public SearchFileSize Size { get; private set; }

        /// <summary>
        /// The search of a format string; null for a string that holds none.
        /// </summary>
        public static SearchText CreateSearchTextFromFormatString(string format)
        {
            string[] parts = (format ?? string.Empty).Split('\t');
            int date, kind, size;
            if (parts.Length != 4 || parts[0].Length == 0 || !int.TryParse(parts[1], out date)
                || !int.TryParse(parts[2], out kind) || !int.TryParse(parts[3], out size))
                return null;
            return new SearchText(parts[0], (SearchFileDateModified)date, (SearchFileKind)kind, (SearchFileSize)size);
        }

        public string ToFormatString()
        {
            return string.Join("\t", Text, (int)DateModified, (int)Kind, (int)Size);
        }

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>
    /// A folder searched recently: the account (picker auth id), the folder's id and the name
    /// shown. Kept in the registry as its format string, the three separated by tabs.
    /// </summary>
    public class SearchLocation
    {
        public SearchLocation(string pickerAuthId, string folderId, string displayName)
        {
            PickerAuthId = pickerAuthId ?? string.Empty;
            FolderId = folderId;
            DisplayName = displayName;
        }

        public string PickerAuthId { get; private set; }

        public string FolderId { get; private set; }

        public string DisplayName { get; private set; }

        /// <summary>
        /// The searched folder of a format string; null for a string that holds none.
        /// </summary>
        public static SearchLocation CreateSearchLocationFromFormatString(string format)
        {
            string[] parts = (format ?? string.Empty).Split('\t');
            if (parts.Length != 3 || parts[1].Length == 0)
                return null;
            return new SearchLocation(parts[0], parts[1], parts[2]);
        }

        public string ToFormatString()
        {
            return string.Join("\t", PickerAuthId, FolderId, DisplayName);
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}

namespace CloudStoragePicker.CloudSearch
{
    /// <summary>
    /// The file pane's recent searches and searched folders, newest first, at most MaxRecent of
    /// each; an update moves an entry that is there already to the front and, when asked, saves
    /// the list in the registry (PickerRegeditOperationForWPF), where the root page reads it.
    /// </summary>
    public static class SearchManager
    {
        public const int MaxRecent = 10;

        private static readonly List<SearchText> _recentSearchTextList = new List<SearchText>();
        private static readonly List<SearchLocation> _recentSearchLocationList = new List<SearchLocation>();

        public static List<SearchText> RecentSearchTextList
        {
            get { return _recentSearchTextList; }
        }

        public static List<SearchLocation> RecentSearchLocationList
        {
            get { return _recentSearchLocationList; }
        }

        public static void UpdateSearchTextList(string text, SearchOptions options, bool save)
        {
            if (string.IsNullOrWhiteSpace(text))
                return;
            MoveToFront(_recentSearchTextList, new SearchText(text, options.SearchFileDateModified, options.SearchFileKind, options.SearchFileSize),
                s => string.Equals(s.Text, text, StringComparison.CurrentCultureIgnoreCase));
            if (save)
                PickerRegeditOperationForWPF.SetRecentSearchText(_recentSearchTextList.Select(s => s.ToFormatString()).ToArray());
        }

        /// <summary>
        /// Puts the searched folder of the picker first.
        /// </summary>
        public static void UpdateSearchLocationList(IPickerEntry folder, Picker picker, bool save)
        {
            if (folder == null || picker == null)
                return;
            UpdateSearchLocationList(new SearchLocation(picker.PickerAuthId, folder.Id, folder.DisplayName), save);
        }

        public static void UpdateSearchLocationList(SearchLocation location, bool save = true)
        {
            if (location == null)
                return;
            MoveToFront(_recentSearchLocationList, location, l => l.PickerAuthId == location.PickerAuthId && l.FolderId == location.FolderId);
            if (save)
                PickerRegeditOperationForWPF.SetRecentSearchLocation(_recentSearchLocationList.Select(l => l.ToFormatString()).ToArray());
        }

        private static void MoveToFront<T>(List<T> list, T item, Predicate<T> same)
        {
            list.RemoveAll(same);
            list.Insert(0, item);
            if (list.Count > MaxRecent)
                list.RemoveRange(MaxRecent, list.Count - MaxRecent);
        }
    }
}
