using Acr.UserDialogs;
using Microsoft.Maui.Devices;
using MagicalFinder.Resources;

// All the code in this file is included in all platforms.

namespace MagicalFinder;

public partial class IPSettingPage : ContentPage
{

	ViewModel m_ViewData;

	string AUTHPassword;

	FindDeviceInfo SelectedDevice;

	bool PushedNextPage;

	/// <summary>
	/// ビュー更新用データ格納クラス
	/// </summary>
	public class ViewModel
	{
		// IP情報設定
		public bool IPv4DHCP { get; set; }
		public string? IPv4AddressText { get; set; }
		public string? IPv4Address { get; set; }
		public bool IPv4AddressEnable { get; set; }
		public string? IPv4SubnetMaskText { get; set; }
		public string? IPv4SubnetMask { get; set; }
		public bool IPv4SubnetMaskEnable { get; set; }
		public string? IPv4DefaultGatewayText { get; set; }
		public string? IPv4DefaultGateway { get; set; }
		public bool IPv4DefaultGatewayEnable { get; set; }
		public string? DeviceName { get; set; }
		public string? DeviceWorkGroup { get; set; }
		public int IPv6AddressIndex { get; set; }
		public bool IPv6GlobalAddressEnableText { get; set; }
		public string? IPv6GlobalAddress { get; set; }
		public bool IPv6AddressEnable { get; set; }
		public bool IPv6GatewayAddressEnableText { get; set; }
		public string? IPv6GatewayAddress { get; set; }
		public bool IPv6GatewayAddressEnable { get; set; }

		// DNS情報設定
		public int IPv4DNSIndex { get; set; }
		public bool IPv4DNSEnable { get; set; }
		public string? IPv4DNSAddressText { get; set; }
		public string? IPv4PrimaryDNSServerAddress { get; set; }
		public string? IPv4SecondaryDNSServerAddress { get; set; }
		public bool IPv4DNSAddressEnable { get; set; }
		public int IPv6DNSIndex { get; set; }
		public bool IPv6DNSEnable { get; set; }
		public bool IPv6DNSAddressEnableText { get; set; }
		public string? IPv6PrimaryDNSServerAddress { get; set; }
		public string? IPv6SecondaryDNSServerAddress { get; set; }
		public bool IPv6DNSAddressEnable { get; set; }

		// ディスプレイ表示設定
		public bool EthernetVisible { get; set; }
		public bool IPv4AddressVisible { get; set; }
		public bool IPv4SubnetMaskVisible { get; set; }
		public bool IPv4DefaultGatewayVisible { get; set; }

		public bool IPv6Visible { get; set; }
		public bool IPv6GatewayVisible { get; set; }

		public bool IPv4DNSVisible { get; set; }

		public bool IPv6DHCPVisible { get; set; }
		public bool IPv6DNSVisible { get; set; }

		public bool IPv6GatewayEnabled { get; set; }

		public bool DeviceNameVisible { get; set; }
		public bool DeviceWorkGroupVisible { get; set; }
	}

