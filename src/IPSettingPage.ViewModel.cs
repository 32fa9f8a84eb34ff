/*
 * Holds the state of the IP setting page as bindable properties: device name and workgroup, IPv4
 * and IPv6 addresses, masks, gateways and DNS servers kept as strings, plus on/off flags and
 * integer indexes. Each setter stores its value and then raises PropertyChanged with the
 * property's own name through the shared base helper, so anything bound to the page refreshes. The
 * class does no parsing or validation. No property reads or changes another, so the code that
 * fills it must set related flags and values together itself.
 */
using System.Net.Sockets;
using System.Net.NetworkInformation;

namespace MagicalFinder;

public partial class IPSettingPage : ContentPage
{
	/// <summary>
	/// Base class that gives every view model one helper for raising change notifications; derived
	/// setters call it after writing their field.
	/// </summary>
	public class ViewModelBase : System.ComponentModel.INotifyPropertyChanged
	{
        /// <summary>
        /// 変更通知プロパティ
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// プロパティが変更したときの処理 関数名・プロパティ名と値を排出
        /// </summary>
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            // With no subscribers the event is null, so nothing is raised. Otherwise the sender is
            // this object and the name comes from CallerMemberName: a call inside the DeviceName
            // setter passes "DeviceName" without the caller writing it.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// All fields start at their defaults (false flags, null strings and zero indexes) until the
    /// page code assigns them.
    /// </summary>
    public class ViewModel : ViewModelBase
    {
		/// <summary>
		/// Device image source; null is accepted and notified like any other value.
		/// </summary>
		public ImageSource? DeviceIcon
		{
			set
			{
				_DeviceIcon = value;
				// Raised after the field is written, so handlers that read the getter see the new
				// value. It fires even when the new value equals the old one, since nothing is
				// compared.
				OnPropertyChanged();  //プロパティ変更通知
			}
			get
			{
				return _DeviceIcon;
			}
		}
		ImageSource? _DeviceIcon;

        /// <summary>
        /// DeviceName has its own enable flag, which this class never reads; it matters only to
        /// whatever binds to it.
        /// </summary>
        public bool DeviceNameEnable
        {
            set
            {
                _DeviceNameEnable = value;
                OnPropertyChanged();
			}
            get
            {
                return _DeviceNameEnable;
            }
        }
        bool _DeviceNameEnable;

        /// <summary>
        /// Stored as given; an empty or null name is kept without checks.
        /// </summary>
        public string? DeviceName
        {
            set
            {
                _DeviceName = value;
                OnPropertyChanged();
			}
            get
            {
                return _DeviceName;
            }
        }
		string? _DeviceName;

        public string? DeviceWorkGroup
        {
            set
            {
                _DeviceWorkGroup = value;
                OnPropertyChanged();
			}
            get
            {
                return _DeviceWorkGroup;
            }
        }
        string? _DeviceWorkGroup;

        /// <summary>
        /// Top-level IPv4 flag. Toggling it changes no other property, so the IPv4 fields keep
        /// their values while it is false.
        /// </summary>
        public bool IPv4Visible
        {
            set
            {
                _IPv4Visible = value;
                OnPropertyChanged();
			}
            get
            {
                return _IPv4Visible;
            }
        }
        bool _IPv4Visible;

        public bool IPv4DHCPVisible
        {
            set
            {
                _IPv4DHCPVisible = value;
                OnPropertyChanged();
            }
            get
            {
                return _IPv4DHCPVisible;
            }
        }
        bool _IPv4DHCPVisible;

        /// <summary>
        /// Separate from IPv4DHCPVisible and IPv4DHCP; each of the three is set and notified on its
        /// own.
        /// </summary>
        public bool IPv4DHCPEnable
        {
            set
            {
                _IPv4DHCPEnable = value;
                OnPropertyChanged();
            }
            get
            {
                return _IPv4DHCPEnable;
            }
        }
        bool _IPv4DHCPEnable;

        /// <summary>
        /// Setting this to true does not clear or disable the address, mask or gateway properties,
        /// so the caller must update IPv4AddressEnable and IPv4DefaultGatewayEnable itself if they
        /// should follow it.
        /// </summary>
        public bool IPv4DHCP
        {
            set
            {
                _IPv4DHCP = value;
                OnPropertyChanged();
			}
            get
            {
                return _IPv4DHCP;
            }
        }
        bool _IPv4DHCP;

