/*
 * Defines the message values sent to the parent window as WM_COMMAND notifications by the WPF
 * callbacks and notification managers. The PM_ values go in the low word of wParam, and some
 * senders put extra data in the high word.
 */
namespace MiveRa
{
    internal static class ShareCommands
    {
        /// <summary>
        /// Standard Win32 WM_COMMAND message number. Every PM_ code below travels inside it rather
        /// than as a message of its own.
        /// </summary>
        public const uint WM_COMMAND = 0x0111;

        /// <summary>
        /// Command IDs compared by the parent window's WM_COMMAND handler. They have to fit in 16
        /// bits, because several senders shift other data into the high word of the same wParam.
        /// </summary>
        public const uint PM_ONPREVIEWHANDLERPATH = 9896;
        public const uint PM_ONGETNOTIFICATION = 9898;
        public const uint PM_UPDATEFILEPANECLOUDRIBBONSTATE = 9923;
        public const uint PM_GETWZPROPERTY = 9924;
        public const uint PM_ACTIONGETENCRYPTIONENABLE = 9938;
        public const uint PM_ACTIONCLICKPLUSBUTTON = 9942;
        public const uint PM_ACTIONCONVERTFILEPANEDOWNLOADLIST = 9943;
        public const uint PM_UPDATEFILEPANECOLUMNWIDTH = 9946;
        public const uint PM_OFFPANECHANGESELECTION = 9954;
        public const uint PM_CREATEDOWNLOADLIST = 9956;
        public const uint PM_UPDATEFILEPANESMRIBBONSTATE = 9960;
        public const uint PM_UPDATEFILEPANEIMRIBBONSTATE = 9961;
        public const uint PM_PROVIDERNAME = 9962;
        public const uint PM_SHARESUCCESS = 9963;
        public const uint PM_POSTLOCKWINZIP = 9966;
        public const uint PM_CHECKNOTIFICATIONRESTRICTIONS = 9969;
        public const uint PM_ACTIONPANEBUTTONSTATECHANGE = 9971;
        public const uint PM_ACTIONPANEBUTTONCLICK = 9973;
        public const uint PM_SETCONTEXTVIEW = 9978;
        public const uint PM_UNDOEXECUTE = 12002;
        public const uint PM_FILEPANE_SORT_COLUMN_EXECUTE = 12017;
        public const uint PM_FILEPANE_ASC_DESC_EXECUTE = 12019;
        public const uint PM_FILEPANE_SETVIEW_EXECUTE = 12036;
        public const uint PM_ACTIONPREVIEWSELECTPREV = 12039;
        public const uint PM_TRANSFORMATION = 12042;
        public const uint PM_ACTIONFILEMANAGEROPTION = 12043;
        public const uint PM_CHANGESCROLLBARVISIBILITY = 12089;
        public const uint PM_VALIDATECLIENTVERSIONFORPREVIEW = 12091;
        public const uint PM_ONIGNOREPREVIEWCHANGES = 12093;
        public const uint PM_ONACTIONPANEOPEN = 12094;
        public const uint PM_ONSAVEPREVIEWCHANGES = 12095;
        public const uint PM_ONPREPAREPREVIEWFULLDATA = 12096;
        public const uint PM_ACTIONPREVIEWBUTTON = 12098;
        public const uint PM_ZIPANDSHAREEXECUTE = 12100;
    }
}