	public IPSettingPage(FindDeviceInfo SelectedDevice, string AUTHPassword)
	{
		DependencyService.Get<ILoggingService>()
			.Info("START", GetType().Name, ".ctor");
		try
		{
			Title = AppResources.NetworkSettingTitle;
			InitializeComponent();

			this.AUTHPassword = AUTHPassword;
			this.SelectedDevice = SelectedDevice;

			// When apfp_ipv4_dns_cfg is 1 only the fixed entry exists, so the IPv4 DNS index can
			// only be 0.
			if (this.SelectedDevice.apfp_ipv4_dns_cfg == 1)
			{
				IPv4DNSPicker.Items.Add(AppResources.DNSFixedSettingText);
			}
			else
			{
				IPv4DNSPicker.Items.Add(AppResources.DNSFixedSettingText);
				IPv4DNSPicker.Items.Add(AppResources.DNSDHCPText);
			}

			bool autoIPv6OnlyEnable = DependencyService.Get<IAPFPUtility>().GetAutoIPv6Only(SelectedDevice.apfp_op);
			// The order of items here defines the index that NetworkParametersChange sends and
			// remaps. Index 0 is always no setting and index 1 is always static.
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
					// The third item is AutoIP when the operation code allows auto IPv6 only or
					// the set flag is 4. Otherwise the third and fourth items are stateless and
					// DHCPv6 on.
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
			// When apfp_ipv6_dns_cfg is 1 the DHCP entry is left out, so only indexes 0 and 1
			// exist.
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

	protected override void OnAppearing()
	{
		DependencyService.Get<ILoggingService>()
			.Info("START", GetType().Name, "OnAppearing");

		try
		{
			base.OnAppearing();
			// The guard flag is cleared each time the page shows again, so buttons work after
			// returning from a pushed page.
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

	protected override bool OnBackButtonPressed()
	{
		DependencyService.Get<ILoggingService>()
			.Debug("START", GetType().Name, "OnBackButtonPressed");

		// 無効化してしまいましょう
		DependencyService.Get<ILoggingService>()
			.Debug("END", GetType().Name, "OnBackButtonPressed");

		// Returning true swallows the hardware back button. Leaving the page must go through
		// Cancel so that the device is unlocked first.
		return true;
	}

	private void IPv4Switch_Toggled(object sender, ToggledEventArgs e)
	{
		DependencyService.Get<ILoggingService>()
			.Trace("START", GetType().Name, "IPv4Switch_Toggled");

		// With DHCP on, the manual address fields are locked. The gateway also stays locked when
		// the operation code does not allow a gateway.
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
				// With DHCP off, IPv4 DNS is forced to the fixed entry and the picker is locked,
				// because DNS cannot come from DHCP.
				m_ViewData.IPv4DNSIndex = 0;
				m_ViewData.IPv4DNSEnable = false;
			}
		}

		DependencyService.Get<ILoggingService>()
			.Trace("END", GetType().Name, "IPv4Switch_Toggled");
	}

	private void IPv4DNSPicker_SelectedIndexChanged(object sender, EventArgs e)
	{
		DependencyService.Get<ILoggingService>()
			.Trace("START", GetType().Name, "IPv4DNSPicker_SelectedIndexChanged");


		// Only index 0, the fixed entry, allows typing DNS server addresses.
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

	private void IPv6Picker_SelectedIndexChanged(object sender, EventArgs e)
	{
		DependencyService.Get<ILoggingService>()
			.Trace("START", GetType().Name, "IPv6Picker_SelectedIndexChanged");


		// Index 1 is static. It unlocks the address, and the gateway only if the operation code
		// allows it. DNS is forced to fixed and locked, since a static address gets no DNS from
		// DHCP.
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
			// Index 0 (no setting) forces IPv6 DNS to no setting as well. The automatic modes
			// leave the DNS choice open.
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
			// Set before the first await so that a second tap during dialogs or network calls is
			// ignored. Every early return below clears it again.
			PushedNextPage = true;

			// WSSコードで、的外れな値が設定されているかもしれないので、ユーザの確認を取る
			if (DependencyService.Get<IAPFPUtility>().IsWSSOperationCode(SelectedDevice.apfp_op))
			{
				if (SelectedDevice.APFP_DeviceName != m_ViewData.DeviceName)
				{
					if (!await DisplayAlert("", AppResources.DeviceNameChangeMessage, AppResources.YesBtnText, AppResources.NoBtnText))
					{
						PushedNextPage = false;
						return;
					}
				}
			}

			string? ErrMessage = null;
			bool bInputSuccess = false;
			bool bSetupSuccess = false;
			byte authStatus = 0;

			// On macOS no loading overlay is shown. Elsewhere the overlay stays up while the check
			// and the setup call run, and is disposed before the result alerts.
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
						if (!string.IsNullOrEmpty(ErrMessage))
						{
							// 変更は要求したがネットワーク通信エラーなどがあった
							await DisplayAlert("", ErrMessage, "OK");
						}
					}
				}
			}
			// Input errors are reported after the overlay has closed. The flag is reset so the
			// user can correct the input and press OK again.
			if (!bInputSuccess)
			{
				// 入力内容を修正し、再入力された時にメッセージを再表示するための処理
				await DisplayAlert("", ErrMessage, "OK");
				PushedNextPage = false;
				return;
			}

			if (!bSetupSuccess)
			{
				await DisplayAlert("", AppResources.NetworkSettingFailedMessage, "OK");
				PushedNextPage = false;
				return;
			}

			string? motion = null;
			// Setup can succeed while authentication fails. The auth status then decides which
			// message is shown.
			if (DependencyService.Get<IAPFPUtility>().IsSuccessAuthStatus(authStatus))
			{
				motion = AppResources.NetworkSettingSuccessMessage;
			}
			else
			{
				motion = ConvertAuthStatusString(authStatus);
			}
			await DisplayAlert("", motion, "OK");

			Navigation.PopToRootAsync();
			// Set after the pop so that the root page starts searching for devices again.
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
			// The unlock request runs before popping, so the device is released when the user
			// cancels.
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
			DependencyService.Get<ILoggingService>().Error(ex.ToString(), GetType().Name, "CancelBtn_Click");
			// The page is popped even if the unlock throws.
			PushedNextPage = false;
		}