        public bool IPv4AddressEnable
		{
            set
            {
                _IPv4AddressEnable = value;
                OnPropertyChanged();
            }
            get
            {
                return _IPv4AddressEnable;
            }
        }
        bool _IPv4AddressEnable;

        public string? IPv4Address
        {
            set
            {
                _IPv4Address = value;
                OnPropertyChanged();
            }
            get
            {
                return _IPv4Address;
            }
        }
        string? _IPv4Address;

        /// <summary>
        /// Mask kept as text in whatever form the caller supplies; no conversion to a prefix length
        /// happens here.
        /// </summary>
        public string? IPv4SubnetMask
        {
            set
            {
                _IPv4SubnetMask = value;
                OnPropertyChanged();
			}
            get
            {
                return _IPv4SubnetMask;
            }
        }
        string? _IPv4SubnetMask;

        public bool IPv4DefaultGatewayEnable
        {
            set
            {
                _IPv4DefaultGatewayEnable = value;
                OnPropertyChanged();
            }
            get
            {
                return _IPv4DefaultGatewayEnable;
            }
        }
        bool _IPv4DefaultGatewayEnable;

        public string? IPv4DefaultGateway
		{
            set
            {
                _IPv4DefaultGateway = value;
                OnPropertyChanged();
            }
            get
            {
                return _IPv4DefaultGateway;
            }
        }
        string? _IPv4DefaultGateway;

        public bool IPv4DNSVisible
        {
            set
            {
                _IPv4DNSVisible = value;
                OnPropertyChanged();
			}
            get
            {
                return _IPv4DNSVisible;
            }
        }
        bool _IPv4DNSVisible;

        public bool IPv4DNSEnable
        {
            set
            {
                _IPv4DNSEnable = value;
                OnPropertyChanged();
            }
            get
            {
                return _IPv4DNSEnable;
            }
        }
        bool _IPv4DNSEnable;

        public bool IPv4DNSAddressEnable
        {
            set
            {
                _IPv4DNSAddressEnable = value;
                OnPropertyChanged();
            }
            get
            {
                return _IPv4DNSAddressEnable;
            }
        }
        bool _IPv4DNSAddressEnable;

        /// <summary>
        /// Index with no range check; it starts at 0, and any int, including negative values, is
        /// stored and notified as given.
        /// </summary>
        public int IPv4DNSIndex
        {
            set
            {
                _IPv4DNSIndex = value;
                OnPropertyChanged();
			}
            get
            {
                return _IPv4DNSIndex;
            }
        }
        int _IPv4DNSIndex;

        /// <summary>
        /// Primary and secondary DNS servers are two independent strings; clearing one leaves the
        /// other untouched.
        /// </summary>
        public string? IPv4PrimaryDNSServerAddress
		{
            set
            {
                _IPv4PrimaryDNSServerAddress = value;
                OnPropertyChanged();
            }
            get
            {
                return _IPv4PrimaryDNSServerAddress;
            }
        }
        string? _IPv4PrimaryDNSServerAddress;

        public string? IPv4SecondaryDNSServerAddress
        {
            set
            {
                _IPv4SecondaryDNSServerAddress = value;
                OnPropertyChanged();
            }
            get
            {
                return _IPv4SecondaryDNSServerAddress;
            }
        }
        string? _IPv4SecondaryDNSServerAddress;

        public bool IPv6Visible
        {
            set
            {
                _IPv6Visible = value;
                OnPropertyChanged();
            }
            get
            {
                return _IPv6Visible;
            }
        }
        bool _IPv6Visible;

        /// <summary>
        /// The link-local address has no matching Enable flag here, unlike the global address and
        /// gateway.
        /// </summary>
        public string? IPv6LinkLocalAddress
		{
            set
            {
                _IPv6LinkLocalAddress = value;
                OnPropertyChanged();
            }
            get
            {
                return _IPv6LinkLocalAddress;
            }
        }
        string? _IPv6LinkLocalAddress;

