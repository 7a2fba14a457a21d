/*
 * Performs a SOCKS4 CONNECT handshake over an already open stream so later traffic reaches the
 * target through the proxy. The target name is resolved locally, because SOCKS4 carries only an
 * IPv4 address, and a refused or malformed reply throws TcpProxyException.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace IMService.Proxy
{
    internal class Socks4
        : ITcpProxy
    {
        private readonly Stream _stream;
        private readonly TcpProxyConfig _proxyConfig;
        private readonly string _targetServer;
        private readonly int _targetPort;

        public Socks4(Stream stream, TcpProxyConfig proxyConfig, string targetServer, int targetPort)
        {
            _stream = stream;
            _proxyConfig = proxyConfig;
            _targetServer = targetServer;
            _targetPort = targetPort;
        }

        public void ConnectProxy()
        {
            // convert the host to ip addresses
            var addresses = Dns.GetHostEntry(_targetServer).AddressList;
            // An IPv4 address is preferred because the packet has room for exactly four address
            // bytes.
            var address = Array.Find(addresses, a => a.AddressFamily == AddressFamily.InterNetwork) ?? addresses[0];
            var addressBytes = address.GetAddressBytes();

            // build the request packet
            var requestPacket = new byte[9];
            // Version 4 followed by command 1, which is CONNECT.
            requestPacket[0] = 0x04;
            requestPacket[1] = 0x01;
            // The port goes in big-endian order: 8080 (0x1F90) becomes 0x1F then 0x90.
            requestPacket[2] = (byte)(_targetPort >> 8);
            requestPacket[3] = (byte)_targetPort;
            requestPacket[4] = addressBytes[0];
            requestPacket[5] = addressBytes[1];
            requestPacket[6] = addressBytes[2];
            requestPacket[7] = addressBytes[3];
            // A zero byte ends the user ID field, sending an empty user ID.
            requestPacket[8] = 0x00;

            // request the tunnel from the proxy
            _stream.Write(requestPacket, 0, requestPacket.Length);

            // receive the response packet, are we successful?
            _stream.Read(requestPacket, 0, 8);
            // A valid reply starts with 0x00, and 0x5a means the request was granted.
            if (requestPacket[0] != 0x00 || requestPacket[1] != 0x5a)
            {
                throw new TcpProxyException();
            }
        }
    }
}
