/*
 * Empty subclass that the parser returns for a <?...?> declaration, so handlers can skip it by
 * type.
 */
namespace IMService.XML
{
    public class ElementXmlHead : Element
    {
        public ElementXmlHead() { }
    }
}