        /// <summary>
        /// IPv6 keeps its own set of visibility and enable flags, fully separate from the IPv4
        /// ones, so the two protocol sections are updated independently.
        /// </summary>
        public bool IPv6DHCPVisible
		{
            set
            {
                _IPv6DHCPVisible = value;
                OnPropertyChanged();
                
            }
            get
            {
                return _IPv6DHCPVisible;
            }
        }
        bool _IPv6DHCPVisible;

        public bool IPv6DHCPEnable
        {
            set
            {
                _IPv6DHCPEnable = value;
                OnPropertyChanged();
            }
            get
            {
                return _IPv6DHCPEnable;
            }
        }
        bool _IPv6DHCPEnable;

        public bool IPv6AddressEnable
		{
            set
            {
                _IPv6AddressEnable = value;
                OnPropertyChanged();
            }
            get
            {
                return _IPv6AddressEnable;
            }
        }
        bool _IPv6AddressEnable;

        /// <summary>
        /// Integer index defaulting to 0. Like IPv6DNSIndex, it is not tied to any list held in
        /// this class, so its valid range depends on the caller.
        /// </summary>
        public int IPv6AddressIndex
		{
            set
            {
                _IPv6AddressIndex = value;
                OnPropertyChanged();
            }
            get
            {
                return _IPv6AddressIndex;
            }
        }
        int _IPv6AddressIndex;

        /// <summary>
        /// Stored as text, so forms with or without a prefix length are kept exactly as given.
        /// </summary>
        public string? IPv6GlobalAddress
		{
            set
            {
                _IPv6GlobalAddress = value;
                OnPropertyChanged();
            }
            get
            {
                return _IPv6GlobalAddress;
            }
        }
        string? _IPv6GlobalAddress;

        public bool IPv6GatewayAddressEnable
        {
            set
            {
                _IPv6GatewayAddressEnable = value;
                OnPropertyChanged();
            }
            get
            {
                return _IPv6GatewayAddressEnable;
            }
        }
        bool _IPv6GatewayAddressEnable;

        /// <summary>
        /// Gateway text is notified separately from IPv6GatewayAddressEnable, so a binding to one
        /// does not refresh when the other changes.
        /// </summary>
        public string? IPv6GatewayAddress
		{
            set
            {
                _IPv6GatewayAddress = value;
                OnPropertyChanged();
            }
            get
            {
                return _IPv6GatewayAddress;
            }
        }
        string? _IPv6GatewayAddress;

        public bool IPv6DNSVisible
        {
            set
            {
                _IPv6DNSVisible = value;
                OnPropertyChanged();
            }
            get
            {
                return _IPv6DNSVisible;
            }
        }
        bool _IPv6DNSVisible;

        public bool IPv6DNSEnable
        {
            set
            {
                _IPv6DNSEnable = value;
                OnPropertyChanged();
            }
            get
            {
                return _IPv6DNSEnable;
            }
        }
        bool _IPv6DNSEnable;

        public bool IPv6DNSAddressEnable
        {
            set
            {
                _IPv6DNSAddressEnable = value;
                OnPropertyChanged();
            }
            get
            {
                return _IPv6DNSAddressEnable;
            }
        }
        bool _IPv6DNSAddressEnable;

        /// <summary>
        /// Second DNS index, independent of IPv4DNSIndex; both start at 0.
        /// </summary>
        public int IPv6DNSIndex
        {
            set
            {
                _IPv6DNSIndex = value;
                OnPropertyChanged();
            }
            get
            {
                return _IPv6DNSIndex;
            }
        }
        int _IPv6DNSIndex;

        public string? IPv6PrimaryDNSServerAddress
		{
            set
            {
                _IPv6PrimaryDNSServerAddress = value;
                OnPropertyChanged();
            }
            get
            {
                return _IPv6PrimaryDNSServerAddress;
            }
        }
        string? _IPv6PrimaryDNSServerAddress;

        /// <summary>
        /// Last property; its setter notifies with the name "IPv6SecondaryDNSServerAddress", which
        /// bindings must match exactly.
        /// </summary>
        public string? IPv6SecondaryDNSServerAddress
        {
            set
            {
                _IPv6SecondaryDNSServerAddress = value;
                OnPropertyChanged();
            }
            get
            {
                return _IPv6SecondaryDNSServerAddress;
            }
        }
        string? _IPv6SecondaryDNSServerAddress;
    }
}
