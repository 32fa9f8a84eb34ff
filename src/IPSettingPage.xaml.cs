/*
 * Shows and edits the network settings of one discovered device, then sends them to it. The
 * constructor fills the three pickers from the device's capability codes, and InitializeViewData
 * copies the device's current values into a ViewModel that becomes the binding context. The toggle
 * and picker handlers then keep the enabled states and linked picker choices consistent with each
 * other. Pressing OK runs CheckInputParameters, which rejects an unchanged form and walks the
 * per-field checks; each check turns a numeric result code from ICommonUtility into a resource
 * message. NetworkParametersChange then maps the form to protocol codes and calls
 * CommunicationHelper.NetworkSetup, while one PushedNextPage flag, cleared in OnAppearing, stops
 * buttons from starting two actions at once.
 */
using Acr.UserDialogs;
using Microsoft.Maui.Devices;
using MagicalFinder.Resources;
using IXTABEX.Communicate.APFP;
using System.Collections.Generic;
using System.Net.NetworkInformation;

// All the code in this file is included in all platforms.

namespace MagicalFinder;

public partial class IPSettingPage : ContentPage
{

	/// <summary>
	/// Bound view model holding every editable value and enabled flag; it is created in
	/// InitializeViewData and read and written by all the handlers, which assume the constructor
	/// already built it.
	/// </summary>
	ViewModel m_ViewData;

	/// <summary>
	/// Authentication password handed in by the previous page; within this page it is only
	/// forwarded to CommunicationHelper.NetworkSetup.
	/// </summary>
	string AUTHPassword;

	/// <summary>
	/// Device as discovered: its fields are the original values that InitializeViewData shows and
	/// CheckSameInputParameters compares against, and its capability codes decide the picker items
	/// and the protocol mappings.
	/// </summary>
	FindDeviceInfo SelectedDevice;

	/// <summary>
	/// Guard against double taps: set when a button starts navigation or a network action, cleared
	/// when that action is abandoned or throws, and cleared again in OnAppearing when the page
	/// becomes visible.
	/// </summary>
	bool PushedNextPage;

	/// <summary>
	/// Builds the picker item lists before InitializeViewData so the indexes written into the view
	/// model point at items that exist. An exception is logged and not rethrown, so the page is
	/// still created.
	/// </summary>
	public IPSettingPage(FindDeviceInfo SelectedDevice, string AUTHPassword)
	{
		DependencyService.Get<ILoggingService>()
			.Info("START", GetType().Name, ".ctor");
		try
		{
			Title = AppResources.NetworkSettingTitle;
			// InitializeComponent creates the named pickers, so it must run before any items are
			// added to them.
			InitializeComponent();

			this.AUTHPassword = AUTHPassword;
			this.SelectedDevice = SelectedDevice;

			// IPv4 DNS item order is fixed first, DHCP second: index 0 means fixed servers and
			// index 1 DHCP, which IPv4DNSPicker_SelectedIndexChanged and NetworkParametersChange
			// both assume. A device with apfp_ipv4_dns_cfg 1 gets only the fixed item.
			if (this.SelectedDevice.apfp_ipv4_dns_cfg == 1)
			{
				IPv4DNSPicker.Items.Add(AppResources.DNSFixedSettingText);
			}
			else
			{
				IPv4DNSPicker.Items.Add(AppResources.DNSFixedSettingText);
				IPv4DNSPicker.Items.Add(AppResources.DNSDHCPText);
			}

			// Asked once here; NetworkParametersChange asks again with the same apfp_op so that
			// its type mapping matches the items added below.
			bool autoIPv6OnlyEnable = DependencyService.Get<IAPFPUtility>().GetAutoIPv6Only(SelectedDevice.apfp_op);
			// Index 0 is always no setting and index 1 always static; only the items from index 2
			// on depend on apfp_ipv6_cfg. For cfg 3 index 2 is stateless auto IP, for cfg 4 it is
			// DHCPv6 on, and otherwise it is AutoIP alone, or stateless auto IP followed by DHCPv6
			// on at index 3. NetworkParametersChange relies on this order when it turns the index
			// into a configuration type.
			switch (this.SelectedDevice.apfp_ipv6_cfg)
			{
				case 2:
					IPv6DHCPPicker.Items.Add(AppResources.DHCPv6NoSettingText);
					IPv6DHCPPicker.Items.Add(AppResources.DHCPv6StaticText);
					break;
				case 3:
					IPv6DHCPPicker.Items.Add(AppResources.DHCPv6NoSettingText);
					IPv6DHCPPicker.Items.Add(AppResources.DHCPv6StaticText);
					IPv6DHCPPicker.Items.Add(AppResources.DHCPv6StatelessAutoIPText);
					break;
				case 4:
					IPv6DHCPPicker.Items.Add(AppResources.DHCPv6NoSettingText);
					IPv6DHCPPicker.Items.Add(AppResources.DHCPv6StaticText);
					IPv6DHCPPicker.Items.Add(AppResources.DHCPv6ONText);
					break;
				default:
					IPv6DHCPPicker.Items.Add(AppResources.DHCPv6NoSettingText);
					IPv6DHCPPicker.Items.Add(AppResources.DHCPv6StaticText);
					if (autoIPv6OnlyEnable || this.SelectedDevice.apfp_ipv6_set_flag == 4)
					{
						IPv6DHCPPicker.Items.Add(AppResources.DHCPv6AutoIPText);
					}
					else
					{
						IPv6DHCPPicker.Items.Add(AppResources.DHCPv6StatelessAutoIPText);
						IPv6DHCPPicker.Items.Add(AppResources.DHCPv6ONText);
					}
					break;
			}
			// IPv6 DNS order is no setting, fixed, then DHCP, so index 1 means fixed servers; the
			// DHCP item is left out when apfp_ipv6_dns_cfg is 1. The index is sent to the device
			// unchanged.
			if (this.SelectedDevice.apfp_ipv6_dns_cfg == 1)
			{
				IPv6DNSPicker.Items.Add(AppResources.DNSNoSettingText);
				IPv6DNSPicker.Items.Add(AppResources.DNSFixedSettingText);
			}
			else
			{
				IPv6DNSPicker.Items.Add(AppResources.DNSNoSettingText);
				IPv6DNSPicker.Items.Add(AppResources.DNSFixedSettingText);
				IPv6DNSPicker.Items.Add(AppResources.DNSDHCPText);
			}
			// Runs after every picker list is filled, because it writes the selected indexes and
			// then sets the binding context.
			InitializeViewData();
		}
		catch (Exception ex)
		{
			DependencyService.Get<ILoggingService>()
				.Error(ex.ToString(), GetType().Name, ".ctor");
		}
		DependencyService.Get<ILoggingService>()
			.Info("END", GetType().Name, ".ctor");
	}

