// Stand-in for Java's types that the app calls: Java.Lang.Object, and Java.Net's interfaces and
// addresses, read from this machine's System.Net.NetworkInformation.
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public void Dispose() { }
    }
}

namespace Java.Util
{
    public interface IEnumeration
    {
        bool HasMoreElements { get; }
        Java.Lang.Object NextElement();
    }

    internal class Enumeration : IEnumeration
    {
        readonly Queue<Java.Lang.Object> items;
        public Enumeration(IEnumerable<Java.Lang.Object> items) { this.items = new Queue<Java.Lang.Object>(items); }
        public bool HasMoreElements => items.Count > 0;
        public Java.Lang.Object NextElement() => items.Dequeue();
    }
}

namespace Java.Net
{
    public class InetAddress : Java.Lang.Object
    {
        internal readonly System.Net.IPAddress Address;
        internal InetAddress(System.Net.IPAddress address) { Address = address; }
        internal static InetAddress From(System.Net.IPAddress address)
            => address.AddressFamily == AddressFamily.InterNetworkV6 ? new Inet6Address(address) : new Inet4Address(address);
        /// <summary>
        /// Text comes from .NET, so IPv6 is zero-compressed, unlike Java's full form. HostName and
        /// CanonicalHostName give the address text without Java's reverse lookup.
        /// </summary>
        public string HostAddress => Address.ToString();
        public string HostName => Address.ToString();
        public string CanonicalHostName => Address.ToString();
    }

    public class Inet4Address : InetAddress
    {
        internal Inet4Address(System.Net.IPAddress address) : base(address) { }
    }

    public class Inet6Address : InetAddress
    {
        internal Inet6Address(System.Net.IPAddress address) : base(address) { }
        public bool IsLinkLocalAddress => Address.IsIPv6LinkLocal;
        public int ScopeId => (int)Address.ScopeId;
    }

    public class NetworkInterface : Java.Lang.Object
    {
        internal readonly System.Net.NetworkInformation.NetworkInterface Nic;
        NetworkInterface(System.Net.NetworkInformation.NetworkInterface nic) { Nic = nic; }

        /// <summary>Every interface of this machine (loopback counts as up, as on Android).</summary>
        public static Java.Util.IEnumeration NetworkInterfaces
            => new Java.Util.Enumeration(System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces().Select(n => new NetworkInterface(n)));

        public string Name => Nic.Name;
        public bool IsUp => Nic.OperationalStatus == OperationalStatus.Up
            || (Nic.NetworkInterfaceType == NetworkInterfaceType.Loopback && Nic.OperationalStatus == OperationalStatus.Unknown);
        public bool IsLoopback => Nic.NetworkInterfaceType == NetworkInterfaceType.Loopback;

        internal IEnumerable<UnicastIPAddressInformation> Unicast => Nic.GetIPProperties().UnicastAddresses;

        public Java.Util.IEnumeration InetAddresses
            => new Java.Util.Enumeration(Unicast.Select(u => InetAddress.From(u.Address)));
    }
}
