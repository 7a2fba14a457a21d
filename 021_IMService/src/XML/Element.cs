/*
 * Models one XML tag or subtree and writes it back as markup. Status says whether the tag is an
 * opening tag awaiting children, a closing tag, or a complete element. ToString walks the tree
 * depth-first through BuildString, appending each child's text into one shared StringBuilder. The
 * parser builds these trees by linking Parent and Children, and the stream-marker subclasses reuse
 * the constructor to fix their name and prefix.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace IMService.XML
{
    public class Element
    {
        /// <summary>
        /// Null for a root; the parser walks back up through this when a closing tag ends a nested
        /// element.
        /// </summary>
        public Element Parent = null;
        public string Name = string.Empty;
        public string Prefix = string.Empty;
        public string Value = string.Empty;
        public ElementStatus Status = ElementStatus.Closed;

        public Dictionary<string, string> Attributes = new Dictionary<string, string>();
        public List<Element> Children = new List<Element>();

        public Element() { }

        public Element(string name, string prefix, ElementStatus status)
        {
            // Name and prefix are stored lower-cased, so comparisons elsewhere against "stream",
            // "iq" or "features" match whatever case the peer sent.
            Name = name.ToLowerInvariant();
            Prefix = prefix.ToLowerInvariant();
            Status = status;
        }

        public Element(string name, string prefix, ElementStatus status,
            Dictionary<string, string> attributes)
            : this(name, prefix, status)
        {
            // Keeps the caller's dictionary instance in place of the empty one created by the
            // field initializer.
            Attributes = attributes;
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            BuildString(builder);
            return builder.ToString();
        }

        private void BuildString(StringBuilder builder)
        {
            builder.Append("<");
            // A SecondHalf element is written as a bare closing tag such as </stream:stream>.
            if (Status == ElementStatus.SecondHalf)
            {
                builder.Append("/");
            }
            if (Prefix != string.Empty)
            {
                builder.Append(Prefix).Append(":");
            }
            builder.Append(Name);
            foreach (KeyValuePair<string, string> pair in Attributes)
            {
                builder.Append(" ");
                builder.Append(pair.Key).Append("=\"");
                builder.Append(pair.Value).Append("\"");
            }
            // Only a Closed element with no children and no text is self-closed, e.g. <bind/>; a
            // FirstHalf tag such as a stream header is left open with '>'.
            if (Status == ElementStatus.Closed
                && Children.Count == 0 && Value == "")
            {
                builder.Append("/>");
            }
            else
            {
                builder.Append(">");
            }
            builder.Append(Value);
            foreach (Element child in Children)
            {
                child.BuildString(builder);
            }
            // A closing tag is written only for a complete element that had content; FirstHalf and
            // SecondHalf tags never get one.
            if (Status == ElementStatus.Closed)
            {
                if (Children.Count != 0 || Value != "")
                {
                    builder.Append("</");
                    if (Prefix != string.Empty)
                    {
                        builder.Append(Prefix).Append(":");
                    }
                    builder.Append(Name).Append(">");
                }
            }
        }
    }
}
