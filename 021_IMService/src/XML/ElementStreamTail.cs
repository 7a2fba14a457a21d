/*
 * Stands for the closing stream:stream tag, fixed as a SecondHalf element.
 */
namespace IMService.XML
{
    public class ElementStreamTail : Element
    {
        public ElementStreamTail()
            : base("stream", "stream", ElementStatus.SecondHalf)
        {
        }
    }
}
