/*
 * Three grouping views for contacts: by name, by company and by source.
 */
using RecipientDirectoryDialog.Model;
namespace RecipientDirectoryDialog
{
    public enum ViewType
    {
        ByName,
        ByCompany,
        BySource
    }
}
