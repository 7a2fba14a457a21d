/*
 * Performs a SOCKS5 client handshake over an already open stream so later traffic reaches the
 * target host through the proxy. ConnectProxy first negotiates a method with GetMethod, runs the
 * username/password subnegotiation only when the proxy picks it, then sends a CONNECT request
 * through RequestProxyConnection. An unexpected byte or a closed stream throws TcpProxyException.
 */
using System;
using System.IO;
using System.Text;

namespace IMService.Proxy
{
    internal class Socks5
        : ITcpProxy
    {
        private readonly Stream _stream;
        private readonly TcpProxyConfig _proxyConfig;
        private readonly string _targetServer;
        private readonly int _targetPort;

        public Socks5(Stream stream, TcpProxyConfig proxyConfig, string targetServer, int targetPort)
        {
            _stream = stream;
            _proxyConfig = proxyConfig;
            _targetServer = targetServer;
            _targetPort = targetPort;
        }

        public void ConnectProxy()
        {
            switch (GetMethod())
            {
                // 0x00: the proxy needs no authentication.
                case 0x00:
                    {
                        RequestProxyConnection();
                        break;
                    }
                // 0x02: the proxy wants the username and password from the config before the
                // request.
                case 0x02:
                    {
                        Authentication();

                        RequestProxyConnection();
                        break;
                    }
                default:
                    {
                        throw new TcpProxyException();
                    }
            }
        }

        private int GetMethod()
        {
            var packet = new byte[4];

            // '|Version|MethodLength|Method|'
            packet[0] = 0x05;
            // Two methods are offered, 0x00 (none) and 0x02 (username/password), so the proxy may
            // pick either.
            packet[1] = 0x02;
            packet[2] = 0x00;
            packet[3] = 0x02;
            _stream.Write(packet, 0, 4);

            // byte[0] = version
            // byte[1] = selected method
            _stream.Read(packet, 0, 2);

            // The reply must echo version 5; 0xff means the proxy accepts neither offered method.
            if (packet[0] != 0x05 || packet[1] == 0xff)
            {
                throw new TcpProxyException();
            }
            return packet[1];
        }

        private void Authentication()
        {
            var packet = new byte[1024];

            // '|Version|UsernameLength|Username|PasswordLength|Password|'
            packet[0] = 0x01;
            // Each length is a single byte after subnegotiation version 0x01; user "bob" gives 01
            // 03 'b' 'o' 'b', leaving offset at 5.
            packet[1] = (byte)_proxyConfig.Username.Length;
            Encoding.ASCII.GetBytes(_proxyConfig.Username, 0, _proxyConfig.Username.Length, packet, 2);
            var offset = 2 + _proxyConfig.Username.Length;

            // The password is sent as the user typed it.
            packet[offset] = (byte)_proxyConfig.Password.Length;
            Encoding.ASCII.GetBytes(_proxyConfig.Password, 0, _proxyConfig.Password.Length, packet, offset + 1);

            // With user "bob" and password "pw", this writes 5 + 1 + 2 = 8 bytes.
            _stream.Write(packet, 0, offset + 1 + _proxyConfig.Password.Length);

            _stream.Read(packet, 0, 2);
            // The reply must carry subnegotiation version 0x01 and status 0x00 for success.
            if (packet[0] != 0x01 || packet[1] != 0x00)
            {
                throw new TcpProxyException();
            }

        }

        private void RequestProxyConnection()
        {
            var hostName = Encoding.ASCII.GetBytes(_targetServer);

            // '|Version|Command|Reserved|AddressType|NameLenght|Name|Port|'
            var packetLength = 7 + hostName.Length;
            var packet = new byte[packetLength];
            packet[0] = 0x05;
            packet[1] = 0x01;
            packet[2] = 0x00;
            // Address type 0x03 sends the host name itself, so the proxy does the name lookup.
            packet[3] = 0x03;
            packet[4] = (byte)hostName.Length;
            hostName.CopyTo(packet, 5);
            packet[5 + hostName.Length] = (byte)(_targetPort >> 8);
            packet[6 + hostName.Length] = (byte)_targetPort;
            _stream.Write(packet, 0, packetLength);

            // Only the version and reply code are checked; the rest of the reply, such as the
            // bound address, is read and discarded.
            _stream.Read(packet, 0, 2);

            // Reply code 0x00 means the connection was made.
            if (packet[0] != 0x05 || packet[1] != 0x00)
            {
                throw new TcpProxyException();
            }

            // '|Reserved|AddressType|BoundAddress|BoundPort|'
            var reply = new byte[258];
            ReadFully(reply, 2);
            int addressLength;
            // reply[1] is the address type, which decides how many address bytes follow.
            switch (reply[1])
            {
                case 0x01:
                    addressLength = 4;
                    break;
                case 0x04:
                    addressLength = 16;
                    break;
                case 0x03:
                    ReadFully(reply, 1);
                    addressLength = reply[0];
                    break;
                default:
                    throw new TcpProxyException();
            }
            // Reads the address and the two port bytes over the start of the buffer, leaving the
            // stream at the first byte of tunneled data.
            ReadFully(reply, addressLength + 2);
        }

        /// <summary>
        /// Loops because a single Read may return fewer bytes than asked; a return of 0 means the
        /// stream closed early.
        /// </summary>
        private void ReadFully(byte[] buffer, int count)
        {
            var offset = 0;
            while (offset < count)
            {
                var read = _stream.Read(buffer, offset, count - offset);
                if (read <= 0)
                {
                    throw new TcpProxyException();
                }
                offset += read;
            }
        }
    }
}
