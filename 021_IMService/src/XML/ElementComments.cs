/*
 * Empty subclass that the parser returns for a tag between <! and !>, so handlers can tell it
 * apart by type.
 */
namespace IMService.XML
{
    public class ElementComments :Element
    {
        public ElementComments() { }
    }
}