	/// <summary>
	/// 画面表示データの初期化
	/// </summary>
	private void InitializeViewData()
	{
		DependencyService.Get<ILoggingService>()
			.Debug("START", GetType().Name, "InitializeViewData");

		// Each enabled flag follows the same rules the handlers apply later, so the form opens in
		// the state toggling would reach. Example: with apfp_flags 1 (DHCP off) the address fields
		// are editable, the gateway is editable if the device supports it, and the DNS picker is
		// disabled.
		var apfpUtility = DependencyService.Get<IAPFPUtility>();
		// apfp_flags 1 is DHCP off; CheckSameInputParameters compares the switch the same way.
		bool dhcp = SelectedDevice.apfp_flags != 1;

		m_ViewData = new ViewModel();
		m_ViewData.DeviceIcon = SelectedDevice.APFP_ImageDataFile;
		m_ViewData.DeviceName = SelectedDevice.APFP_DeviceName;
		m_ViewData.DeviceWorkGroup = SelectedDevice.APFP_DeviceWorkGroup;
		// When the operation code disallows editing, CheckInputParameters also skips the name and
		// workgroup checks.
		m_ViewData.DeviceNameEnable = apfpUtility.GetDeviceNameEnable(SelectedDevice.apfp_op);

		// IPv4
		m_ViewData.IPv4Visible = SelectedDevice.APFP_IPv4Visible;
		m_ViewData.IPv4DHCPVisible = apfpUtility.GetDHCPVisible(SelectedDevice.apfp_op);
		// apfp_flags 2 locks the DHCP switch; any other value leaves it usable.
		m_ViewData.IPv4DHCPEnable = SelectedDevice.apfp_flags != 2;
		m_ViewData.IPv4DHCP = dhcp;
		m_ViewData.IPv4AddressEnable = !dhcp;
		m_ViewData.IPv4Address = SelectedDevice.apfp_dev_addr;
		m_ViewData.IPv4SubnetMask = SelectedDevice.apfp_dev_mask;
		// Gateway editing needs both device support and DHCP off, the same rule IPv4Switch_Toggled
		// applies.
		m_ViewData.IPv4DefaultGatewayEnable = apfpUtility.GetDefaultGatewayEnable(SelectedDevice.apfp_op) ? !dhcp : false;
		m_ViewData.IPv4DefaultGateway = SelectedDevice.apfp_dev_gw;

		// IPv4 DNS
		m_ViewData.IPv4DNSVisible = SelectedDevice.APFP_IPv4Visible && SelectedDevice.apfp_ipv4_dns_on;
		m_ViewData.IPv4DNSIndex = apfpUtility.GetIPv4DNSIndex(SelectedDevice.apfp_ipv4_dns_cfg, SelectedDevice.apfp_ipv4_dns_set_flag);
		// The DNS picker is usable only while DHCP is on; IPv4Switch_Toggled keeps this, forcing
		// fixed DNS when DHCP is switched off.
		m_ViewData.IPv4DNSEnable = dhcp;
		// Server address fields open only for index 0, the fixed item.
		m_ViewData.IPv4DNSAddressEnable = m_ViewData.IPv4DNSIndex == 0;
		m_ViewData.IPv4PrimaryDNSServerAddress = SelectedDevice.apfp_ipv4_dns_primary_dns_addr;
		m_ViewData.IPv4SecondaryDNSServerAddress = SelectedDevice.apfp_ipv4_dns_secondary_dns_addr;

		// IPv6
		m_ViewData.IPv6Visible = SelectedDevice.IPv6AddressVisiblity;
		m_ViewData.IPv6LinkLocalAddress = SelectedDevice.apfp_ipv6_link_local_addr;
		// The IPv6 mode picker follows the IPv6 section's visibility and, unlike the IPv4 DHCP
		// switch, is always enabled.
		m_ViewData.IPv6DHCPVisible = m_ViewData.IPv6Visible;
		m_ViewData.IPv6DHCPEnable = true;
		// Index into the list the constructor built; GetIPv6AddressIndex gets the same cfg, set
		// flag and apfp_op, and CheckSameInputParameters recomputes it to detect a change.
		m_ViewData.IPv6AddressIndex = apfpUtility.GetIPv6AddressIndex(SelectedDevice.apfp_ipv6_cfg, SelectedDevice.apfp_ipv6_set_flag, SelectedDevice.apfp_op);
		m_ViewData.IPv6AddressEnable = apfpUtility.GetIPv6AddressEnable(SelectedDevice.apfp_ipv6_cfg, SelectedDevice.apfp_ipv6_set_flag);
		m_ViewData.IPv6GlobalAddress = SelectedDevice.apfp_ipv6_global_addr;
		// Gateway is editable only when the address is and the device supports a gateway, as
		// IPv6Picker_SelectedIndexChanged also decides.
		m_ViewData.IPv6GatewayAddressEnable = m_ViewData.IPv6AddressEnable && apfpUtility.GetDefaultGatewayEnable(SelectedDevice.apfp_op);
		m_ViewData.IPv6GatewayAddress = SelectedDevice.apfp_ipv6_gateway_addr;

		// IPv6 DNS
		m_ViewData.IPv6DNSVisible = SelectedDevice.APFP_IPv6Visible && SelectedDevice.apfp_ipv6_dns_on;
		m_ViewData.IPv6DNSIndex = apfpUtility.GetIPv6DNSIndex(SelectedDevice.apfp_ipv6_dns_cfg, SelectedDevice.apfp_ipv6_dns_set_flag);
		// DNS picker is usable only for modes past index 1, that is neither no setting nor static;
		// IPv6Picker_SelectedIndexChanged keeps the same rule.
		m_ViewData.IPv6DNSEnable = m_ViewData.IPv6AddressIndex > 1;
		// Fixed DNS addresses are editable only at index 1, the fixed item.
		m_ViewData.IPv6DNSAddressEnable = m_ViewData.IPv6DNSIndex == 1;
		m_ViewData.IPv6PrimaryDNSServerAddress = SelectedDevice.apfp_ipv6_dns_primary_dns_addr;
		m_ViewData.IPv6SecondaryDNSServerAddress = SelectedDevice.apfp_ipv6_dns_secondary_dns_addr;

		BindingContext = m_ViewData;

		DependencyService.Get<ILoggingService>()
			.Debug("END", GetType().Name, "InitializeViewData");
	}

	/// <summary>
	/// Clearing PushedNextPage here re-enables the buttons after returning from the manual,
	/// terminal information or version page, all of which set the flag after pushing.
	/// </summary>
	protected override void OnAppearing()
	{
		DependencyService.Get<ILoggingService>()
			.Info("START", GetType().Name, "OnAppearing");

		try
		{
			base.OnAppearing();
			PushedNextPage = false;
		}
		catch (Exception ex)
		{
			DependencyService.Get<ILoggingService>()
				.Error(ex.ToString(), GetType().Name, "OnAppearing");
		}
		DependencyService.Get<ILoggingService>()
			.Info("END", GetType().Name, "OnAppearing");
	}

	/// <summary>
	/// Returning true marks the hardware back press as handled, so the page is left only through
	/// Cancel, which first unlocks the device, or through OK.
	/// </summary>
	protected override bool OnBackButtonPressed()
	{
		DependencyService.Get<ILoggingService>()
			.Debug("START", GetType().Name, "OnBackButtonPressed");

		// 無効化してしまいましょう
		DependencyService.Get<ILoggingService>()
			.Debug("END", GetType().Name, "OnBackButtonPressed");

		return true;
	}

	/// <summary>
	/// e.Value is the new DHCP state. Turning DHCP on disables the manual address and gateway and
	/// enables the DNS picker; turning it off sets the DNS picker to index 0 (fixed servers) and
	/// locks it, so a DHCP DNS choice cannot remain once DHCP is off. DNS state is touched only
	/// while the IPv4 DNS section is visible.
	/// </summary>
	private void IPv4Switch_Toggled(object sender, ToggledEventArgs e)
	{
		DependencyService.Get<ILoggingService>()
			.Trace("START", GetType().Name, "IPv4Switch_Toggled");

		m_ViewData.IPv4AddressEnable = !e.Value;
		m_ViewData.IPv4DefaultGatewayEnable = DependencyService.Get<IAPFPUtility>().GetDefaultGatewayEnable(SelectedDevice.apfp_op) ? !e.Value : false;

		if (m_ViewData.IPv4DNSVisible)
		{
			if (e.Value)
			{
				m_ViewData.IPv4DNSEnable = true;
			}
			else
			{
				m_ViewData.IPv4DNSIndex = 0;
				m_ViewData.IPv4DNSEnable = false;
			}
		}

		DependencyService.Get<ILoggingService>()
			.Trace("END", GetType().Name, "IPv4Switch_Toggled");
	}

	/// <summary>
	/// Enables the DNS server fields only for index 0, the fixed item the constructor adds first;
	/// any other index disables them.
	/// </summary>
	private void IPv4DNSPicker_SelectedIndexChanged(object sender, EventArgs e)
	{
		DependencyService.Get<ILoggingService>()
			.Trace("START", GetType().Name, "IPv4DNSPicker_SelectedIndexChanged");


		if (m_ViewData.IPv4DNSIndex == 0)
		{
			m_ViewData.IPv4DNSAddressEnable = true;
		}
		else
		{
			m_ViewData.IPv4DNSAddressEnable = false;
		}

		DependencyService.Get<ILoggingService>()
			.Trace("END", GetType().Name, "IPv4DNSPicker_SelectedIndexChanged");
	}

