/*
 * Builds a page that lists every network interface returned by the platform utility, showing each
 * interface's name, IPv4 address and IPv6 link-local address. The constructor sets the title,
 * binds an observable collection to the list view, and then turns each interface record into a
 * ViewModel. Each ViewModel's GridLength properties give a row zero height when it has nothing to
 * show. Every ViewModel setter raises PropertyChanged through ViewModelBase, so bound rows follow
 * later changes. An exception during construction is logged, and the page keeps whatever items
 * were added before it.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices;
using Microsoft.Maui;

namespace MagicalFinder
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IPInformationPage : ContentPage
    {
        /// <summary>
        /// Filled once in the constructor from the platform utility, and read there to build
        /// ItemList.
        /// </summary>
        private readonly List<NICParamter> NICInfoList;
        public IPInformationPage()
        {
            // The START and END entries bracket the constructor. END sits outside the try, so it
            // is logged even after a caught exception.
            DependencyService.Get<ILoggingService>().Info("START", GetType().Name, ".ctor");
            try
            {

                // A non-empty terminal name fills the placeholder in the title format. Null or
                // empty falls back to a title resource without a name.
                var terminalName = DependencyService.Get<IPlatformUniqueUtility>().GetTerminalName();
                if (!string.IsNullOrEmpty(terminalName))
                {
                    Title = string.Format(MagicalFinder.Resources.AppResources.IPAddressInfoTitle, terminalName);
                }
                else
                {
                    Title = MagicalFinder.Resources.AppResources.IPAddressInfoTitle2;
                }

                // This must run before lstView is used, because the named list view is created
                // from the XAML here.
                this.InitializeComponent();

                ItemList = new ObservableCollection<ViewModel>();
                // The list view holds this same collection instance, so each later Add shows up
                // without reassigning ItemsSource.
                this.lstView.ItemsSource = ItemList;

                NICInfoList = DependencyService.Get<IPlatformUniqueUtility>().GetWifiInfomation();

                // It is pre-incremented inside the format call, so the first network is numbered 1
                // and the second 2.
                var serialNo = 0;
                foreach (var networkInterfaceInfomation in NICInfoList)
                {
                    string labelText = MagicalFinder.Resources.AppResources.IPv4AddressLabelText;
                    // On WinUI the IPv4Address field can hold a colon form. For example, "fe80::1"
                    // gives IndexOf 4, which is greater than 0, so the label switches to the IPv6
                    // text.
                    if (DeviceInfo.Platform == DevicePlatform.WinUI)
                    {
                        // Winのみコロン付きのIPv6アドレスを考慮する
                        if (networkInterfaceInfomation.IPv4Address.IndexOf(":") > 0)
                        {
                            labelText = MagicalFinder.Resources.AppResources.IPv6AddressLabelText;
                        }
                    }

                    // This sizes the IPv6 row. On iOS and Android it fills (Star) when a
                    // link-local address exists and is zero otherwise. It is always zero on other
                    // platforms, so WinUI never shows that row.
                    GridLength gridLength;

                    if (DeviceInfo.Platform == DevicePlatform.iOS)
                    {
                        if (!String.IsNullOrEmpty(networkInterfaceInfomation.IPv6LinkLocalAddress))
                        {
                            // IPv6アドレスがない場合は行の高さを設定しない
                            gridLength = new GridLength(1, GridUnitType.Star);
                        }
                        else
                        {
                            gridLength = new GridLength(0);
                        }
                    }
                    else if (DeviceInfo.Platform == DevicePlatform.Android)
                    {
                        if (!String.IsNullOrEmpty(networkInterfaceInfomation.IPv6LinkLocalAddress))
                        {
                            gridLength = new GridLength(1, GridUnitType.Star);
                        }
                        else
                        {
                            gridLength = new GridLength(0);
                        }
                    }
                    else
                    {
                        gridLength = new GridLength(0);
                    }

                    // IPv4AddressGridLength collapses the IPv4 row on any platform when the
                    // address is null or empty.
                    ItemList.Add(new ViewModel
                    {
                        ContentName = string.Format(MagicalFinder.Resources.AppResources.NetworkText, ++serialNo),
                        IPAddressLabel = labelText,
                        NICName = networkInterfaceInfomation.NICName,
                        IPv4Address = networkInterfaceInfomation.IPv4Address,
                        IPv4AddressGridLength = !String.IsNullOrEmpty(networkInterfaceInfomation.IPv4Address) ? new GridLength(1, GridUnitType.Star) : new GridLength(0),
                        IPv6Address = networkInterfaceInfomation.IPv6LinkLocalAddress,
                        IPv6AddressGridLength = gridLength
                    });
                }
            }
            catch (Exception ex)
            {
                // The exception is logged in full and not rethrown, so the page still opens, with
                // only the rows built before the failure.
                DependencyService.Get<ILoggingService>().Error(ex.ToString(), GetType().Name, ".ctor");
            }
            DependencyService.Get<ILoggingService>().Info("END", GetType().Name, ".ctor");
        }

        /// <summary>
        /// Replacing this collection would not reach lstView, which keeps the instance set in the
        /// constructor.
        /// </summary>
        public ObservableCollection<ViewModel> ItemList { get; set; }


        public class ViewModelBase : INotifyPropertyChanged
        {
            //プロパティが変わったかどうかを通知するためのイベント
            public event PropertyChangedEventHandler PropertyChanged;

            //イベントを発生させるメソッド
            public void OnPropertyChanged([CallerMemberName] string propertyName = "")
            {
                // With no subscriber the null-conditional call does nothing, so setters are safe
                // to run before any binding attaches.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// One bound row per interface. Each setter stores the value and then notifies under its
        /// own name through CallerMemberName, even when the value is unchanged.
        /// </summary>
        public class ViewModel : ViewModelBase
        {
            #region
            private string _ContentName;
            private string _IPAddressLabel;
            private string _NICName;
            private string _IPv4Address;
            private GridLength _IPv4AddressGridLength;
            private string _IPv6Address;
            private GridLength _IPv6AddressGridLength;
            #endregion

            public string ContentName
            {
                set { _ContentName = value; OnPropertyChanged(); }
                get { return _ContentName; }
            }
            public string IPAddressLabel
            {
                set { _IPAddressLabel = value; OnPropertyChanged(); }
                get { return _IPAddressLabel; }
            }

            public string NICName
            {
                set { _NICName = value; OnPropertyChanged(); }
                get { return _NICName; }
            }

            public string IPv4Address
            {
                set { _IPv4Address = value; OnPropertyChanged(); }
                get { return _IPv4Address; }
            }
            public GridLength IPv4AddressGridLength
            {
                set { _IPv4AddressGridLength = value; OnPropertyChanged(); }
                get { return _IPv4AddressGridLength; }
            }

            public string IPv6Address
            {
                set { _IPv6Address = value; OnPropertyChanged(); }
                get { return _IPv6Address; }
            }
            public GridLength IPv6AddressGridLength
            {
                set { _IPv6AddressGridLength = value; OnPropertyChanged(); }
                get { return _IPv6AddressGridLength; }
            }

        }
    }
}
