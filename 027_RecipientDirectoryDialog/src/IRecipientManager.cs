/*
 * Contract for the object that takes native provider arrays with their counts and then returns
 * lookups keyed by integer, holding short descriptions, icons and maximum message lengths.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace RecipientDirectoryDialog
{
    public interface IRecipientManager
    {
        void SetRecipientProviders(IntPtr providerArray, int num);

        void SetNotificationProviders(IntPtr providerArray, int num);

        Dictionary<int, string> GetShortDescriptionDictionary();

        Dictionary<int, ImageSource> GetIconDictionary();

        Dictionary<int, int> GetMaxMessageLengthDictionary();
        
        List<int> GetRecipientsProviderIds();
    }
}
