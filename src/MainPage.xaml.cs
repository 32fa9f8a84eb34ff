/*
 * Runs a network device search and lists the devices that answer. MainPageUpdate clears the list,
 * checks that Wi-Fi is on and that at least one network interface exists, then starts
 * RecvDiscoveryPackets on a background task. That method runs one search at a time, guarded by a
 * static semaphore. It opens the receive sockets, starts one polling task per socket, sends
 * discovery packets from each interface with a random number, and waits for every poller to
 * finish. Pollers keep replies whose number matches an interface, store one entry per MAC in
 * FindDeviceList under LockObject, and add or replace rows on the main thread. Setting
 * FindingCancel stops the pollers and the sender so that a new search can start.
 */
using System.Diagnostics;
using System.Collections.ObjectModel;
using MagicalFinder.Resources;

namespace MagicalFinder
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Static, so it is shared by every MainPage instance and allows only one search at a time.
        /// A new search waits here until the previous search's finally block releases it. That
        /// happens only after all of its pollers have stopped, which they do within one 100 ms tick
        /// of FindingCancel being set.
        /// </summary>
        private static SemaphoreSlim semaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Row data for the device list. The setters only store the value and raise no change
        /// notification. For that reason the pollers replace a changed row with a new object
        /// instead of editing the one that is already shown.
        /// </summary>
        public class ViewModel
        {
            private ImageSource _DeviceIcon;
            public ImageSource DeviceIcon
            {
                get { return _DeviceIcon; }
                set
                {
                    _DeviceIcon = value;
                }
            }

            private string _DeviceName;
            public string DeviceName
            {
                get { return _DeviceName; }
                set
                {
                    _DeviceName = value;
                }
            }

            private string _DeviceWorkGroup;
            public string DeviceWorkGroup
            {
                get { return _DeviceWorkGroup; }
                set
                {
                    _DeviceWorkGroup = value;
                }
            }

            private bool _WorkGroupVisiblity;
            public bool WorkGroupVisiblity
            {
                get { return _WorkGroupVisiblity; }
                set
                {
                    _WorkGroupVisiblity = value;
                }
            }

            private string _IPv4Address;
            public string IPv4Address
            {
                get { return _IPv4Address; }
                set
                {
                    _IPv4Address = value;
                }
            }

            /// <summary>
            /// Height of the IPv4 line in a row: GridLength.Auto when the address is shown, a
            /// length of 0 to collapse it.
            /// </summary>
            private GridLength _IPv4AddressGridLength;
            public GridLength IPv4AddressGridLength
            {
                get { return _IPv4AddressGridLength; }
                set
                {
                    _IPv4AddressGridLength = value;
                }
            }

            private string _IPv6Address;
            public string IPv6Address
            {
                get { return _IPv6Address; }
                set
                {
                    _IPv6Address = value;
                }
            }

            private GridLength _IPv6AddressGridLength;
            public GridLength IPv6AddressGridLength
            {
                get { return _IPv6AddressGridLength; }
                set
                {
                    _IPv6AddressGridLength = value;
                }
            }

            /// <summary>
            /// The row's key. Tap handlers and pollers match on it, against both the list rows and
            /// FindDeviceList entries.
            /// </summary>
            private string _DeviceMACAddress;
            public string DeviceMACAddress
            {
                get { return _DeviceMACAddress; }
                set
                {
                    _DeviceMACAddress = value;
                }
            }
        }

        /// <summary>
        /// Holds at most one entry per MAC, as enforced by UpdateFindDeviceList. Pollers on
        /// thread-pool threads and UI handlers share it, so every access goes through LockObject.
        /// It is replaced with an empty list on each refresh.
        /// </summary>
        private List<FindDeviceInfo> FindDeviceList;

        /// <summary>
        /// One entry for each interface that discovery packets are sent from. apfp_xid is a random
        /// number sent in that interface's packets, and replies that carry any other value are
        /// dropped.
        /// </summary>
        public struct NICInfoParamter
        {
            public uint apfp_xid;
            public string IPv4Address;
            public string IPv6Address;
        }
        /// <summary>
        /// Rebuilt by SendDiscoveryPacketSetting on every search and read by the pollers when they
        /// match replies.
        /// </summary>
        private List<NICInfoParamter> NICInfoParamList;

        /// <summary>
        /// The four receive endpoints. AllOpenRecvSocket fills them and AllCloseRecvSocket sets
        /// them back to null when a search ends. IPv4V1_Old_ReceivePacket stays null on Android.
        /// </summary>
        private IReceivePacket IPv6V2_ReceivePacket { get; set; }
        private IReceivePacket IPv4V2_ReceivePacket { get; set; }
        private IReceivePacket IPv4V1_New_ReceivePacket { get; set; }
        private IReceivePacket IPv4V1_Old_ReceivePacket { get; set; }
        /// <summary>
        /// Each poller waits at most 600 ticks of 100 ms, so a search lasts up to about 60 seconds
        /// unless it is cancelled.
        /// </summary>
        const int RECV_DISCOVERY_WAIT_COUNT = 600;
        const int RECV_DISCOVERY_WAIT_TIME = 100;
        private object LockObject = new object();

        /// <summary>
        /// True until the first OnAppearing, which starts the first search.
        /// </summary>
        private bool ShowFirstPage = true;
        /// <summary>
        /// Set after a push to another page so that a second tap cannot push again. OnAppearing
        /// clears it when this page shows again.
        /// </summary>
        private bool PushedNextPage = false;
        /// <summary>
        /// Read by every poller tick and by the sender loop. Setting it ends the running search.
        /// RecvDiscoveryPackets clears it again once it holds the semaphore.
        /// </summary>
        private bool FindingCancel = false;
        /// <summary>
        /// True from the moment the semaphore is acquired until the search's cleanup. Update uses
        /// it to restart only a running search.
        /// </summary>
        private bool FindingProcess = false;
        /// <summary>
        /// When set, MainPageUpdate clears it and skips the no-network alert once.
        /// </summary>
        private bool NeedRetryforiOS = false;

        /// <summary>
        /// Sets an empty ObservableCollection as the list source, because later code casts
        /// ItemsSource to that type. On Android it applies the stored analytics consent preference,
        /// which defaults to false when the key is absent. Any exception is logged and the page is
        /// still returned.
        /// </summary>
        public MainPage()
        {
            DependencyService.Get<ILoggingService>().Info("START", GetType().Name, ".ctor");

            try
            {
                Title = AppResources.NetowrkDeviceListTitle;

                InitializeComponent();

                ObservableCollection<ViewModel> items = new ObservableCollection<ViewModel>();
                lstView.ItemsSource = items;
                lstView.ItemTapped += new EventHandler<ItemTappedEventArgs>(listItems_ItemTapped);

                FindDeviceList = new List<FindDeviceInfo>();
                NICInfoParamList = new List<NICInfoParamter>();

                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    bool enableCollection = Preferences.Default.Get("firebase_Agreement", false);
                    DependencyService.Get<IPlatformUniqueUtility>().SetAnalyticsCollectionEnabled(enableCollection);
                }

                if (DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    NavigationPage.SetBackButtonTitle(this, AppResources.BackBtnText);
                }
            }
            catch (Exception e)
            {
                DependencyService.Get<ILoggingService>().Error($"{e}", GetType().Name, ".ctor");
            }

            DependencyService.Get<ILoggingService>().Info("END", GetType().Name, ".ctor");
        }

        /// <summary>
        /// On the first appearance it starts a search, except on iOS when AllowLocateEnable returns
        /// 2. On later appearances it searches again only if App.FindingDevice is set, and it
        /// clears that flag so the refresh runs once. It sets FindingCancel before MainPageUpdate
        /// so that a search still running ends and releases the semaphore for the new one.
        /// </summary>
        protected override void OnAppearing()
        {
            DependencyService.Get<ILoggingService>().Info("START", GetType().Name, nameof(OnAppearing));

            try
            {
                base.OnAppearing();

                if (ShowFirstPage)
                {
                    ShowFirstPage = false;

                    if (DeviceInfo.Platform == DevicePlatform.iOS && DependencyService.Get<IPlatformUniqueUtility>().AllowLocateEnable() == 2)
                    {
                        // This early return also skips the PushedNextPage reset, which is still
                        // false on the first appearance.
                        return;
                    }

                    MainPageUpdate();
                }
                else if (App.FindingDevice)
                {
                    App.FindingDevice = false;

                    FindingCancel = true;
                    MainPageUpdate();
                }

                PushedNextPage = false;
            }
            catch (Exception e)
            {
                DependencyService.Get<ILoggingService>().Error($"{e}", GetType().Name, nameof(OnAppearing));
            }

            DependencyService.Get<ILoggingService>().Info("END", GetType().Name, nameof(OnAppearing));
        }

        /// <summary>
        /// Public entry point that restarts the search only while one is in progress. It does
        /// nothing when no search is running.
        /// </summary>
        public void Update()
        {
            DependencyService.Get<ILoggingService>().Info("START", GetType().Name, nameof(Update));

            try
            {
                if (FindingProcess)
                {
                    FindingCancel = true;
                    MainPageUpdate();
                }
            }
            catch (Exception e)
            {
                DependencyService.Get<ILoggingService>().Error($"{e}", GetType().Name, nameof(Update));
            }

            DependencyService.Get<ILoggingService>().Info("END", GetType().Name, nameof(Update));
        }

        /// <summary>
        /// Finds the tapped row's FindDeviceInfo by MAC and opens the device page for it. While
        /// PushedNextPage is set, further taps are ignored.
        /// </summary>
        void listItems_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            DependencyService.Get<ILoggingService>().Info("START", GetType().Name, nameof(listItems_ItemTapped));

            try
            {
                if (PushedNextPage)
                {
                    return;
                }

                IEnumerable<FindDeviceInfo> selectDevice = null;

                ViewModel SelectModel = (ViewModel)e.Item;
                lock (LockObject)
                {
                    // ToList runs the query inside the lock; First throws if the MAC is no longer in
                    // the list, which the catch only logs.
                    selectDevice = FindDeviceList.Where(SelectDevice => SelectDevice.apfp_mac == SelectModel.DeviceMACAddress).ToList();
                }

                // PushAsync is not awaited, so PushedNextPage is set as soon as the push has
                // started. A second tap in the meantime returns early.
                Navigation.PushAsync(new DeviceInformationPage(selectDevice.First()));
                PushedNextPage = true;
                // The device's page talks to it on the search's reply ports, so the search stops.
                FindingCancel = true;
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILoggingService>().Error($"{ex}", this.GetType().Name, nameof(listItems_ItemTapped));
            }

            DependencyService.Get<ILoggingService>().Info("END", GetType().Name, nameof(listItems_ItemTapped));
        }

        /// <summary>
        /// The sender is a StackLayout whose last child is a Grid, and index 3 of that Grid must be
        /// the Label that holds the MAC. Changing the row template's child order breaks these
        /// casts, and the exception is only logged. The handler also selects the matching row
        /// before opening the device page.
        /// </summary>
        void OnLabelClicked(object sender, EventArgs e)
        {
            DependencyService.Get<ILoggingService>().Info("START", GetType().Name, nameof(OnLabelClicked));

            try
            {
                if (PushedNextPage)
                {
                    return;
                }

                var stackLayout = sender as StackLayout;
                var grid = (Grid)stackLayout.Children[stackLayout.Children.Count - 1];
                var MACAddrText = (Label)grid.Children[3];
                ObservableCollection<ViewModel> items = (ObservableCollection<ViewModel>)lstView.ItemsSource;
                // FirstOrDefault gives null when no row has this MAC, which simply clears the
                // selection.
                lstView.SelectedItem = items.FirstOrDefault(t => t.DeviceMACAddress == MACAddrText.Text);

                IEnumerable<FindDeviceInfo> selectDevice = null;
                lock (LockObject)
                {
                    selectDevice = FindDeviceList.Where(SelectDevice => SelectDevice.apfp_mac == MACAddrText.Text).ToList();
                }

                Navigation.PushAsync(new DeviceInformationPage(selectDevice.First()));
                PushedNextPage = true;
                // The device's page talks to it on the search's reply ports, so the search stops.
                FindingCancel = true;
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILoggingService>().Error($"{ex}", this.GetType().Name, nameof(OnLabelClicked));
            }

            DependencyService.Get<ILoggingService>().Info("END", GetType().Name, nameof(OnLabelClicked));
        }

        void ManualBtn_Click(object sender, EventArgs e)
        {
            DependencyService.Get<ILoggingService>().Info("START", GetType().Name, nameof(ManualBtn_Click));

            try
            {
                if (PushedNextPage)
                {
                    return;
                }

                Navigation.PushAsync(new ManualPage());
                PushedNextPage = true;
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILoggingService>().Error($"{ex}", this.GetType().Name, nameof(ManualBtn_Click));
            }

            DependencyService.Get<ILoggingService>().Info("END", GetType().Name, nameof(ManualBtn_Click));
        }

        /// <summary>
        /// Restarts the search. On iOS the result of AllowLocateEnable decides what happens first.
        /// When it returns 1, the alert is shown and the search still runs after it. When it
        /// returns 2, nothing is searched. On other platforms the search always restarts.
        /// </summary>
        async void UpdateBtn_Click(object sender, EventArgs e)
        {
            DependencyService.Get<ILoggingService>().Info("START", this.GetType().Name, nameof(UpdateBtn_Click));

            try
            {
                if (DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    uint LocationEnable = DependencyService.Get<IPlatformUniqueUtility>().AllowLocateEnable();
                    if (LocationEnable == 1)
                    {
                        // The Cancel text is passed as the accept button and the Settings text as
                        // the cancel button. So answer is true for Cancel and false for Settings.
                        bool answer = await DisplayAlert(
                            AppResources.WarningLocatePermissionTitle,
                            AppResources.WarningLocatePermissionMessage,
                            AppResources.CancelBtnText,
                            AppResources.SettingBtnText);

                        if (!answer)
                        {
                            // ユーザーが設定のアプリへのアクセスボタンを押した場合
                            DependencyService.Get<IPlatformUniqueUtility>().OpenSettingUrl();
                        }
                    }

                    if (LocationEnable == 2)
                    {
                        return;
                    }
                }

                // Ends any running search first. The new search waits on the semaphore until the
                // old one has finished its cleanup.
                FindingCancel = true;
                MainPageUpdate();
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILoggingService>().Error($"{ex}", this.GetType().Name, nameof(UpdateBtn_Click));
            }

            DependencyService.Get<ILoggingService>().Info("END", this.GetType().Name, nameof(UpdateBtn_Click));
        }

        /// <summary>
        /// Opens the version page, guarded by PushedNextPage in the same way as the other
        /// navigation handlers.
        /// </summary>
        void VersionBtn_Click(object sender, EventArgs e)
        {
            DependencyService.Get<ILoggingService>().Info("START", GetType().Name, nameof(VersionBtn_Click));

            try
            {
                if (PushedNextPage)
                {
                    return;
                }

                Navigation.PushAsync(new VersionPage());
                PushedNextPage = true;
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILoggingService>().Error($"{ex}", this.GetType().Name, nameof(VersionBtn_Click));
            }

            DependencyService.Get<ILoggingService>().Info("END", GetType().Name, nameof(VersionBtn_Click));
        }

        /// <summary>
        /// Runs on the UI thread. It empties the list and FindDeviceList, checks the network, then
        /// starts the search without awaiting it, so the caller returns at once. Callers set
        /// FindingCancel first so that a search already running stops and releases the semaphore
        /// for this one.
        /// </summary>
        private void MainPageUpdate()
        {
            DependencyService.Get<ILoggingService>().Info("START", GetType().Name, nameof(MainPageUpdate));

            try
            {
                // 一覧内容を消去し、更新通知
                ObservableCollection<ViewModel> items = (ObservableCollection<ViewModel>)lstView.ItemsSource;
                lstView.SelectedItem = null;
                items.Clear();

                ObservableCollection<ViewModel> newItems = new ObservableCollection<ViewModel>();
                // Pollers read lstView.ItemsSource at every update, so from now on they write into
                // this new collection.
                lstView.ItemsSource = null;
                lstView.ItemsSource = newItems;

                lock (LockObject)
                {
                    // Replaced under the lock so that a poller or tap handler never sees the list
                    // halfway through the swap.
                    FindDeviceList.Clear();
                    FindDeviceList = null;
                    FindDeviceList = new List<FindDeviceInfo>();
                }

                // ネットワーク状態の確認
                if (!DependencyService.Get<IPlatformUniqueUtility>().GetWifiEnable())
                {
                    if (NeedRetryforiOS)
                    {
                        NeedRetryforiOS = false;
                    }
                    else
                    {
                        DisplayAlert("", AppResources.NetworkUnconnect, "OK");
                    }

                    return;
                }

                // Debugビルドでの実行の場合LANケーブルをさしていないとData配列にアドレスが設定されないので、エラーとする。
                if (DependencyService.Get<IPlatformUniqueUtility>().GetNicInfomation().Count == 0)
                {
                    DisplayAlert("", AppResources.NetworkUnconnect, "OK");
                    return;
                }

                // 機器情報取得開始
                Task.Run(async () =>
                {
                    await RecvDiscoveryPackets();
                });
            }
            catch (Exception e)
            {
                DependencyService.Get<ILoggingService>().Error($"{e}", GetType().Name, nameof(MainPageUpdate));
            }

            DependencyService.Get<ILoggingService>().Info("END", GetType().Name, nameof(MainPageUpdate));
        }

        /// <summary>
        /// Runs on a thread-pool thread. It holds the semaphore for the whole search, so
        /// overlapping refreshes run one after another. The sockets are opened and the pollers
        /// started before any packet is sent, so early replies can already be received.
        /// Task.WaitAll blocks this thread until every poller ends, through cancellation or after
        /// 600 ticks. The finally block always closes the sockets, restores the UI, clears
        /// FindingProcess and releases the semaphore, even after an exception.
        /// </summary>
        private async Task RecvDiscoveryPackets()
        {
            DependencyService.Get<ILoggingService>().Debug("START", GetType().Name, nameof(RecvDiscoveryPackets));
            try
            {
                await semaphore.WaitAsync();

                FindingProcess = true;
                // Reset only after the semaphore is held. By then every poller of the previous
                // search has already seen the cancel and stopped.
                FindingCancel = false;

                // 検索ウィンドウ表示
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    FindView.IsVisible = true;
                    UpdateBtn.IsEnabled = false;
                });

                // ソケットを全て開く
                AllOpenRecvSocket();

                // The second argument is the send port that the poller stores in each
                // FindDeviceInfo. It matches the target port used by SendDiscoveryPackets for that
                // kind of packet: 51165 for both V2 sockets, 51065 and 65 for the V1 ones.
                Task taskV6V2 = Task.Run(async () => { await RecvDiscoveryPacket(IPv6V2_ReceivePacket, 51165); });
                Task taskV4V2 = Task.Run(async () => { await RecvDiscoveryPacket(IPv4V2_ReceivePacket, 51165); });
                Task taskV4V1_1 = Task.Run(async () => { await RecvDiscoveryPacket(IPv4V1_New_ReceivePacket, 51065); });
                // Android has no port-65 socket or packets, so only three pollers are started and
                // awaited there.
                if (DeviceInfo.Platform != DevicePlatform.Android)
                {
                    Task taskV4V1_2 = Task.Run(async () => { await RecvDiscoveryPacket(IPv4V1_Old_ReceivePacket, 65); });

                    //送信
                    SendDiscoveryPacketSetting(IPv6V2_ReceivePacket.RecvPortNumber, IPv4V2_ReceivePacket.RecvPortNumber);

                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        // Re-enabled once sending has started, so the user can cancel and restart
                        // while replies are still arriving.
                        UpdateBtn.IsEnabled = true;
                    });

                    //待ち受け
                    var taskAll = new List<Task>()
                    {
                        taskV6V2,
                        taskV4V2,
                        taskV4V1_1,
                        taskV4V1_2
                    };
                    Task.WaitAll(taskAll.ToArray());
                }
                else
                {
                    //送信
                    SendDiscoveryPacketSetting(IPv6V2_ReceivePacket.RecvPortNumber, IPv4V2_ReceivePacket.RecvPortNumber);

                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        UpdateBtn.IsEnabled = true;
                    });

                    //待ち受け
                    var taskAll = new List<Task>()
                    {
                        taskV6V2,
                        taskV4V2,
                        taskV4V1_1
                    };
                    Task.WaitAll(taskAll.ToArray());
                }
            }
            catch (Exception e)
            {
                DependencyService.Get<ILoggingService>().Error($"{e}", GetType().Name, nameof(RecvDiscoveryPackets));
            }
            finally
            {
                AllCloseRecvSocket();

                // 検索ウィンドウ非表示
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    FindView.IsVisible = false;
                    UpdateBtn.IsEnabled = true;
                });

                FindingProcess = false;

                semaphore.Release();
            }

            DependencyService.Get<ILoggingService>().Debug("END", GetType().Name, nameof(RecvDiscoveryPackets));
        }

        /// <summary>
        /// Polls one receive socket every 100 ms, for up to 600 ticks, until FindingCancel is set.
        /// Each reply is paired with every interface whose apfp_xid matches and turned into a
        /// FindDeviceInfo. Replies without an icon file are skipped. UpdateFindDeviceList then
        /// decides whether a row is added (true), replaced (false) or left alone (null). An
        /// exception anywhere, including one from the UI action, ends this poller, because the
        /// catch is outside the loop.
        /// </summary>
        private async Task RecvDiscoveryPacket(IReceivePacket rp, ushort SendPortNumber)
        {
            DependencyService.Get<ILoggingService>().Debug("START", GetType().Name, nameof(RecvDiscoveryPacket));

            try
            {
                for (int i = 0; i < RECV_DISCOVERY_WAIT_COUNT; ++i)
                {
                    // UIスレッドで更新要求が発生したら終了
                    if (FindingCancel)
                    {
                        break;
                    }

                    await Task.Delay(RECV_DISCOVERY_WAIT_TIME);

                    // ディスカバリーを受信したかチェック
                    var apfpList = rp.getAPFPStructList(true);
                    if (apfpList == null)
                    {
                        continue;
                    }

                    foreach (var data in apfpList)
                    {
                        foreach (var NIC in NICInfoParamList)
                        {
                            // 受信したパケットが送信した機器以外だった場合データは捨てる
                            if (data.apfp_xid != NIC.apfp_xid)
                            {
                                continue;
                            }

                            // Combines the matching interface's addresses, this socket's IPv6 and
                            // V2 flags, the send port passed in and this socket's receive port
                            // with the reply data.
                            FindDeviceInfo device_data = new FindDeviceInfo(NIC.IPv4Address, NIC.IPv6Address, rp.IPv6Support, rp.ProtocolVer2, SendPortNumber, rp.RecvPortNumber, data);

                            // 接続端末アイコンDLの成功の場合のみ一覧表示
                            if (string.IsNullOrEmpty(device_data.APFP_DeviceIconFile))
                            {
                                continue;
                            }

                            // Example for one MAC: a V1 reply arrives first and gives true, so a
                            // row is added. A later V2 reply gives false, so the row is replaced.
                            // Any further reply gives null and is skipped.
                            var result = UpdateFindDeviceList(device_data);

                            if (result == null)
                            {
                                continue;
                            }

                            // 1つ以上反応があった場合一覧表示
                            string DeviceNameString = null;
                            if (!string.IsNullOrEmpty(device_data.apfp_product_name))
                            {
                                // For example, a device name and a product name are shown as
                                // "Name(Product)". Without a product name only the device name is
                                // shown.
                                DeviceNameString = string.Format("{0}({1})", device_data.APFP_DeviceName, device_data.apfp_product_name);
                            }
                            else
                            {
                                DeviceNameString = device_data.APFP_DeviceName;
                            }

                            // Awaited, so rows from this poller are applied in the order the
                            // replies arrived. An exception thrown on the UI thread comes back
                            // here and reaches the catch.
                            await BeginInvokeOnMainThreadAsync(() =>
                            {
                                // Read on each update, so the rows go into whatever collection
                                // MainPageUpdate most recently installed.
                                ObservableCollection<ViewModel> items = (ObservableCollection<ViewModel>)lstView.ItemsSource;

                                ViewModel ViewData;
                                Func<ViewModel, bool> predicate = t => t.DeviceMACAddress == device_data.apfp_mac;
                                if (result == true)
                                {
                                    items.Add(new ViewModel
                                    {
                                        DeviceIcon = device_data.APFP_ImageDataFile,
                                        DeviceName = DeviceNameString,
                                        DeviceWorkGroup = device_data.APFP_WorkGroupName,
                                        WorkGroupVisiblity = device_data.APFP_WorkGroupVisiblity,
                                        IPv4Address = "IPv4 : " + device_data.ShowIPv4Address,
                                        IPv4AddressGridLength = device_data.IPv4AddressVisiblity ? GridLength.Auto : new GridLength(0),
                                        IPv6Address = "IPv6 : " + device_data.ShowIPv6Address,
                                        IPv6AddressGridLength = device_data.IPv6AddressVisiblity ? GridLength.Auto : new GridLength(0),
                                        DeviceMACAddress = device_data.APFP_MACAddress
                                    });
                                }
                                else
                                {
                                    ViewData = items.FirstOrDefault(predicate);

                                    if (ViewData == null)
                                    {
                                        // 起こらない
                                        ViewData.DeviceIcon = device_data.APFP_ImageDataFile;
                                        ViewData.DeviceName = DeviceNameString;
                                        ViewData.DeviceWorkGroup = device_data.APFP_WorkGroupName;
                                        ViewData.WorkGroupVisiblity = device_data.APFP_WorkGroupVisiblity;
                                        ViewData.IPv4Address = "IPv4 : " + device_data.ShowIPv4Address;
                                        ViewData.IPv4AddressGridLength = device_data.IPv4AddressVisiblity ? GridLength.Auto : new GridLength(0);
                                        ViewData.IPv6Address = "IPv6 : " + device_data.ShowIPv6Address;
                                        ViewData.IPv6AddressGridLength = device_data.IPv6AddressVisiblity ? GridLength.Auto : new GridLength(0);
                                        ViewData.DeviceMACAddress = device_data.APFP_MACAddress;
                                    }
                                    else
                                    {
                                        for (int i = 0; i < items.Count; i++)
                                        {
                                            if (items[i].DeviceMACAddress == device_data.apfp_mac)
                                            {
                                                // The object at this index is replaced instead of
                                                // having its properties set, because ViewModel
                                                // raises no change notification. The
                                                // ObservableCollection replace makes the list redraw
                                                // the row.
                                                items[i] = new ViewModel
                                                {
                                                    DeviceIcon = device_data.APFP_ImageDataFile,
                                                    DeviceName = DeviceNameString,
                                                    DeviceWorkGroup = device_data.APFP_WorkGroupName,
                                                    WorkGroupVisiblity = device_data.APFP_WorkGroupVisiblity,
                                                    IPv4Address = "IPv4 : " + device_data.ShowIPv4Address,
                                                    IPv4AddressGridLength = device_data.IPv4AddressVisiblity ? GridLength.Auto : new GridLength(0),
                                                    IPv6Address = "IPv6 : " + device_data.ShowIPv6Address,
                                                    IPv6AddressGridLength = device_data.IPv6AddressVisiblity ? GridLength.Auto : new GridLength(0),
                                                    DeviceMACAddress = device_data.APFP_MACAddress
                                                };
                                            }
                                        }
                                    }
                                }
                                // The same collection is assigned back to the list view.
                                lstView.ItemsSource = items;
                            });
                        }
                    }
                }
            }
            catch (Exception e)
            {
                DependencyService.Get<ILoggingService>().Error($"{e}", GetType().Name, nameof(RecvDiscoveryPacket));
            }

            DependencyService.Get<ILoggingService>().Debug("END", GetType().Name, nameof(RecvDiscoveryPacket));
        }

        /// <summary>
        /// Builds a fresh interface list, with a new random apfp_xid for each interface, and then
        /// sends on a separate task so this method returns at once. On WinUI an extra first entry
        /// with no addresses is added. It is used for a single V2 IPv6 packet with empty addresses,
        /// and the real interfaces from index 1 on get only IPv4 packets. The interface list is
        /// queried again here, so its count can differ from the check in MainPageUpdate.
        /// </summary>
        private void SendDiscoveryPacketSetting(ushort IPv6V2_RecvPort, ushort IPv4V2_RecvPort)
        {
            DependencyService.Get<ILoggingService>().Info("START", GetType().Name, nameof(SendDiscoveryPacketSetting));

            var result = DependencyService.Get<IPlatformUniqueUtility>().GetNicInfomation();

            NICInfoParamList.Clear();
            // A new list replaces the old one. A poller already looping over the old list keeps
            // that reference until its loop ends.
            NICInfoParamList = null;
            NICInfoParamList = new List<NICInfoParamter>();

            if (DeviceInfo.Platform == DevicePlatform.WinUI)
            {
                NICInfoParamter temp = new NICInfoParamter();
                temp.apfp_xid = DependencyService.Get<ICommonUtility>().GenerateRandomNumber();
                NICInfoParamList.Add(temp);
            }

            for (int i = 0; i < result.Count; i++)
            {
                NICInfoParamter temp = new NICInfoParamter();
                temp.apfp_xid = DependencyService.Get<ICommonUtility>().GenerateRandomNumber();
                temp.IPv4Address = result[i].IPv4Address;
                temp.IPv6Address = result[i].IPv6LinkLocalAddress;

                NICInfoParamList.Add(temp);
            }

            Task.Run(() =>
            {
                try
                {
                    if (DeviceInfo.Platform == DevicePlatform.WinUI)
                    {
                        SendDiscoveryPacket("", "", IPv6V2_RecvPort, 51165, true, true, NICInfoParamList[0].apfp_xid);

                        for (int i = 1; i < NICInfoParamList.Count; i++)
                        {
                            // The cancel flag is checked between interfaces, so a refresh stops
                            // the remaining sends. Sends already started still complete.
                            if (FindingCancel)
                            {
                                break;
                            }

                            SendDiscoveryPackets(NICInfoParamList[i].IPv4Address,
                                NICInfoParamList[i].apfp_xid, IPv4V2_RecvPort);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < NICInfoParamList.Count; i++)
                        {
                            if (FindingCancel)
                            {
                                break;
                            }

                            SendDiscoveryPackets(NICInfoParamList[i].IPv4Address, NICInfoParamList[i].IPv6Address,
                                NICInfoParamList[i].apfp_xid, IPv6V2_RecvPort, IPv4V2_RecvPort);
                        }
                    }
                }
                catch (Exception e)
                {
                    DependencyService.Get<ILoggingService>().Error($"{e}", GetType().Name, nameof(SendDiscoveryPacketSetting));
                }
            });

            DependencyService.Get<ILoggingService>().Info("END", GetType().Name, nameof(SendDiscoveryPacketSetting));
        }

        /// <summary>
        /// Sends up to four packets from one interface, all carrying the same apfp_xid, so a reply
        /// on any socket matches that interface. The two V2 packets name the IPv6 and IPv4 receive
        /// ports as the reply port. The V1 packets pass 0, which SendDiscoveryPacket does not use.
        /// The port-65 packet is skipped on Android.
        /// </summary>
        private void SendDiscoveryPackets(string IPv4Address, string IPv6Address, uint apfp_xid, ushort IPv6V2_RecvPort, ushort IPv4V2_RecvPort)
        {
            DependencyService.Get<ILoggingService>().Info("START", GetType().Name, nameof(SendDiscoveryPackets));

            SendDiscoveryPacket(IPv4Address, IPv6Address, IPv6V2_RecvPort, 51165, true, true, apfp_xid);
            SendDiscoveryPacket(IPv4Address, IPv6Address, IPv4V2_RecvPort, 51165, false, true, apfp_xid);
            SendDiscoveryPacket(IPv4Address, IPv6Address, 0, 51065, false, false, apfp_xid);
            if (DeviceInfo.Platform != DevicePlatform.Android)
            {
                SendDiscoveryPacket(IPv4Address, IPv6Address, 0, 65, false, false, apfp_xid);
            }

            DependencyService.Get<ILoggingService>().Info("END", GetType().Name, nameof(SendDiscoveryPackets));
        }

        /// <summary>
        /// IPv4-only form used for WinUI interfaces. The IPv6 address is empty and the V2 IPv6
        /// packet is left out.
        /// </summary>
        private void SendDiscoveryPackets(string IPv4Address, uint apfp_xid, ushort IPv4V2_RecvPort)
        {
            DependencyService.Get<ILoggingService>().Info("START", GetType().Name, nameof(SendDiscoveryPackets));

            SendDiscoveryPacket(IPv4Address, "", IPv4V2_RecvPort, 51165, false, true, apfp_xid);
            SendDiscoveryPacket(IPv4Address, "", 0, 51065, false, false, apfp_xid);
            if (DeviceInfo.Platform != DevicePlatform.Android)
            {
                SendDiscoveryPacket(IPv4Address, "", 0, 65, false, false, apfp_xid);
            }

            DependencyService.Get<ILoggingService>().Info("END", GetType().Name, nameof(SendDiscoveryPackets));
        }

        /// <summary>
        /// Each call gets a new ISendPacket instance, so packet settings never carry over between
        /// calls. ClientPortNumber is set only for V2 packets, which is how the reply port reaches
        /// the device. A failed send is only logged, and the search goes on.
        /// </summary>
        private void SendDiscoveryPacket(string IPv4Address, string IPv6Address, ushort RecvPortNumber, ushort SendPortNumber, bool IPv6Support, bool ProtocolVer2, uint apfp_xid)
        {
            DependencyService.Get<ILoggingService>().Debug("START", GetType().Name, nameof(SendDiscoveryPacket));

            DependencyService.Get<ILoggingService>().Debug($"IPv4Address={IPv4Address}, IPv6Address={IPv6Address}, RecvPortNumber={RecvPortNumber}, " +
                $"SendPortNumber={SendPortNumber} IPv6Support={IPv6Support}, ProtocolVer2={ProtocolVer2}, apfp_xid={apfp_xid}", GetType().Name, nameof(SendDiscoveryPacket));

            ISendPacket SendPacket = DependencyService.Get<ISendPacket>(DependencyFetchTarget.NewInstance);

            SendPacket.IPv4Address = IPv4Address;
            SendPacket.IPv6Address = IPv6Address;
            SendPacket.PortNumber = SendPortNumber;
            SendPacket.IPv6Support = IPv6Support;
            SendPacket.ProtocolVer2 = ProtocolVer2;
            if (SendPacket.ProtocolVer2)
            {
                SendPacket.ClientPortNumber = RecvPortNumber;
            }

            if (!SendPacket.SendDiscoveryPacket(apfp_xid))
            {
                DependencyService.Get<ILoggingService>().Error($"ISendPacket.SendDiscoveryPacket Failed", GetType().Name, nameof(SendDiscoveryPacket));
            }

            DependencyService.Get<ILoggingService>().Debug("END", GetType().Name, nameof(SendDiscoveryPacket));
        }

        /// <summary>
        /// Wraps MainThread.BeginInvokeOnMainThread in a Task that completes after the action has
        /// run on the main thread. The Task faults with the action's exception if the action
        /// throws, so callers can await the UI update.
        /// </summary>
        private static Task BeginInvokeOnMainThreadAsync(Action act)
        {
            var tcs = new TaskCompletionSource<bool>();
            MainThread.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    act();
                    tcs.SetResult(true);
                }
                catch (Exception e)
                {
                    tcs.SetException(e);
                }
            });
            return tcs.Task;
        }

        /// <summary>
        /// Returns null without touching the list when IsBusyAuthStatus reports the device's auth
        /// status as busy. Under the lock, it adds an unknown MAC and returns true. For a known
        /// MAC, it replaces the entry and returns false only when the stored entry is V1 and the
        /// new one is V2. Every other duplicate returns null and leaves the list unchanged.
        /// </summary>
        private bool? UpdateFindDeviceList(FindDeviceInfo data)
        {
            DependencyService.Get<ILoggingService>().Debug("START", GetType().Name, nameof(UpdateFindDeviceList));

            if (DependencyService.Get<IAPFPUtility>().IsBusyAuthStatus(data.apfp_authstatus))
            {
                DependencyService.Get<ILoggingService>().Debug($"END false", GetType().Name, nameof(UpdateFindDeviceList));
                return null;
            }

            bool? rc = null;

            lock (LockObject)
            {
                // Count() == 0 means no entry has this MAC yet.
                if (FindDeviceList.Where(FindDevice => FindDevice.apfp_mac == data.apfp_mac).Count() == 0)
                {
                    FindDeviceList.Add(data);
                    rc = true;
                }
                else
                {
                    for (int i = 0; i < FindDeviceList.Count; i++)
                    {
                        // バージョン2で再送
                        if (FindDeviceList[i].apfp_mac == data.apfp_mac && !FindDeviceList[i].ProtocolVer2 && data.ProtocolVer2)
                        {
                            FindDeviceList[i] = data;
                            rc = false;
                            break;
                        }
                    }
                }
            }

            DependencyService.Get<ILoggingService>().Debug($"END {rc}", GetType().Name, nameof(UpdateFindDeviceList));

            return rc;
        }

        /// <summary>
        /// Opens only endpoints that are still null, so calling it twice does not open them twice.
        /// The IPv4 V2 socket asks for the IPv6 V2 socket's reported RecvPortNumber plus one. For
        /// example, 51166 gives 51167. The ushort cast would wrap 65535 + 1 to 0.
        /// </summary>
        public void AllOpenRecvSocket()
        {
            if (IPv6V2_ReceivePacket == null)
            {
                IPv6V2_ReceivePacket = OpenRecvSocket(51166, true, true);
            }

            if (IPv4V2_ReceivePacket == null)
            {
                ushort RecvPortNumber = (ushort)(IPv6V2_ReceivePacket != null ? IPv6V2_ReceivePacket.RecvPortNumber + 1 : 51166);
                IPv4V2_ReceivePacket = OpenRecvSocket(RecvPortNumber, false, true);
            }

            if (IPv4V1_New_ReceivePacket == null)
            {
                IPv4V1_New_ReceivePacket = OpenRecvSocket(51065, false, false);
            }

            if (IPv4V1_Old_ReceivePacket == null && DeviceInfo.Platform != DevicePlatform.Android)
            {
                IPv4V1_Old_ReceivePacket = OpenRecvSocket(65, false, false);
            }
        }

        /// <summary>
        /// Creates a new IReceivePacket, sets its flags before opening the port, and returns it
        /// even when OpenSocket fails. In that case the failure is only logged, and pollers then
        /// read from an endpoint that may not be receiving.
        /// </summary>
        public IReceivePacket OpenRecvSocket(ushort RecvPortNumber, bool IPv6Support, bool ProtocolVer2)
        {
            DependencyService.Get<ILoggingService>().Info("START", GetType().Name, nameof(OpenRecvSocket));

            DependencyService.Get<ILoggingService>().Info($"RecvPortNumber={RecvPortNumber}, IPv6Support={IPv6Support}, ProtocolVer2={ProtocolVer2}", GetType().Name, nameof(OpenRecvSocket));

            var RecvPacket = DependencyService.Get<IReceivePacket>(DependencyFetchTarget.NewInstance);

            RecvPacket.IPv6Support = IPv6Support;
            RecvPacket.ProtocolVer2 = ProtocolVer2;
            if (!RecvPacket.OpenSocket(RecvPortNumber))
            {
                DependencyService.Get<ILoggingService>().Error($"IReceivePacket.OpenSocket Failed", GetType().Name, nameof(OpenRecvSocket));
            }

            DependencyService.Get<ILoggingService>().Info("END", GetType().Name, nameof(OpenRecvSocket));

            return RecvPacket;
        }

        /// <summary>
        /// Closes every open endpoint and sets it back to null, so the next AllOpenRecvSocket call
        /// opens fresh sockets. It runs in the search's finally block after all pollers have
        /// stopped.
        /// </summary>
        public void AllCloseRecvSocket()
        {
            if (IPv6V2_ReceivePacket != null)
            {
                IPv6V2_ReceivePacket.CloseSocket();
                IPv6V2_ReceivePacket = null;
            }

            if (IPv4V2_ReceivePacket != null)
            {
                IPv4V2_ReceivePacket.CloseSocket();
                IPv4V2_ReceivePacket = null;
            }

            if (IPv4V1_New_ReceivePacket != null)
            {
                IPv4V1_New_ReceivePacket.CloseSocket();
                IPv4V1_New_ReceivePacket = null;
            }

            if (IPv4V1_Old_ReceivePacket != null)
            {
                IPv4V1_Old_ReceivePacket.CloseSocket();
                IPv4V1_Old_ReceivePacket = null;
            }
        }
    }
}
