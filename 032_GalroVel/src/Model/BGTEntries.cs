/*
 * Observable list of IBGTEntry items that folder views bind to. Update replaces the contents in
 * place: it clears the list, then copies every item from another list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using GalroVel.CommonUtils;

namespace GalroVel.Model
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class BGTEntries : ObservableCollection<IBGTEntry>
    {
        public BGTEntries() : base()
        {

        }
        public BGTEntries(List<IBGTEntry> entryList) : base(entryList) { }

        public void Update(BGTEntries entries)
        {
            this.ClearItems();
            this.CopyFrom(entries);
        }
    }
}
