/*
 * Error categories, numbered from NONE at 0 through FILEVERSIONERROR at 4.
 */
namespace IXVOTIA
{
    internal enum ErrorNum
    {
        NONE,
        INITERROR,
        FILEERROR,
        CONVERTERROR,
        FILEVERSIONERROR
    }
}
