/*
 * Builds XMPP client stanzas as literal strings and finds the host and port to connect to. Domain,
 * resource and JID are passed through SecurityElement.Escape so they fit single-quoted attributes
 * and element text. The lookup calls the Windows DNS API, walks the returned SRV records and frees
 * the record list it received. Roster takes the bound JID, so it can only be sent once binding has
 * produced one.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace IMService.XMPP
{
    /// <summary>
    /// The stanzas the negotiation stages write, and the server lookup by DNS SRV record.
    /// </summary>
    static class XmppAPI
    {
        public const int DefaultPort = 5222;

        /// <summary>
        /// The 'to' attribute names config.Domain, not the Server the socket connects to.
        /// </summary>
        public static string StreamHeader(XmppConfig config)
        {
            return string.Format("<?xml version='1.0'?><stream:stream to='{0}' xmlns='jabber:client' xmlns:stream='http://etherx.jabber.org/streams' version='1.0'>",
                SecurityElement.Escape(config.Domain));
        }

        public static string StartTLS()
        {
            return "<starttls xmlns='urn:ietf:params:xml:ns:xmpp-tls'/>";
        }

        /// <summary>
        /// Without a resource the server picks one.
        /// </summary>
        public static string Bind(string id, string resource)
        {
            // With id "b1" and resource "desk" the bind element holds <resource>desk</resource>; a
            // null or empty resource leaves it empty.
            string inner = string.IsNullOrEmpty(resource) ? string.Empty : "<resource>" + SecurityElement.Escape(resource) + "</resource>";
            return string.Format("<iq type='set' id='{0}'><bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'>{1}</bind></iq>", id, inner);
        }

        public static string Session(XmppConfig config, string id)
        {
            return string.Format("<iq to='{0}' type='set' id='{1}'><session xmlns='urn:ietf:params:xml:ns:xmpp-session'/></iq>",
                SecurityElement.Escape(config.Domain), id);
        }

        public static string Roster(string id, JID jid)
        {
            return string.Format("<iq from='{0}' type='get' id='{1}'><query xmlns='jabber:iq:roster'/></iq>",
                SecurityElement.Escape(jid.fullname), id);
        }

        /// <summary>
        /// Looks up the "_xmpp-client._tcp" SRV record of domain and takes the record with the
        /// lowest priority (then the highest weight). Without a record, or where the DNS API is
        /// missing, the domain itself on the default port is used.
        /// </summary>
        public static void XMPPServerLookup(string domain, out string server, out int port)
        {
            // The fallback is written first, so every early return and the caught DLL errors leave
            // the domain and the default port.
            server = domain;
            port = DefaultPort;
            IntPtr results = IntPtr.Zero;
            try
            {
                // A non-zero status or a null list keeps the fallback.
                if (NativeMethods.DnsQuery("_xmpp-client._tcp." + domain, NativeMethods.DNS_TYPE_SRV, NativeMethods.DNS_QUERY_STANDARD,
                    IntPtr.Zero, out results, IntPtr.Zero) != IntPtr.Zero || results == IntPtr.Zero)
                {
                    return;
                }
                // Lowest priority wins, ties go to the higher weight, and an exact tie keeps the
                // earlier record: (priority, weight) pairs (10,5), (10,20), (5,0) pick the third.
                int bestPriority = int.MaxValue, bestWeight = -1;
                for (IntPtr p = results; p != IntPtr.Zero;)
                {
                    var record = (NativeMethods.DNS_RECORD_SRV)Marshal.PtrToStructure(p, typeof(NativeMethods.DNS_RECORD_SRV));
                    if (record.type == NativeMethods.DNS_TYPE_SRV)
                    {
                        // Read as unsigned 16-bit values, 0 to 65535.
                        int priority = (ushort)record.priority, weight = (ushort)record.weight;
                        if (priority < bestPriority || (priority == bestPriority && weight > bestWeight))
                        {
                            bestPriority = priority;
                            bestWeight = weight;
                            // Copied into a managed string here because the native list is freed
                            // in finally.
                            server = Marshal.PtrToStringUni(record.nameTarget);
                            port = (ushort)record.port;
                        }
                    }
                    p = record.next;
                }
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
            }
            finally
            {
                if (results != IntPtr.Zero)
                {
                    // Runs on every path once a list was returned, including the early return.
                    NativeMethods.DnsRecordListFree(results, NativeMethods.DnsFreeRecordList);
                }
            }
        }
    }
}
