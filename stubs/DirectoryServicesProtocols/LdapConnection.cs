// Stand-in for System.DirectoryServices.Protocols, which Mono 6.8 does not implement (LdapConnection.Bind throws
// NotImplementedException) and no served package implements for net48: the members src/Utilities/DALUtilities.cs
// (AdLogin) calls, making a real LDAP v3 simple bind (RFC 4511) over TCP to "host" or "host:port" (port 389).
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace System.DirectoryServices.Protocols
{
    public enum AuthType { Anonymous = 0, Basic = 1 }

    public class LdapSessionOptions
    {
        public int ProtocolVersion { get; set; } = 3;
    }

    public class LdapException : Exception
    {
        public LdapException(int errorCode, string message) : base(message) { ErrorCode = errorCode; }

        public int ErrorCode { get; private set; }
    }

    public class LdapConnection : IDisposable
    {
        readonly string host;
        readonly int port = 389;
        TcpClient client;
        int messageId;

        public LdapConnection(string server)
        {
            var parts = server.Split(':');
            host = parts[0];
            if (parts.Length > 1) port = int.Parse(parts[1]);
        }

        /// <summary>
        /// AuthType is stored but never read, so Bind always sends a simple bind. The library picks
        /// the bind method from AuthType and defaults it to Negotiate, while here it defaults to
        /// Anonymous.
        /// </summary>
        public AuthType AuthType { get; set; }

        public LdapSessionOptions SessionOptions { get; } = new LdapSessionOptions();

        // Anonymous bind: an empty name and password.
        public void Bind() { Bind(new NetworkCredential("", "")); }

        // Simple bind with the credential's user name as the bind name; throws LdapException unless the
        // server answers success (result code 0).
        public void Bind(NetworkCredential credential)
        {
            if (client == null)
            {
                client = new TcpClient();
                try { client.Connect(host, port); }
                catch (SocketException ex) { throw new LdapException(81, "The LDAP server is unavailable. " + ex.Message); }
            }
            var request = Tlv(0x60, Concat(Tlv(0x02, new[] { (byte)SessionOptions.ProtocolVersion }),
                Tlv(0x04, Encoding.UTF8.GetBytes(credential.UserName ?? "")), Tlv(0x80, Encoding.UTF8.GetBytes(credential.Password ?? ""))));
            var message = Tlv(0x30, Concat(Tlv(0x02, new[] { (byte)(++messageId) }), request));
            var stream = client.GetStream();
            stream.Write(message, 0, message.Length);

            var response = new BinaryReader(stream);
            if (response.ReadByte() != 0x30) throw new LdapException(2, "Malformed LDAP response.");
            var body = new MemoryStream(response.ReadBytes(ReadLength(response)));
            var reader = new BinaryReader(body);
            ReadTlv(reader);                                   // messageID
            if (reader.ReadByte() != 0x61) throw new LdapException(2, "Unexpected LDAP response.");
            ReadLength(reader);                                // BindResponse
            int resultCode = ReadTlv(reader)[0];
            ReadTlv(reader);                                   // matchedDN
            var diagnostic = Encoding.UTF8.GetString(ReadTlv(reader));
            if (resultCode != 0)
                throw new LdapException(resultCode, resultCode == 49 ? "The supplied credential is invalid." : "LDAP error " + resultCode + ". " + diagnostic);
        }

        public void Dispose()
        {
            if (client != null) client.Close();
        }

        static byte[] Tlv(byte tag, byte[] value)
        {
            var length = value.Length < 128 ? new[] { (byte)value.Length } : new byte[] { 0x82, (byte)(value.Length >> 8), (byte)value.Length };
            return Concat(new[] { tag }, length, value);
        }

        static byte[] Concat(params byte[][] parts)
        {
            var all = new MemoryStream();
            foreach (var p in parts) all.Write(p, 0, p.Length);
            return all.ToArray();
        }

        static int ReadLength(BinaryReader reader)
        {
            int first = reader.ReadByte();
            if (first < 128) return first;
            int length = 0;
            for (int i = 0; i < (first & 0x7f); i++) length = (length << 8) | reader.ReadByte();
            return length;
        }

        static byte[] ReadTlv(BinaryReader reader)
        {
            reader.ReadByte();
            return reader.ReadBytes(ReadLength(reader));
        }
    }
}
