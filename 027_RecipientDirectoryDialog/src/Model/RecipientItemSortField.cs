/*
 * Lists eight recipient fields usable as sort keys, numbered zero to seven.
 */
namespace RecipientDirectoryDialog.Model
{
     public enum RecipientItemSortField
     {
        Source,
        Profile,
        Id,
        DisplayName,
        FirstName,
        LastName,
        Organization,
        Address
    }
}
