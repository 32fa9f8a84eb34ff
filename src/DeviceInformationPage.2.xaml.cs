using Microsoft.Maui.Controls;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MagicalFinder
{
    public partial class DeviceInformationPage : ContentPage
    {
        /// <summary>
        /// Base for the page's bound view models. Bound controls learn of a change only through
        /// PropertyChanged, so every property the page shows must raise it after storing its new
        /// value.
        /// </summary>
        public class ViewModelBase : INotifyPropertyChanged
        {
            //プロパティに値が設定された際に呼び出されるイベント
            public event PropertyChangedEventHandler? PropertyChanged;

            //プロパティに値をセットして、PropertyChangedをコールする
            public void OnPropertyChanged([CallerMemberName] string propertyName = "")
            {
                // The event is null while nothing has subscribed, for example before the page
                // binds. Invoking it then would throw NullReferenceException, which is why it is
                // checked first.
                if (PropertyChanged != null)
                {
                    // CallerMemberName fills propertyName with the calling setter's name, for
                    // example "IPv4Address". Renaming a property therefore changes the name sent,
                    // and any binding path naming the old name stops updating.
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }

        /// <summary>
        /// Data shown on the device-details page. Every setter stores the value and then raises
        /// PropertyChanged unconditionally. Assigning a value equal to the current one still
        /// notifies bound controls.
        /// </summary>
        public class ViewModel : ViewModelBase
        {
            /// <summary>
            /// Holds null until DeviceIcon is first assigned, so bindings read null before then.
            /// </summary>
            private ImageSource _DeviceIcon;
            public ImageSource DeviceIcon
            {
                get { return _DeviceIcon; }
                set
                {
                    // The value is stored before notifying because handlers read the property back
                    // when the event fires. Raising first would hand them the old value.
                    _DeviceIcon = value;
                    OnPropertyChanged();
                }
            }

            private string? _DeviceProductName;
            public string? DeviceProductName
            {
                get { return _DeviceProductName; }
                set
                {
                    _DeviceProductName = value;
                    OnPropertyChanged();
                }
            }

            private string? _DeviceName;
            public string? DeviceName
            {
                get { return _DeviceName; }
                set
                {
                    _DeviceName = value;
                    OnPropertyChanged();
                }
            }

            private string? _DeviceWorkGroup;
            public string? DeviceWorkGroup
            {
                get { return _DeviceWorkGroup; }
                set
                {
                    _DeviceWorkGroup = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Starts false, like every bool flag here, until it is assigned.
            /// </summary>
            private bool _IPv4Visible;
            public bool IPv4Visible
            {
                get { return _IPv4Visible; }
                set
                {
                    _IPv4Visible = value;
                    OnPropertyChanged();
                }
            }

            private string? _IPv4DHCP;
            public string? IPv4DHCP
            {
                get { return _IPv4DHCP; }
                set
                {
                    _IPv4DHCP = value;
                    OnPropertyChanged();
                }
            }

            private string? _IPv4Address;
            public string? IPv4Address
            {
                get { return _IPv4Address; }
                set
                {
                    _IPv4Address = value;
                    OnPropertyChanged();
                }
            }

            private string? _IPv4SubnetMask;
            public string? IPv4SubnetMask
            {
                get { return _IPv4SubnetMask; }
                set
                {
                    _IPv4SubnetMask = value;
                    OnPropertyChanged();
                }
            }

            private string? _IPv4DefaultGateway;
            public string? IPv4DefaultGateway
            {
                get { return _IPv4DefaultGateway; }
                set
                {
                    _IPv4DefaultGateway = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// The DNS flags are kept separate from IPv4Visible and IPv6Visible, so the address and
            /// DNS parts can be shown or hidden on their own.
            /// </summary>
            private bool _IPv4DNSVisible;
            public bool IPv4DNSVisible
            {
                get { return _IPv4DNSVisible; }
                set
                {
                    _IPv4DNSVisible = value;
                    OnPropertyChanged();
                }
            }

            private string? _IPv4DNSDHCP;
            public string? IPv4DNSDHCP
            {
                get { return _IPv4DNSDHCP; }
                set
                {
                    _IPv4DNSDHCP = value;
                    OnPropertyChanged();
                }
            }

            private string? _IPv4PrimaryDNSServerAddress;
            public string? IPv4PrimaryDNSServerAddress
            {
                get { return _IPv4PrimaryDNSServerAddress; }
                set
                {
                    _IPv4PrimaryDNSServerAddress = value;
                    OnPropertyChanged();
                }
            }

            private string? _IPv4SecondaryDNSServerAddress;
            public string? IPv4SecondaryDNSServerAddress
            {
                get { return _IPv4SecondaryDNSServerAddress; }
                set
                {
                    _IPv4SecondaryDNSServerAddress = value;
                    OnPropertyChanged();
                }
            }

            private bool _IPv6Visible;
            public bool IPv6Visible
            {
                get { return _IPv6Visible; }
                set
                {
                    _IPv6Visible = value;
                    OnPropertyChanged();
                }
            }

            private string? _IPv6DHCP;
            public string? IPv6DHCP
            {
                get { return _IPv6DHCP; }
                set
                {
                    _IPv6DHCP = value;
                    OnPropertyChanged();
                }
            }

            private string? _IPv6LinkLocalAddress;
            public string? IPv6LinkLocalAddress
            {
                get { return _IPv6LinkLocalAddress; }
                set
                {
                    _IPv6LinkLocalAddress = value;
                    OnPropertyChanged();
                }
            }

            private string? _IPv6GlobalAddress;
            public string? IPv6GlobalAddress
            {
                get { return _IPv6GlobalAddress; }
                set
                {
                    _IPv6GlobalAddress = value;
                    OnPropertyChanged();
                }
            }

            private string? _IPv6GatewayAddress;
            public string? IPv6GatewayAddress
            {
                get { return _IPv6GatewayAddress; }
                set
                {
                    _IPv6GatewayAddress = value;
                    OnPropertyChanged();
                }
            }

            private bool _IPv6DNSVisible;
            public bool IPv6DNSVisible
            {
                get { return _IPv6DNSVisible; }
                set
                {
                    _IPv6DNSVisible = value;
                    OnPropertyChanged();
                }
            }

            private string? _IPv6DNSDHCP;
            public string? IPv6DNSDHCP
            {
                get { return _IPv6DNSDHCP; }
                set
                {
                    _IPv6DNSDHCP = value;
                    OnPropertyChanged();
                }
            }

            private string? _IPv6PrimaryDNSServerAddress;
            public string? IPv6PrimaryDNSServerAddress
            {
                get { return _IPv6PrimaryDNSServerAddress; }
                set
                {
                    _IPv6PrimaryDNSServerAddress = value;
                    OnPropertyChanged();
                }
            }

            private string? _IPv6SecondaryDNSServerAddress;
            public string? IPv6SecondaryDNSServerAddress
            {
                get { return _IPv6SecondaryDNSServerAddress; }
                set
                {
                    _IPv6SecondaryDNSServerAddress = value;
                    OnPropertyChanged();
                }
            }

            private string? _DeviceMACAddress;
            public string? DeviceMACAddress
            {
                get { return _DeviceMACAddress; }
                set
                {
                    _DeviceMACAddress = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Starts false, so web-setting availability reads as off until something sets it.
            /// </summary>
            private bool _WebSettingVisible;
            public bool WebSettingVisible
            {
                get { return _WebSettingVisible; }
                set
                {
                    _WebSettingVisible = value;
                    OnPropertyChanged();
                }
            }

        }
    }
}