	/// <summary>
	/// Keeps the IPv6 DNS picker consistent with the chosen mode. Static (index 1) enables address
	/// and gateway and forces fixed DNS (index 1) with the picker locked; no setting (index 0)
	/// forces DNS to no setting and locks it; every later mode unlocks the DNS picker and keeps its
	/// choice. Example: moving from static to index 2 leaves DNS at fixed, now changeable.
	/// </summary>
	private void IPv6Picker_SelectedIndexChanged(object sender, EventArgs e)
	{
		DependencyService.Get<ILoggingService>()
			.Trace("START", GetType().Name, "IPv6Picker_SelectedIndexChanged");


		if (m_ViewData.IPv6AddressIndex == 1)
		{
			m_ViewData.IPv6AddressEnable = true;
			m_ViewData.IPv6GatewayAddressEnable = DependencyService.Get<IAPFPUtility>().GetDefaultGatewayEnable(SelectedDevice.apfp_op);
			m_ViewData.IPv6DNSIndex = 1;
			m_ViewData.IPv6DNSEnable = false;
		}
		else
		{
			m_ViewData.IPv6AddressEnable = false;
			m_ViewData.IPv6GatewayAddressEnable = false;
			if (m_ViewData.IPv6AddressIndex == 0)
			{
				m_ViewData.IPv6DNSIndex = 0;
				m_ViewData.IPv6DNSEnable = false;
			}
			else
			{
				m_ViewData.IPv6DNSEnable = true;
			}
		}

		DependencyService.Get<ILoggingService>()
			.Trace("END", GetType().Name, "IPv6Picker_SelectedIndexChanged");
	}

	private void IPv6DNSPicker_SelectedIndexChanged(object sender, EventArgs e)
	{
		DependencyService.Get<ILoggingService>()
			.Trace("START", GetType().Name, "IPv6DNSPicker_SelectedIndexChanged");

		// Index 1 (fixed) opens the server address fields. Choosing no setting (index 0) while the
		// IPv6 section is visible also moves the address mode back to no setting, keeping the
		// pairing that IPv6Picker_SelectedIndexChanged sets up for index 0.
		if (m_ViewData.IPv6DNSIndex == 1)
		{
			m_ViewData.IPv6DNSAddressEnable = true;
		}
		else if (m_ViewData.IPv6DNSIndex == 0)
		{
			// DN3.21の仕様に合わせ、fix設定してもDHCPが入ってこなくなった問題を修正
			if ((m_ViewData.IPv6Visible) && (m_ViewData.IPv6AddressIndex != 0)){
				m_ViewData.IPv6AddressIndex  = 0;
			}
			m_ViewData.IPv6DNSAddressEnable = false;
		}
		else
		{
			m_ViewData.IPv6DNSAddressEnable = false;
		}

		DependencyService.Get<ILoggingService>()
			.Trace("END", GetType().Name, "IPv6DNSPicker_SelectedIndexChanged");
	}

	/// <summary>
	/// Runs the optional confirmation of a name change on WSS devices, then validation and sending,
	/// then the result dialogs. On success the page pops to the root and App.FindingDevice is set.
	/// </summary>
	private async void OKBtn_Click(object sender, EventArgs e)
	{
		DependencyService.Get<ILoggingService>()
			.Info("START", GetType().Name, "OKBtn_Click");

		try
		{
			// ボタンの連続押下を防止する
			if (PushedNextPage)
			{
				return;
			}
			// Set before the first await so a second tap during the dialogs or the network call
			// returns at once; every early exit below clears it again, and only the success path
			// leaves it set.
			PushedNextPage = true;

			// WSSコードで、的外れな値が設定されているかもしれないので、ユーザの確認を取る
			if (DependencyService.Get<IAPFPUtility>().IsWSSOperationCode(SelectedDevice.apfp_op))
			{
				// Only a changed device name needs confirmation; answering No aborts before any
				// validation.
				if (SelectedDevice.APFP_DeviceName != m_ViewData.DeviceName)
				{
					if (!await DisplayAlert("", AppResources.DeviceNameChangeMessage, AppResources.YesBtnText, AppResources.NoBtnText))
					{
						PushedNextPage = false;
						return;
					}
				}
			}

			// ErrMessage can come back non-empty even when validation passes: CheckInputParameters
			// leaves a non-blocking address warning there, and it is shown after the settings have
			// been sent.
			string? ErrMessage = null;
			bool bInputSuccess = false;
			bool bSetupSuccess = false;
			// The zero default is never interpreted, because the auth result is read only after a
			// successful setup.
			byte authStatus = 0;

			// Both branches run the same validation and setup; the only difference is the loading
			// dialog shown on platforms other than macOS.
			if(DeviceInfo.Platform == DevicePlatform.macOS)
			{
				// 入力パラメータに問題がないかチェック
				bInputSuccess = CheckInputParameters(ref ErrMessage);
				if (bInputSuccess)
				{
					// ネットワーク情報の変更
					var setupResult = await NetworkParametersChange();
					bSetupSuccess = setupResult.SetupSuccess;
					authStatus = setupResult.AuthStatus;
					// This is the warning CheckInputParameters kept; it appears after
					// NetworkParametersChange has already run, whatever the setup result.
					if (!string.IsNullOrEmpty(ErrMessage))
					{
						// 変更は要求したがネットワーク通信エラーなどがあった
						await DisplayAlert("", ErrMessage, "OK");
					}
				}
			}
			else
			{
				// アンドロイド端末としてLANに接続後、ネットワーク変更中ですメッセージが表示される
				using (UserDialogs.Instance.Loading(AppResources.NetworkSettingMessage))
				{
					// 入力パラメータに問題がないかチェック
					bInputSuccess = CheckInputParameters(ref ErrMessage);
					if (bInputSuccess)
					{
						// ネットワーク情報の変更
						var setupResult = await NetworkParametersChange();
						bSetupSuccess = setupResult.SetupSuccess;
						authStatus = setupResult.AuthStatus;
						// Same warning as on macOS, shown while the loading dialog is still open.
						if (!string.IsNullOrEmpty(ErrMessage))
						{
							// 変更は要求したがネットワーク通信エラーなどがあった
							await DisplayAlert("", ErrMessage, "OK");
						}
					}
				}
			}
			// Validation failures, including the unchanged-form case, arrive here with the failing
			// check's message.
			if (!bInputSuccess)
			{
				// 入力内容を修正し、再入力された時にメッセージを再表示するための処理
				await DisplayAlert("", ErrMessage, "OK");
				PushedNextPage = false;
				return;
			}

			// Setup failed: a generic message is shown and the page stays open so the user can try
			// again.
			if (!bSetupSuccess)
			{
				await DisplayAlert("", AppResources.NetworkSettingFailedMessage, "OK");
				PushedNextPage = false;
				return;
			}

			string? resultMessage = null;
			// A successful setup can still carry a failed authentication status; it gets its own
			// message but still ends on the root page.
			if (DependencyService.Get<IAPFPUtility>().IsSuccessAuthStatus(authStatus))
			{
				resultMessage = AppResources.NetworkSettingSuccessMessage;
			}
			else
			{
				resultMessage = ConvertAuthStatusString(authStatus);
			}
			await DisplayAlert("", resultMessage, "OK");

			// The pop is started without being awaited, and App.FindingDevice is set right after.
			Navigation.PopToRootAsync();
			App.FindingDevice = true;
		}
		catch (Exception ex)
		{
			DependencyService.Get<ILoggingService>()
				.Error(ex.ToString(), GetType().Name, "OKBtn_Click");
			PushedNextPage = false;
		}
		DependencyService.Get<ILoggingService>()
			.Info("END", GetType().Name, "OKBtn_Click");
	}

