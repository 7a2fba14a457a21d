/*
 * Stands for the opening stream:stream tag, fixed as a FirstHalf element with no attributes kept.
 */
namespace IMService.XML
{
    public class ElementStreamHead : Element
    {
        public ElementStreamHead()
            : base("stream", "stream", ElementStatus.FirstHalf)
        {
        }
    }
}