		// 戻る
		Navigation.PopAsync();

		DependencyService.Get<ILoggingService>()
			.Info("END", GetType().Name, "CancelBtn_Click");
	}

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
			// The flag is set only after the push has been started, so a push that throws leaves
			// the buttons usable. OnAppearing clears it on return.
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

		// The switch is inverted on the wire: IPv4DHCP true is sent as 0 and false as 1.
		byte IPv4_DHCP_State = (byte)(m_ViewData.IPv4DHCP ? 0 : 1);
		string deviceName = m_ViewData.DeviceName;
		// APFP_WorkGroup is three-state. True joins name and workgroup with '@', false joins them
		// with '?', and null sends the name alone. For example, "NAS01" and "WG" become "NAS01@WG"
		// or "NAS01?WG".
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
		// The picker index is sent as the configuration type, so the order of items added in the
		// constructor must stay in step with it.
		byte IPv6_ConfigurationType = (byte)m_ViewData.IPv6AddressIndex;
		// With apfp_ipv6_cfg 4 the third picker item is DHCPv6ON, so index 2 is remapped to type
		// 3.
		if (SelectedDevice.apfp_ipv6_cfg == 4)
		{
			if (m_ViewData.IPv6AddressIndex == 2)
			{
				IPv6_ConfigurationType = 3;
			}
		}
		// With apfp_ipv6_cfg 5 and set flag 4, the default branch shows the AutoIP item at index
		// 2, which is sent as type 4.
		if (SelectedDevice.apfp_ipv6_cfg == 5)
		{
			if (SelectedDevice.apfp_ipv6_set_flag == 4)
			{
				if (m_ViewData.IPv6AddressIndex == 2)
				{
					IPv6_ConfigurationType = 4;
				}
			}
		}

		// IPv4 DNS client設定初期化
		byte IPv4_DNS_Client = 0;
		// Picker index 0 (fixed) is sent as 2 and index 1 (DHCP) as 1. Any other index leaves the
		// value at 0.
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
		CommunicationHelper.NetworkSetupResult res = await CommunicationHelper.NetworkSetup(SelectedDevice, AUTHPassword, IPv4_DHCP_State, m_ViewData.IPv4Address, m_ViewData.IPv4SubnetMask, m_ViewData.IPv4DefaultGateway, deviceName, IPv6_ConfigurationType, m_ViewData.IPv6GlobalAddress, m_ViewData.IPv6GatewayAddress, IPv4_DNS_Client, m_ViewData.IPv4PrimaryDNSServerAddress, m_ViewData.IPv4SecondaryDNSServerAddress, IPv6_DNS_Client, m_ViewData.IPv6PrimaryDNSServerAddress, m_ViewData.IPv6SecondaryDNSServerAddress);

		DependencyService.Get<ILoggingService>().Info("END", GetType().Name, "NetworkParametersChange");

		return res;
	}

	private bool CheckSameInputParameters()
	{

		// True only when every field still matches what the device reported. IPv4DHCP matches when
		// apfp_flags is not 1. The picker indexes are compared against values derived from the
		// device's configuration codes.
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
}
