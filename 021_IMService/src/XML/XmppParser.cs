/*
 * Incrementally parses XMPP stream text into Element trees. Parse appends each received fragment
 * to a buffer. ParseInternal then repeatedly cuts off the next complete tag, turns it into an
 * Element through ParseXml, and links it into the tree under construction through AssembleXml.
 * Text before a tag becomes the Value of the element still open. When AssembleXml reports a
 * finished top-level unit (a stream head or tail, a self-closed root, or a root whose closing tag
 * arrived), the root goes to the callback and the tree state is reset. A partial tag stays
 * buffered until a later Parse call completes it.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace IMService.XML
{
    public class XmppParser : ElementParser
    {
        /// <summary>
        /// Holds received text not yet consumed; a tag split across two reads waits here.
        /// </summary>
        private StringBuilder _buffer;
        /// <summary>
        /// Root of the tree being built, or the stream marker just seen; cleared after each
        /// callback.
        /// </summary>
        private Element _elementRoot;
        /// <summary>
        /// Deepest element whose opening tag has been seen but not its closing tag; new children
        /// attach here.
        /// </summary>
        private Element _unclosedElement;

        public XmppParser(Action<Element> action):base(action)
        {
            _buffer = new StringBuilder();
            _elementRoot = null;
            _unclosedElement = null;
        }

        public override void Parse(string str)
        {
            _buffer.Append(str);
            ParseInternal();
        }

        void ParseInternal()
        {
            int indexEndTag = IndexOfTagEnd(_buffer);

            while (indexEndTag >= 0)
            {
                int indexBeginTag = _buffer.IndexOf('<');
                // Text ahead of the next '<' is the content of the open element: in
                // <jid>a@b/c</jid>, the text a@b/c becomes the jid element's Value when </jid> is
                // cut. With no open element the text is simply dropped by the removal below.
                if (indexBeginTag != 0 && _unclosedElement!=null)
                {
                    string value = _buffer.ToString(0, indexBeginTag);
                    _unclosedElement.Value = value;
                }

                // The tag runs from '<' through the '>' found by IndexOfTagEnd, both inclusive.
                string element = _buffer.ToString(indexBeginTag, indexEndTag - indexBeginTag + 1);
                // Removing everything through the '>' also discards the leading text already taken
                // as Value.
                _buffer.Remove(0, indexEndTag + 1);

                Element nElement = ParseXml(element);
                // True means a whole top-level unit is ready; resetting the root and open element
                // afterwards makes the next tag start a new tree.
                if (AssembleXml(nElement))
                {
                    OnParseElement(_elementRoot);
                    _elementRoot = null;
                    _unclosedElement = null;
                }
                indexEndTag = IndexOfTagEnd(_buffer);
            }
        }

        /// <summary>
        /// Returns the index of the '&gt;' that ends the first tag in the buffer, or -1 when none
        /// is complete yet. A quote right after '=' opens an attribute value, and any '&gt;' inside
        /// it is skipped until the same quote char closes it, so &lt;a x='1&gt;2'&gt; ends at its
        /// last '&gt;'.
        /// </summary>
        private static int IndexOfTagEnd(StringBuilder builder)
        {
            int begin = builder.IndexOf('<');
            if (begin < 0)
            {
                return -1;
            }
            char quote = '\0';
            for (int i = begin + 1; i < builder.Length; i++)
            {
                char c = builder[i];
                if (quote != '\0')
                {
                    if (c == quote)
                    {
                        quote = '\0';
                    }
                }
                else if ((c == '"' || c == '\'') && builder[i - 1] == '=')
                {
                    quote = c;
                }
                else if (c == '>')
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Classifies one tag's text and splits out its name, prefix and attributes. endIndex
        /// starts at the char before '&gt;'. A '/' there marks a self-closed tag and moves endIndex
        /// back past it. Any failure while splitting becomes an XMPPConnectionException carrying
        /// the tag text.
        /// </summary>
        Element ParseXml(string xml)
        {
            int startIndex = 1;
            int endIndex = xml.Length - 2;

            ElementStatus status;
            // The second char decides the kind: '!' and '?' require the same char just before '>'
            // and yield marker elements, and '/' marks a closing tag whose name starts one char
            // later.
            switch (xml[startIndex])
            {
                case '!':
                    if (xml[endIndex] != '!')
                    {
                        throw new XMPPConnectionException(xml);
                    }
                    return new ElementComments();
                case '/':
                    status = ElementStatus.SecondHalf;
                    startIndex = 2;
                    break;
                case '?':
                    if (xml[endIndex] != '?')
                    {
                        throw new XMPPConnectionException(xml);
                    }
                    return new ElementXmlHead();
                default:
                    // For <bind/> the char before '>' is '/', so the name part is cut to "bind"
                    // and the status is Closed.
                    if (xml[endIndex] == '/')
                    {
                        endIndex = xml.Length - 3;
                        status = ElementStatus.Closed;
                    }
                    else
                    {
                        status = ElementStatus.FirstHalf;
                    }
                    break;
            }

            try
            {
                string str = xml.Substring(startIndex, endIndex - startIndex + 1);
                // The first space separates the qualified name from the attribute text, e.g.
                // "stream:features xmlns='x'" gives fullname stream:features and attribute text
                // xmlns='x'.
                int indexOfFirstWhiteSpace = str.IndexOf(' ');
                string fullname;
                if (indexOfFirstWhiteSpace > 0)
                {
                    fullname = str.Substring(0, indexOfFirstWhiteSpace);
                    str = str.Substring(indexOfFirstWhiteSpace + 1);
                }
                else
                {
                    fullname = str;
                    str = "";
                }

                int indexOfColon = fullname.IndexOf(':');
                string name, prefix;
                if (indexOfColon < 0)
                {
                    name = fullname;
                    prefix = "";
                }
                else
                {
                    // Text after the first colon is the name and text before it the prefix;
                    // stream:features gives prefix stream and name features.
                    name = fullname.Substring(indexOfColon + 1);
                    prefix = fullname.Substring(0, indexOfColon);
                }

                Dictionary<string, string> attributes = GetAttributes(str);
                return new Element(name, prefix, status, attributes);
            }
            catch
            {
                throw new XMPPConnectionException(xml);
            }
        }

        /// <summary>
        /// Links a parsed tag into the current tree and returns true when a unit is complete. A
        /// stream tag, opening or closing, is reported at once as its own unit without touching the
        /// open element. An opening tag becomes the root or a child of the open element, and then
        /// becomes the open element itself. A closing tag must match the open element's name and
        /// moves back up to its parent. A complete tag is either a root on its own or a child.
        /// </summary>
        bool AssembleXml(Element element)
        {
            switch (element.Status)
            {
                case ElementStatus.FirstHalf:
                    if (element.Name == "stream")
                    {
                        _elementRoot = new ElementStreamHead();
                        return true;
                    }

                    if (_unclosedElement == null)
                    {
                        _elementRoot = element;
                        _unclosedElement = element;
                    }
                    else
                    {
                        element.Parent = _unclosedElement;
                        _unclosedElement.Children.Add(element);
                        _unclosedElement = element;
                    }
                    return false;
                case ElementStatus.SecondHalf:
                    if (element.Name == "stream")
                    {
                        _elementRoot = new ElementStreamTail();
                        return true;
                    }

                    // Only names are compared, not prefixes; a mismatch, or a closing tag with
                    // nothing open, ends the connection.
                    if (_unclosedElement == null || _unclosedElement.Name != element.Name)
                    {
                        throw new XMPPConnectionException();
                    }
                    _unclosedElement.Status = ElementStatus.Closed;

                    // Closing the root finishes the unit; _elementRoot already refers to it.
                    if (_unclosedElement.Parent == null)
                    {
                        return true;
                    }
                    _unclosedElement = _unclosedElement.Parent;
                    return false;
                case ElementStatus.Closed:
                    if (_unclosedElement == null)
                    {
                        _elementRoot = element;
                        return true;
                    }

                    element.Parent = _unclosedElement;
                    _unclosedElement.Children.Add(element);
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Reads name=quoted-value pairs from the text after the tag name. The value starts two
        /// chars after '=' and ends at the next quote of either kind, so type='result' id="b1"
        /// gives type→result and id→b1. Keys are lower-cased, and a repeated key keeps its last
        /// value.
        /// </summary>
        static Dictionary<string, string> GetAttributes(string str)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            int i = 0;
            while (i < str.Length)
            {
                if (str[i] != ' ')
                {
                    int index = str.IndexOf('=', i);
                    string key = str.Substring(i, index - i).ToLowerInvariant();
                    int index2 = str.IndexOfAny(new char[2] { '"', '\'' }, index + 2);
                    string value = str.Substring(index + 2, index2 - index - 2);
                    dict[key] = value;
                    i = index2 + 1;
                }
                else
                {
                    i += 1;
                }
            }
            return dict;
        }
    }
    /// <summary>
    /// Linear search for the first occurrence of c, returning -1 when absent, since StringBuilder
    /// has no IndexOf of its own.
    /// </summary>
    public static class StringBuilderExtension
    {
        public static int IndexOf(this StringBuilder builder, char c)
        {
            for (int i = 0; i < builder.Length; i++)
            {
                if (builder[i] == c)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
