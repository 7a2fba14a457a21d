/*
 * Base for parsers that turn incoming text fragments into Element trees and hand each finished one
 * to the callback given at construction.
 */
using System;

namespace IMService.XML
{
    public abstract class ElementParser
    {
        public readonly Action<Element> OnParseElement;

        public ElementParser(Action<Element> action)
        {
            OnParseElement = action;
        }

        public abstract void Parse(string str);
    }
}
