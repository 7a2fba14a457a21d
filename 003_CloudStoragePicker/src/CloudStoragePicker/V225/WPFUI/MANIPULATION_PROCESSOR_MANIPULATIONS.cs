namespace CloudStoragePicker.V225.WPFUI
{
    /// <summary>
    /// The values are single bits, so they can be combined; ALL is 15 = 1|2|4|8.
    /// </summary>
    public enum MANIPULATION_PROCESSOR_MANIPULATIONS
    {
        MANIPULATION_NONE = 0,
        MANIPULATION_TRANSLATE_X = 1,
        MANIPULATION_TRANSLATE_Y = 2,
        MANIPULATION_SCALE = 4,
        MANIPULATION_ROTATE = 8,
        MANIPULATION_ALL = 15
    }
}