	/// <summary>
	/// Asks the device to unlock, then pops back. The pop sits after the catch, so it runs even
	/// when the unlock throws; only a repeated tap, which returns from inside the try, skips it.
	/// </summary>
	private async void CancelBtn_Click(object sender, EventArgs e)
	{
		DependencyService.Get<ILoggingService>()
			.Info("START", GetType().Name, "CancelBtn_Click");
		try
		{
			// ボタンの連続押下を防止する
			if (PushedNextPage)
			{
				return;
			}
			PushedNextPage = true;
			if(DeviceInfo.Platform == DevicePlatform.macOS)
			{
				// デバイスのロック解除要求
				await CommunicationHelper.DeviceUnlock(SelectedDevice);
			}
			else
			{
				// アンドロイド端末としてLANに接続後、ロック解除中ですメッセージが表示される
				using (UserDialogs.Instance.Loading(AppResources.DeviceUnlockingMessage))
				{
					// デバイスのロック解除要求
					await CommunicationHelper.DeviceUnlock(SelectedDevice);
				}
			}
		}
		catch (Exception ex)
		{
			// The flag is cleared on failure, but the pop below still runs.
			DependencyService.Get<ILoggingService>().Error(ex.ToString(), GetType().Name, "CancelBtn_Click");
			PushedNextPage = false;
		}

		// 戻る
		Navigation.PopAsync();

		DependencyService.Get<ILoggingService>()
			.Info("END", GetType().Name, "CancelBtn_Click");
	}

	/// <summary>
	/// Pushes the manual page and then sets the flag, which OnAppearing clears on return; a
	/// repeated tap in between does nothing.
	/// </summary>
	private void ManualBtn_Click(object sender, EventArgs e)
	{
		DependencyService.Get<ILoggingService>()
			.Info("START", GetType().Name, "ManualBtn_Click");
		try
		{
			// ボタンの連続押下を防止する
			if (PushedNextPage)
			{
				return;
			}
			// ブラウザ起動処理
			Navigation.PushAsync(new ManualPage());
			PushedNextPage = true;
		}
		catch (Exception ex)
		{
			DependencyService.Get<ILoggingService>()
				.Error(ex.ToString(), GetType().Name, "ManualBtn_Click");
		}
		DependencyService.Get<ILoggingService>()
			.Info("END", GetType().Name, "ManualBtn_Click");
	}

	/// <summary>
	/// Same guard pattern as ManualBtn_Click, leading to the terminal information page.
	/// </summary>
	private void TerminalInfoBtn_Click(object sender, EventArgs e)
	{
		DependencyService.Get<ILoggingService>()
			.Info("START", GetType().Name, "TerminalInfoBtn_Click");
		try
		{
			// ボタンの連続押下を防止する
			if (PushedNextPage)
			{
				return;
			}
			// 本体情報表示画面へ
			Navigation.PushAsync(new IPInformationPage());
			PushedNextPage = true;
		}
		catch (Exception ex)
		{
			DependencyService.Get<ILoggingService>()
				.Error(ex.ToString(), GetType().Name, "TerminalInfoBtn_Click");
		}
		DependencyService.Get<ILoggingService>()
			.Info("END", GetType().Name, "TerminalInfoBtn_Click");
	}

	/// <summary>
	/// Same guard pattern as ManualBtn_Click, leading to the version page.
	/// </summary>
	private void VersionBtn_Click(object sender, EventArgs e)
	{
		DependencyService.Get<ILoggingService>()
			.Info("START", GetType().Name, "VersionBtn_Click");
		try
		{
			// ボタンの連続押下を防止する
			if (PushedNextPage)
			{
				return;
			}
			// バージョン表示画面へ
			Navigation.PushAsync(new VersionPage());
			PushedNextPage = true;
		}
		catch (Exception ex)
		{
			DependencyService.Get<ILoggingService>()
				.Error(ex.ToString(), GetType().Name, "VersionBtn_Click");
		}
		DependencyService.Get<ILoggingService>()
			.Info("END", GetType().Name, "VersionBtn_Click");
	}

	/// <summary>
	/// ネットワーク情報の設定
	/// </summary>
	/// <returns></returns>
	private async Task<CommunicationHelper.NetworkSetupResult> NetworkParametersChange()
	{
		DependencyService.Get<ILoggingService>().Info("START", GetType().Name, "NetworkParametersChange");

		// Maps the view model to protocol arguments. The DHCP state is inverted: 0 means DHCP on
		// and 1 means off, the same meaning apfp_flags 1 has when read.
		byte IPv4_DHCP_State = (byte)(m_ViewData.IPv4DHCP ? 0 : 1);
		string deviceName = m_ViewData.DeviceName;
		// Name and workgroup are sent as one string, joined with '@' when APFP_WorkGroup is true
		// and '?' when it is false; for example name PRN and workgroup WG become "PRN@WG" or
		// "PRN?WG". In any other case the name goes alone.
		if (SelectedDevice.APFP_WorkGroup == true)
		{
			deviceName = String.Format("{0}@{1}", m_ViewData.DeviceName, m_ViewData.DeviceWorkGroup);
		}
		else if (SelectedDevice.APFP_WorkGroup == false)
		{
			deviceName = String.Format("{0}?{1}", m_ViewData.DeviceName, m_ViewData.DeviceWorkGroup);
		}
		else
		{
			deviceName = m_ViewData.DeviceName;
		}
		// The type defaults to the picker index, which fits the lists where index 2 is stateless
		// auto IP and 3 is DHCPv6 on. With cfg 4, DHCPv6 on sits at index 2, so it is sent as 3,
		// the same code DHCPv6 on has in the longer list.
		byte IPv6_ConfigurationType = (byte)m_ViewData.IPv6AddressIndex;
		if (SelectedDevice.apfp_ipv6_cfg == 4)
		{
			if (m_ViewData.IPv6AddressIndex == 2)
			{
				IPv6_ConfigurationType = 3;
			}
		}
		// Where the constructor's default branch shows the AutoIP item at index 2 (auto IPv6 only
		// or set flag 4), it is sent as type 4.
		if (SelectedDevice.apfp_ipv6_cfg != 2 && SelectedDevice.apfp_ipv6_cfg != 3 && SelectedDevice.apfp_ipv6_cfg != 4)
		{
			// This must use the same test as the constructor's default branch, or index 2 would be
			// sent as the wrong type.
			if (DependencyService.Get<IAPFPUtility>().GetAutoIPv6Only(SelectedDevice.apfp_op) || SelectedDevice.apfp_ipv6_set_flag == 4)
			{
				if (m_ViewData.IPv6AddressIndex == 2)
				{
					IPv6_ConfigurationType = 4;
				}
			}
		}

		// IPv4 DNS client設定初期化
		byte IPv4_DNS_Client = 0;
		// The picker index is not sent directly: fixed (index 0) becomes client code 2, DHCP
		// (index 1) becomes 1, and any other index leaves 0.
		if (m_ViewData.IPv4DNSIndex == 0)
		{
			IPv4_DNS_Client = 2;
		}
		else if (m_ViewData.IPv4DNSIndex == 1)
		{
			IPv4_DNS_Client = 1;
		}

		// ネットワーク情報の変更を通信で行う
		byte IPv6_DNS_Client = (byte)m_ViewData.IPv6DNSIndex;
		// Unlike IPv4, the IPv6 DNS index goes to the device as is: 0 no setting, 1 fixed, 2 DHCP.
		// Every address field is sent as text, including fields the form left disabled.
		CommunicationHelper.NetworkSetupResult res = await CommunicationHelper.NetworkSetup(SelectedDevice, AUTHPassword, IPv4_DHCP_State, m_ViewData.IPv4Address, m_ViewData.IPv4SubnetMask, m_ViewData.IPv4DefaultGateway, deviceName, IPv6_ConfigurationType, m_ViewData.IPv6GlobalAddress, m_ViewData.IPv6GatewayAddress, IPv4_DNS_Client, m_ViewData.IPv4PrimaryDNSServerAddress, m_ViewData.IPv4SecondaryDNSServerAddress, IPv6_DNS_Client, m_ViewData.IPv6PrimaryDNSServerAddress, m_ViewData.IPv6SecondaryDNSServerAddress);

		DependencyService.Get<ILoggingService>().Info("END", GetType().Name, "NetworkParametersChange");

		return res;
	}

