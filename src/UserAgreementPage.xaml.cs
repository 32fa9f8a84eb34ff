/*
 * Shows the software license in a web view, with a checkbox for the privacy-policy agreement that
 * starts checked. Confirming stores the license number and the agreement in preferences, then
 * replaces the app's root page. Links in the license open in the system browser rather than in the
 * web view.
 */
using MagicalFinder.Resources;

namespace MagicalFinder;

public partial class UserAgreementPage : ContentPage
{
    /// <summary>
    /// Starts true to match the checkbox, which the constructor sets checked.
    /// </summary>
    private bool _PrivacyPolicyAgreement = true;

    public bool PrivacyPolicyAgreement
    {
        get { return _PrivacyPolicyAgreement; }
        set
        {
            _PrivacyPolicyAgreement = value;
            OnPropertyChanged(nameof(PrivacyPolicyAgreement));
        }
    }

    public UserAgreementPage(bool bShowRenewal = false)
	{
		InitializeComponent();
		// Setting this may raise the checked-changed handler, which copies the same true value
		// into the property.
		CheckBoxAgreement.IsChecked = true;
		if(bShowRenewal == true)
		{
			// The alert is not awaited, so construction carries on while it is shown.
			DisplayAlert(AppResources.LicenseUpdateTitle,AppResources.LicenseUpdateConfirm,"OK");
		}
		if (DeviceInfo.Platform == DevicePlatform.iOS)
		{
			Padding = new Thickness(0, 20, 0, 0);
		}
		else
		{
			Padding = new Thickness(0, 0, 0, 0);
		}
		var culture = DependencyService.Get<ILocale>().GetCurrentCultureInfo();
		// A Japanese UI culture loads SOFTWARE_LICENSE.html from the platform base URL; any other
		// language loads SOFTWARE_LICENSE_EN.html.
		SoftwareLicenseAgreement.Source = new Uri(DependencyService.Get<IPlatformUniqueUtility>().GetBaseUrl()
		+ ((culture.TwoLetterISOLanguageName == "ja")? "SOFTWARE_LICENSE.html" : "SOFTWARE_LICENSE_EN.html"));
	}

	void AgreementBtn_Clicked(object sender, EventArgs e)
    {
		try
		{
			// If the resource is not a valid integer, the exception is logged. Neither preference
			// is written and the page stays open, because both writes come after the parse.
			int intLicensePublishmentNumber = int.Parse(AppResources.LicensePublishmentNumber);
			bool bFirebase_Agreement = PrivacyPolicyAgreement;
			Preferences.Default.Set("license_Publish_Num", intLicensePublishmentNumber);
			Preferences.Default.Set("firebase_Agreement", bFirebase_Agreement);
			// Replacing the root page drops this page, so the user cannot navigate back to it.
			Application.Current.MainPage = new NavigationPage(new MainPage());
			if (DeviceInfo.Platform == DevicePlatform.Android)
			{
				((NavigationPage)Application.Current.MainPage).BarBackgroundColor = Color.FromArgb("#c0c0c0");
				((NavigationPage)Application.Current.MainPage).BarTextColor = Color.FromArgb("#000000");
			}
		}
		catch(Exception ex)
		{
			DependencyService.Get<ILoggingService>().Error(ex.ToString(), this.GetType().Name
				, "AgreementBtn_Clicked");
		}
    }

    private void OnNavigating(object sender, WebNavigatingEventArgs e)
    {
        // Matches both http and https links. Other URLs, such as the license file under the base
        // URL, keep loading in the web view.
        if (e.Url.StartsWith("http"))
        {
			try
			{
				Uri uri = new Uri(e.Url);
				Browser.Default.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
			}
			catch(Exception)
			{

			}
			// Navigation is cancelled even when opening the browser throws, so the web view keeps
			// showing the license.
			e.Cancel = true;
        }
    }

	private void OnCheckBoxCheckedChanged(object sender, CheckedChangedEventArgs e)
	{
		PrivacyPolicyAgreement = CheckBoxAgreement.IsChecked;
	}
 
	private void PrivacyPolicyTapped(object sender, EventArgs e)
	{
		// START and END traces bracket the call, and END is logged even after an error.
		DependencyService.Get<ILoggingService>().Trace("START", GetType().Name , "PrivacyPolicyTapped"); 
		try
		{
			if (DeviceInfo.Platform == DevicePlatform.iOS)
			{
				Browser.Default.OpenAsync(new Uri(AppResources.URLApplicationPrivacyPolicy), BrowserLaunchMode.SystemPreferred); 
			}
			else if (DeviceInfo.Platform == DevicePlatform.Android)
			{
				Browser.Default.OpenAsync(new Uri(AppResources.URLApplicationPrivacyPolicy), BrowserLaunchMode.SystemPreferred);
			}
			else
			{
				Browser.Default.OpenAsync(new Uri(AppResources.URLApplicationPrivacyPolicy), BrowserLaunchMode.SystemPreferred);
			}
		}
		catch (Exception ex)
		{
			DependencyService.Get<ILoggingService>().Error(ex.ToString(),GetType().Name, "PrivacyPolicyTapped");
		}
		DependencyService.Get<ILoggingService>().Trace("END", GetType().Name, "PrivacyPolicyTapped");
	}
} 