	/// <summary>
	/// True when every editable value still equals what the device reported. Picker indexes are
	/// compared through the same IAPFPUtility functions InitializeViewData used, so an untouched
	/// form matches. Strings are compared exactly, so an added space counts as a change.
	/// </summary>
	private bool CheckSameInputParameters()
	{

		if (m_ViewData.DeviceName == SelectedDevice.APFP_DeviceName
			&& m_ViewData.DeviceWorkGroup == SelectedDevice.APFP_DeviceWorkGroup
			&& m_ViewData.IPv4DHCP == !(SelectedDevice.apfp_flags == 1)
			&& m_ViewData.IPv4Address == SelectedDevice.apfp_dev_addr
			&& m_ViewData.IPv4SubnetMask == SelectedDevice.apfp_dev_mask
			&& m_ViewData.IPv4DefaultGateway == SelectedDevice.apfp_dev_gw
			&& m_ViewData.IPv4DNSIndex == DependencyService.Get<IAPFPUtility>().GetIPv4DNSIndex(SelectedDevice.apfp_ipv4_dns_cfg, SelectedDevice.apfp_ipv4_dns_set_flag)
			&& m_ViewData.IPv4PrimaryDNSServerAddress == SelectedDevice.apfp_ipv4_dns_primary_dns_addr
			&& m_ViewData.IPv4SecondaryDNSServerAddress == SelectedDevice.apfp_ipv4_dns_secondary_dns_addr
			&& m_ViewData.IPv6AddressIndex == DependencyService.Get<IAPFPUtility>().GetIPv6AddressIndex(SelectedDevice.apfp_ipv6_cfg, SelectedDevice.apfp_ipv6_set_flag, SelectedDevice.apfp_op)
			&& m_ViewData.IPv6GlobalAddress == SelectedDevice.apfp_ipv6_global_addr
			&& m_ViewData.IPv6GatewayAddress == SelectedDevice.apfp_ipv6_gateway_addr
			&& m_ViewData.IPv6DNSIndex == DependencyService.Get<IAPFPUtility>().GetIPv6DNSIndex(SelectedDevice.apfp_ipv6_dns_cfg, SelectedDevice.apfp_ipv6_dns_set_flag)
			&& m_ViewData.IPv6PrimaryDNSServerAddress == SelectedDevice.apfp_ipv6_dns_primary_dns_addr
			&& m_ViewData.IPv6SecondaryDNSServerAddress == SelectedDevice.apfp_ipv6_dns_secondary_dns_addr
		)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Runs the checks in order and stops at the first failure, leaving that check's message in
	/// ErrMessage. Every helper overwrites ErrMessage, with an empty string on success, so a
	/// non-blocking address warning is parked in IPv6Err and written back at the end. A true return
	/// with a non-empty ErrMessage therefore means a warning, not an error.
	/// </summary>
	private bool CheckInputParameters(ref string ErrMessage)
	{
		DependencyService.Get<ILoggingService>().Info("START", this.GetType().Name, nameof(CheckInputParameters));

		string IPv6Err = null;

		// Whether WSS-enabled device or not
		bool isWSSDevice = DependencyService.Get<IAPFPUtility>().IsWSSOperationCode(SelectedDevice.apfp_op);

		// An unchanged form is rejected first, so nothing is sent for it.
		if (CheckSameInputParameters())
		{
			ErrMessage = MagicalFinder.Resources.AppResources.NetworkSettingNoChangeMessage;
			DependencyService.Get<ILoggingService>().Error("IPSettingPage.CheckSameInputParameters Failed", this.GetType().Name, nameof(CheckInputParameters));
			DependencyService.Get<ILoggingService>().Info("END false", this.GetType().Name, nameof(CheckInputParameters));
			return false;
		}

		/*** Check Device Name & Workgroup Name ***/
		if (m_ViewData.DeviceNameEnable)
		{
			// Check Device Name
			if (!CheckDeviceName(m_ViewData.DeviceName, isWSSDevice, ref ErrMessage))
			{
				DependencyService.Get<ILoggingService>().Error("CheckDeviceName Failed", this.GetType().Name, nameof(CheckInputParameters));
				DependencyService.Get<ILoggingService>().Info("END false", this.GetType().Name, nameof(CheckInputParameters));
				return false;
			}

			// Check Workgroup
			if (!CheckWorkGroup(m_ViewData.DeviceWorkGroup, isWSSDevice, ref ErrMessage))
			{
				DependencyService.Get<ILoggingService>().Error("CheckWorkGroup Failed", this.GetType().Name, nameof(CheckInputParameters));
				DependencyService.Get<ILoggingService>().Info("END false", this.GetType().Name, nameof(CheckInputParameters));
				return false;
			}
		}

		/*** Check IPv4 Address ***/
		if (m_ViewData.IPv4AddressEnable)
		{
			// Check IPv4 Address Subnet-Mask
			if (!CheckSubnetMask(m_ViewData.IPv4SubnetMask, ref ErrMessage))
			{
				DependencyService.Get<ILoggingService>().Error("CheckSubnetMask Failed", this.GetType().Name, nameof(CheckInputParameters));
				DependencyService.Get<ILoggingService>().Info("END false", this.GetType().Name, nameof(CheckInputParameters));
				return false;
			}
			// Check IPv4 Address Default-Gateway
			if (m_ViewData.IPv4DefaultGatewayEnable)
			{
				// The gateway is checked against the mask, which has just passed its own check.
				if (!CheckDefaultGateway(m_ViewData.IPv4DefaultGateway, m_ViewData.IPv4SubnetMask, ref ErrMessage))
				{
					DependencyService.Get<ILoggingService>().Error("CheckDefaultGateway Failed", this.GetType().Name, nameof(CheckInputParameters));
					DependencyService.Get<ILoggingService>().Info("END false", this.GetType().Name, nameof(CheckInputParameters));
					return false;
				}
			}
			// Check IPv4 Address
			List<string> AppIPAddress = DependencyService.Get<IPlatformUniqueUtility>().GetIPv4Address();
			var res = CheckIPAddress(m_ViewData.IPv4Address, AppIPAddress, m_ViewData.IPv4SubnetMask, m_ViewData.IPv4DefaultGateway, ref ErrMessage);
			// This result code alone does not stop validation: its message is kept as a warning
			// and the remaining checks still run.
			if (res == (byte)Shared.IPAddressCheckCode.INVALID_GATEWAY)
			{
				DependencyService.Get<ILoggingService>().Error("CheckIPAddress Failed", this.GetType().Name, nameof(CheckInputParameters));
				DependencyService.Get<ILoggingService>().Info("END false", this.GetType().Name, nameof(CheckInputParameters));
				IPv6Err = ErrMessage;
			}
			else if (res != 0)
			{
				DependencyService.Get<ILoggingService>().Error("CheckIPAddress Failed", this.GetType().Name, nameof(CheckInputParameters));
				DependencyService.Get<ILoggingService>().Info("END false", this.GetType().Name, nameof(CheckInputParameters));
				return false;
			}
		}

		/*** Check IPv4 Address DNS ***/
		if (m_ViewData.IPv4DNSAddressEnable && m_ViewData.IPv4DNSVisible)
		{
			// Check Primary DNS
			if (!CheckDNS(m_ViewData.IPv4PrimaryDNSServerAddress, m_ViewData.IPv4SubnetMask, true, ref ErrMessage))
			{
				DependencyService.Get<ILoggingService>().Error("CheckDNS(1) Failed", this.GetType().Name, nameof(CheckInputParameters));
				DependencyService.Get<ILoggingService>().Info("END false", this.GetType().Name, nameof(CheckInputParameters));
				return false;
			}
			// Check Secondary DNS
			if (!CheckDNS(m_ViewData.IPv4SecondaryDNSServerAddress, m_ViewData.IPv4SubnetMask, false, ref ErrMessage))
			{
				DependencyService.Get<ILoggingService>().Error("CheckDNS(2) Failed", this.GetType().Name, nameof(CheckInputParameters));
				DependencyService.Get<ILoggingService>().Info("END false", this.GetType().Name, nameof(CheckInputParameters));
				return false;
			}
		}

		/*** Check IPv6 Address ***/
		if (m_ViewData.IPv6AddressEnable && m_ViewData.IPv6Visible)
		{
			// Any "/prefix" is split off so the address and the prefix are checked separately;
			// without a slash the prefix is "0".
			string refIPv6Addr = null;
			string refIPv6Prefix = null;
			IPv6AddressRemovePrefix(m_ViewData.IPv6GlobalAddress, ref refIPv6Addr, ref refIPv6Prefix);

			// Check IPv6 Address
			var AppIPv6Address = DependencyService.Get<IPlatformUniqueUtility>().GetIPv6Address();
			// Both DNS entries go to the address check even when the DNS fields are disabled, so
			// the address can be compared with them.
			List<string> AppDns = new List<string>();
			AppDns.Add(m_ViewData.IPv6PrimaryDNSServerAddress);
			AppDns.Add(m_ViewData.IPv6SecondaryDNSServerAddress);
			var res = CheckIPv6Address(refIPv6Addr, AppIPv6Address, m_ViewData.IPv6GatewayAddress, AppDns, ref ErrMessage);
			// Code 7 is handled like the IPv4 gateway warning: kept in IPv6Err while checking
			// continues.
			if (res == 7)
			{
				DependencyService.Get<ILoggingService>().Error("CheckIPv6Address Failed", this.GetType().Name, nameof(CheckInputParameters));
				DependencyService.Get<ILoggingService>().Info("END false", this.GetType().Name, nameof(CheckInputParameters));
				IPv6Err = ErrMessage;
			}
			else if (res != 0)
			{
				DependencyService.Get<ILoggingService>().Error("CheckIPv6Address Failed", this.GetType().Name, nameof(CheckInputParameters));
				DependencyService.Get<ILoggingService>().Info("END false", this.GetType().Name, nameof(CheckInputParameters));
				return false;
			}

			// Check IPv6 Address Prefix
			if (!CheckIPv6AddressPrefix(refIPv6Prefix, ref ErrMessage))
			{
				DependencyService.Get<ILoggingService>().Error("CheckIPv6AddressPrefix Failed", this.GetType().Name, nameof(CheckInputParameters));
				DependencyService.Get<ILoggingService>().Info("END false", this.GetType().Name, nameof(CheckInputParameters));
				return false;
			}

			// Check IPv6 Address Default-Gateway
			if (m_ViewData.IPv6GatewayAddressEnable)
			{
				if (!CheckIPv6DefaultGateway(m_ViewData.IPv6GatewayAddress, ref ErrMessage))
				{
					DependencyService.Get<ILoggingService>().Error("CheckIPv6DefaultGateway Failed", this.GetType().Name, nameof(CheckInputParameters));
					DependencyService.Get<ILoggingService>().Info("END false", this.GetType().Name, nameof(CheckInputParameters));
					return false;
				}
			}
		}

		/*** Check IPv6 Address DNS ***/
		if (m_ViewData.IPv6DNSAddressEnable && m_ViewData.IPv6DNSVisible)
		{
			// Check IPv6 Address Primary DNS
			if (!CheckIPv6DNS(m_ViewData.IPv6PrimaryDNSServerAddress, true, ref ErrMessage))
			{
				DependencyService.Get<ILoggingService>().Error("CheckIPv6DNS(1) Failed", this.GetType().Name, nameof(CheckInputParameters));
				DependencyService.Get<ILoggingService>().Info("END false", this.GetType().Name, nameof(CheckInputParameters));
				return false;
			}

			// Check IPv6 Address Secondary DNS
			if (!CheckIPv6DNS(m_ViewData.IPv6SecondaryDNSServerAddress, false, ref ErrMessage))
			{
				DependencyService.Get<ILoggingService>().Error("CheckIPv6DNS(2) Failed", this.GetType().Name, nameof(CheckInputParameters));
				DependencyService.Get<ILoggingService>().Info("END false", this.GetType().Name, nameof(CheckInputParameters));
				return false;
			}
		}

		// Restores the kept warning, since later successful checks have overwritten ErrMessage
		// with an empty string.
		if (!string.IsNullOrEmpty(IPv6Err))
		{
			ErrMessage = IPv6Err;
		}

		DependencyService.Get<ILoggingService>().Info("END true", this.GetType().Name, nameof(CheckInputParameters));
		return true;
	}

	/// <summary>IPv6アドレス・プレフィクス分割</summary>
	/// <param name="ipv6addr">IPv6アドレス</param>
	/// <param name="addr">IPv6アドレス部</param>
	/// <param name="prefix">プレフィクス部</param>
	private void IPv6AddressRemovePrefix(string ipv6addr, ref string addr, ref string prefix)
	{
		// Requires a non-null string. Example: "2001:db8::5/64" gives address "2001:db8::5" and
		// prefix "64"; with more than one slash only the first two pieces are used.
		if (ipv6addr.IndexOf('/') != -1)    // Contains "/prefix"
		{
			addr = ipv6addr.Split('/')[0];
			prefix = ipv6addr.Split('/')[1];
		}
		else
		{
			addr = ipv6addr;
			prefix = "0";
		}
	}

	/// <summary>デバイス名チェック</summary>
	/// <param name="devicename">デバイス名</param>
	/// <param name="windows">WSS対応版デバイスか</param>
	/// <returns>true:成功 false:失敗</returns>
	private bool CheckDeviceName(string devicename, bool windows, ref string errormessage)
	{
		// The code from ICommonUtility is converted at once, so errormessage is always replaced,
		// with an empty string when the code is 0.
		byte res = DependencyService.Get<ICommonUtility>().CheckDeviceName(m_ViewData.DeviceName, windows);
		errormessage = ConvertDeviceNameErrorCodeToString(res, windows);
		return res == 0;
	}

	/// <summary>デバイス名チェック結果メッセージ変換</summary>
	/// <param name="errorcode">結果エラーコード</param>
	/// <param name="windows">WSS対応版デバイスか</param>
	/// <returns>変換後メッセージ</returns>
	private string ConvertDeviceNameErrorCodeToString(byte errorcode, bool windows)
	{
		string errormessage;

		// Codes 1 and 3 have WSS-specific wording, code 2 is shared, and any unlisted code gives
		// the internal error message.
		switch (errorcode)
		{
			case 0:
				errormessage = "";
				break;
			case 1:
				if (!windows)
				{
					errormessage = MagicalFinder.Resources.AppResources.DeviceNameHeaderInvalidCharMessage;
				}
				else
				{
					errormessage = MagicalFinder.Resources.AppResources.DeviceNameWSSHeaderInvalidCharMessage;
				}
				break;
			case 2:
				errormessage = MagicalFinder.Resources.AppResources.DeviceNameInvalidCharMessage;
				break;
			case 3:
				if (!windows)
				{
					errormessage = MagicalFinder.Resources.AppResources.DeviceNameCharLengthOverMessage;
				}
				else
				{
					errormessage = MagicalFinder.Resources.AppResources.DeviceNameWSSCharLengthOverMessage;
				}
				break;
			default:
				errormessage = MagicalFinder.Resources.AppResources.InternalErrorOccurredMessage;
				break;
		}

		return errormessage;
	}

	/// <summary>ワークグループチェック</summary>
	/// <param name="workgroup">ワークグループ</param>
	/// <param name="windows">WSS対応版デバイスか</param>
	/// <returns>true:成功 false:失敗</returns>
	private bool CheckWorkGroup(string workgroup, bool windows, ref string errormessage)
	{
		byte res;
		res = DependencyService.Get<ICommonUtility>().CheckWorkGroup(workgroup, windows);
		errormessage = ConvertWorkGroupErrorCodeToString(res, windows);
		return (res == 0);
	}

	/// <summary>ワークグループチェック結果メッセージ変換</summary>
	/// <param name="errorcode">結果エラーコード</param>
	/// <param name="windows">WSS対応版デバイスか</param>
	/// <returns>変換後メッセージ</returns>
	private string ConvertWorkGroupErrorCodeToString(byte errorcode, bool windows)
	{
		string errormessage;

		// Only code 3, the length limit, has a WSS variant; codes 1 and 2 share one wording.
		switch (errorcode)
		{
			case 0:
				errormessage = "";
				break;
			case 1:
				errormessage = MagicalFinder.Resources.AppResources.WorkGroupHeaderInvalidCharMessage;
				break;
			case 2:
				errormessage = MagicalFinder.Resources.AppResources.WorkGroupInvalidCharMessage;
				break;
			case 3:
				if (!windows)
				{
					errormessage = MagicalFinder.Resources.AppResources.WorkGroupCharLengthOverMessage;
				}
				else
				{
					errormessage = MagicalFinder.Resources.AppResources.WorkGroupWSSCharLengthOverMessage;
				}
				break;
			default:
				errormessage = MagicalFinder.Resources.AppResources.InternalErrorOccurredMessage;
				break;
		}

		return errormessage;
	}

	/// <summary>IPv4 Address チェック</summary>
	/// <param name="ipaddr">IPv4 Address</param>
	/// <param name="app_ipaddr">Application土のIP Address</param>
	/// <param name="subnetmask">Subnet Mask</param>
	/// <param name="gateway">Default Gateway</param>
	/// <returns>0：成功 0以外：失敗</returns>
	private byte CheckIPAddress(string ipaddr, List<string> app_ipaddr, string subnetmask, string gateway, ref string errormessage)
	{
		// Returns the raw code rather than a bool because the caller treats one code as a warning
		// rather than a failure.
		byte res = DependencyService.Get<ICommonUtility>().CheckIPAddress(ipaddr, app_ipaddr, subnetmask, gateway);
		errormessage = ConvertIPv4AddressErrorCodeToString(res);
		return res;
	}

	/// <summary>IPv4 Addressチェック結果メッセージ変換</summary>
	/// <param name="errorcode">結果エラーコード</param>
	/// <returns>変換後メッセージ</returns>
	private string ConvertIPv4AddressErrorCodeToString(byte errorcode)
	{
		string errormessage;

		// Codes 1 to 7 each have their own message; code 0 yields an empty string, which clears
		// text left by an earlier check.
		switch (errorcode)
		{
			case 0:
				errormessage = "";
				break;
			case 1:
				errormessage = MagicalFinder.Resources.AppResources.IPv4AddressInputFailedMessage;
				break;
			case 2:
				errormessage = MagicalFinder.Resources.AppResources.IPv4AddressInvalidAddressMessage;
				break;
			case 3:
				errormessage = MagicalFinder.Resources.AppResources.IPv4AddressSameSendAddressMessage;
				break;
			case 4:
				errormessage = MagicalFinder.Resources.AppResources.IPv4AddressSameGatewayMessage;
				break;
			case 5:
				errormessage = MagicalFinder.Resources.AppResources.IPv4AddressSameNetworkAddressMessage;
				break;
			case 6:
				errormessage = MagicalFinder.Resources.AppResources.IPv4AddressSameBroadcastAddressMessage;
				break;
			case 7:
				errormessage = MagicalFinder.Resources.AppResources.IPv4AddressDifferentGatewayNetworkMessage;
				break;
			default:
				errormessage = MagicalFinder.Resources.AppResources.InternalErrorOccurredMessage;
				break;
		}

		return errormessage;
	}

	/// <summary>IPv4サブネットマスクチェック</summary>
	/// <param name="subnetmask">IPv4サブネットマスク</param>
	/// <returns>true:成功 false:失敗</returns>
	private bool CheckSubnetMask(string subnetmask, ref string errormessage)
	{
		byte res = DependencyService.Get<ICommonUtility>().CheckSubnetMask(subnetmask);
		errormessage = ConvertIPv4SubnetMaskErrorCodeToString(res);
		return res == 0;
	}

	/// <summary>IPv4サブネットマスクチェック結果メッセージ変換</summary>
	/// <param name="errorcode">結果エラーコード</param>
	/// <returns>変換後メッセージ</returns>
	private string ConvertIPv4SubnetMaskErrorCodeToString(byte errorcode)
	{
		string errormessage;

		// Codes 1 and 2 separate an input failure from an invalid mask; anything else is reported
		// as an internal error.
		switch (errorcode)
		{
			case 0:
				errormessage = "";
				break;
			case 1:
				errormessage = MagicalFinder.Resources.AppResources.IPv4SubnetMaskInputFailedMessage;
				break;
			case 2:
				errormessage = MagicalFinder.Resources.AppResources.IPv4SubnetMaskInvalidAddressMessage;
				break;
			default:
				errormessage = MagicalFinder.Resources.AppResources.InternalErrorOccurredMessage;
				break;
		}

		return errormessage;
	}

	/// <summary>IPv4デフォルトゲートウェイチェック</summary>
	/// <param name="gateway">IPv4デフォルトゲートウェイ</param>
	/// <param name="subnetmask">サブネットマスク</param>
	/// <returns>true:成功 false:失敗</returns>
	private bool CheckDefaultGateway(string gateway, string subnetmask, ref string errormessage)
	{
		byte res = DependencyService.Get<ICommonUtility>().CheckDefaultGateway(gateway, subnetmask);
		errormessage = ConvertIPv4DefaultGatewayErrorCodeToString(res);
		return res == 0;
	}

	/// <summary>IPv4デフォルトゲートウェイチェック結果メッセージ変換</summary>
	/// <param name="errorcode">結果エラーコード</param>
	/// <returns>変換後メッセージ</returns>
	private string ConvertIPv4DefaultGatewayErrorCodeToString(byte errorcode)
	{
		string errormessage;

		// Each code maps to one resource; unlisted codes fall back to the internal error message.
		switch (errorcode)
		{
			case 0:
				errormessage = "";
				break;
			case 1:
				errormessage = MagicalFinder.Resources.AppResources.IPv4DefaultGatewayInputFailedMessage;
				break;
			case 2:
				errormessage = MagicalFinder.Resources.AppResources.IPv4DefaultGatewaySameNetworkAddressMessage;
				break;
			case 3:
				errormessage = MagicalFinder.Resources.AppResources.IPv4DefaultGatewaySameBroadcastAddressMessage;
				break;
			default:
				errormessage = MagicalFinder.Resources.AppResources.InternalErrorOccurredMessage;
				break;
		}

		return errormessage;
	}

	/// <summary>IPv4 Address DNSチェック</summary>
	/// <param name="dnsaddr">DNSアドレス</param>
	/// <param name="subnetmask">Subnet Mask</param>
	/// <param name="primary">使用対象(true：Primaryアドレス false：Secondaryアドレス)</param>
	/// <returns>true：成功 false：失敗</returns>
	private bool CheckDNS(string dnsaddr, string subnetmask, bool primary, ref string errormessage)
	{
		// primary is passed to the check and also picks the primary or secondary wording of each
		// message.
		byte res = DependencyService.Get<ICommonUtility>().CheckDNS(dnsaddr, subnetmask, primary);
		errormessage = ConvertIPv4DNSErrorCodeToString(res, primary);
		return res == 0;
	}

	// <summary>IPv4 Address DNSチェック結果メッセージ変換</summary>
	/// <param name="errorcode">結果エラーコード</param>
	/// <param name="primary">使用対象(true：Primaryアドレス false：Secondaryアドレス)</param>
	/// <returns>変換後メッセージ</returns>
	private string ConvertIPv4DNSErrorCodeToString(byte errorcode, bool primary)
	{
		string errormessage;

		switch (errorcode)
		{
			case 0:
				errormessage = "";
				break;
			case 1:
				if (primary)
				{
					errormessage = MagicalFinder.Resources.AppResources.IPv4PrimaryDNSInputFailedMessage;
				}
				else
				{
					errormessage = MagicalFinder.Resources.AppResources.IPv4SecondaryDNSInputFailedMessage;
				}
				break;
			case 2:
				if (primary)
				{
					errormessage = MagicalFinder.Resources.AppResources.IPv4PrimaryDNSInvalidAddressMessage;
				}
				else
				{
					errormessage = MagicalFinder.Resources.AppResources.IPv4SecondaryDNSInvalidAddressMessage;
				}
				break;
			case 3:
				if (primary)
				{
					errormessage = MagicalFinder.Resources.AppResources.IPv4PrimaryDNSSameBroadcastAddressMessage;
				}
				else
				{
					errormessage = MagicalFinder.Resources.AppResources.IPv4SecondaryDNSSameBroadcastAddressMessage;
				}
				break;
			default:
				errormessage = MagicalFinder.Resources.AppResources.InternalErrorOccurredMessage;
				break;
		}

		return errormessage;
	}

	/// <summary>IPv6 Address チェック</summary>
	/// <param name="ipaddr">IPv6 Address</param>
	/// <param name="app_ipaddr">Application土のIP Address</param>
	/// <param name="gateway">Default Gateway</param>
	/// <param name="dns">PrimaryおよびSecondaryのDNSリスト</param>
	/// <returns>0：成功 0以外：失敗</returns>
	private byte CheckIPv6Address(string ipaddr, List<string> app_ipaddr, string gateway, List<string> dns, ref string errormessage)
	{
		// Returns the raw code so the caller can treat code 7 as a warning.
		byte res = DependencyService.Get<ICommonUtility>().CheckIPv6Address(ipaddr, app_ipaddr, gateway, dns);
		errormessage = ConvertIPv6AddressErrorCodeToString(res);
		return res;
	}

	/// <summary>IPv6 Addressチェック結果メッセージ変換</summary>
	/// <param name="errorcode">結果エラーコード</param>
	/// <returns>変換後メッセージ</returns>
	private string ConvertIPv6AddressErrorCodeToString(byte errorcode)
	{
		string errormessage;

		switch (errorcode)
		{
			case 0:
				errormessage = "";
				break;
			case 1:
				errormessage = MagicalFinder.Resources.AppResources.IPv6AddressInputFailedMessage;
				break;
			case 2:
				errormessage = MagicalFinder.Resources.AppResources.IPv6AddressInvalidAddressMessage;
				break;
			case 3:
				errormessage = MagicalFinder.Resources.AppResources.IPv6AddressSameSendAddressMessage;
				break;
			case 4:
				errormessage = MagicalFinder.Resources.AppResources.IPv6AddressSameGatewayMessage;
				break;
			case 5:
				errormessage = MagicalFinder.Resources.AppResources.IPv6AddressSameDNSMessage;
				break;
			default:
				errormessage = MagicalFinder.Resources.AppResources.InternalErrorOccurredMessage;
				break;
		}

		return errormessage;
	}

	/// <summary>IPv6アドレスプレフィックスチェック</summary>
	/// <param name="prefix">IPv6アドレスプレフィックス</param>
	/// <returns>true:成功 false:失敗</returns>
	private bool CheckIPv6AddressPrefix(string prefix, ref string errormessage)
	{
		// The prefix is the text after the slash, or "0" when the address had none.
		byte res = DependencyService.Get<ICommonUtility>().CheckIPv6AddressPrefix(prefix);
		errormessage = ConvertIPv6AddressPrefixErrorCodeToString(res);
		return res == 0;
	}

	/// <summary>IPv6アドレスプレフィクスチェック結果メッセージ変換</summary>
	/// <param name="errorcode">結果エラーコード</param>
	/// <returns>変換後メッセージ</returns>
	private string ConvertIPv6AddressPrefixErrorCodeToString(byte errorcode)
	{
		string errormessage;

		switch (errorcode)
		{
			case 0:
				errormessage = "";
				break;
			case 1:
				errormessage = MagicalFinder.Resources.AppResources.IPv6AddressPrefixInvalidPrefixMessage;
				break;
			default:
				errormessage = MagicalFinder.Resources.AppResources.InternalErrorOccurredMessage;
				break;
		}

		return errormessage;
	}

	/// <summary>IPv6デフォルトゲートウェイチェック</summary>
	/// <param name="gateway">IPv6デフォルトゲートウェイ</param>
	/// <returns>true:成功 false:失敗</returns>
	private bool CheckIPv6DefaultGateway(string gateway, ref string errormessage)
	{
		byte res = DependencyService.Get<ICommonUtility>().CheckIPv6DefaultGateway(gateway);
		errormessage = ConvertIPv6DefaultGatewayErrorCodeToString(res);
		return res == 0;
	}

	/// <summary>IPv6デフォルトゲートウェイチェック結果メッセージ変換</summary>
	/// <param name="errorcode">結果エラーコード</param>
	/// <returns>変換後メッセージ</returns>
	private string ConvertIPv6DefaultGatewayErrorCodeToString(byte errorcode)
	{
		string errormessage;

		switch (errorcode)
		{
			case 0:
				errormessage = "";
				break;
			case 1:
				errormessage = MagicalFinder.Resources.AppResources.IPv6DefaultGatewayInputFailedMessage;
				break;
			case 2:
				errormessage = MagicalFinder.Resources.AppResources.IPv6DefaultGatewayInvalidAddressMessage;
				break;
			default:
				errormessage = MagicalFinder.Resources.AppResources.InternalErrorOccurredMessage;
				break;
		}

		return errormessage;
	}

	/// <summary>IPv6 Address DNSチェック</summary>
	/// <param name="dnsaddr">DNSアドレス</param>
	/// <param name="primary">使用対象(true：Primaryアドレス false：Secondaryアドレス)</param>
	/// <returns>true：成功 false：失敗</returns>
	public bool CheckIPv6DNS(string dnsaddr, bool primary, ref string errormessage)
	{
		// Same code-to-message pattern as CheckDNS, without a subnet mask; primary picks the
		// message wording.
		byte res = DependencyService.Get<ICommonUtility>().CheckIPv6DNS(dnsaddr, primary);
		errormessage = ConvertIPv6DNSErrorCodeToString(res, primary);
		return res == 0;
	}

	/// <summary>IPv6 Address DNSチェック結果メッセージ変換</summary>
	/// <param name="errorcode">結果エラーコード</param>
	/// <param name="primary">使用対象(true：Primaryアドレス false：Secondaryアドレス)</param>
	/// <returns>変換後メッセージ</returns>
	private string ConvertIPv6DNSErrorCodeToString(byte errorcode, bool primary)
	{
		string errormessage;

		switch (errorcode)
		{
			case 0:
				errormessage = "";
				break;
			case 1:
				if (primary)
				{
					errormessage = MagicalFinder.Resources.AppResources.IPv6PrimaryDNSInputFailedMessage;
				}
				else
				{
					errormessage = MagicalFinder.Resources.AppResources.IPv6SecondaryDNSInputFailedMessage;
				}
				break;
			case 2:
				if (primary)
				{
					errormessage = MagicalFinder.Resources.AppResources.IPv6PrimaryDNSInvalidAddressMessage;
				}
				else
				{
					errormessage = MagicalFinder.Resources.AppResources.IPv6SecondaryDNSInvalidAddressMessage;
				}
				break;
			default:
				errormessage = MagicalFinder.Resources.AppResources.InternalErrorOccurredMessage;
				break;
		}

		return errormessage;
	}

	/// <summary>
	/// Builds the message for a failed authentication status: WRONGPW, TIMEOUT and USER have their
	/// own messages, and every other status is reported as device not found. OKBtn_Click calls it
	/// only when IsSuccessAuthStatus is false.
	/// </summary>
	private string ConvertAuthStatusString(byte apfp_authstatus)
	{
		string scanActionMessage = "";

		switch ((SCAN_STATUS)apfp_authstatus)
		{
			case SCAN_STATUS.WRONGPW:
				scanActionMessage = MagicalFinder.Resources.AppResources.AuthStatusPasswordWrongMessage;
				break;
			case SCAN_STATUS.TIMEOUT:
				scanActionMessage = MagicalFinder.Resources.AppResources.AuthStatusDeviceTimeoutMessage;
				break;
			case SCAN_STATUS.USER:
				scanActionMessage = MagicalFinder.Resources.AppResources.AuthStatusUserLoginMessage;
				break;
			default:
				scanActionMessage = MagicalFinder.Resources.AppResources.AuthStatusDeviceNotFoundMessage;
				break;
		}

		return scanActionMessage;
	}
}
