/*
 * Code-behind for an about-style page. The constructor restores the agreement checkbox from stored
 * preferences, and the button handlers open external pages in the system browser or push a license
 * page onto the navigation stack. A checkbox change feeds the platform analytics switch and is
 * written back to the same preference key, so the choice persists across launches. OnAppearing and
 * the license button share one flag that limits pushes to one per appearance.
 */
using System;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Text;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Storage;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using System.Diagnostics.CodeAnalysis;

using Microsoft.Maui.Controls.Shapes;
using MagicalFinder.Resources;

namespace MagicalFinder;
public partial class VersionPage : ContentPage
    {
        /// <summary>
        /// Set after a push and cleared in OnAppearing, so repeated taps while the page is still on
        /// top push only one license page.
        /// </summary>
        private bool PushedNextPage;

        public VersionPage()
        {
            // Each method logs START and END with the class and method name; lifecycle methods log
            // at Info level and button handlers at Debug.
            DependencyService.Get<ILoggingService>().Info("START", this.GetType().Name, ".ctor");
            try
            {
                InitializeComponent();
                AppIcon.Source = ImageSource.FromFile("appicon.png");
                // The checkbox is unchecked when the key has never been stored, because the
                // default is false.
                CheckBoxAgreement.IsChecked = Microsoft.Maui.Storage.Preferences.Default.Get("firebase_Agreement", false);
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed, so the page is still constructed and the
                // END entry is still written.
                DependencyService.Get<ILoggingService>().Error(ex.ToString(), this.GetType().Name, ".ctor");
            }
            DependencyService.Get<ILoggingService>().Info("END", this.GetType().Name, ".ctor");
        }
        protected override void OnAppearing()
        {
            DependencyService.Get<ILoggingService>().Info("START", this.GetType().Name, "OnAppearing");

            try
            {
                base.OnAppearing();
                // 画面再表示に遷移制御フラグをリセット
                PushedNextPage = false;
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILoggingService>().Error(ex.ToString(), this.GetType().Name, "OnAppearing");
            }
            DependencyService.Get<ILoggingService>().Info("END", this.GetType().Name, "OnAppearing");
        }
        void DraleNoOpenBtn_Click(Object sender, EventArgs e)
        {
            DependencyService.Get<ILoggingService>().Debug("START", this.GetType().Name, "DraleNoOpenBtn_Click");

            try
            {
                // The URI is fixed and the same one the store handler falls back to.
                Browser.Default.OpenAsync(new Uri("http://www.draleno.jp"), BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILoggingService>().Error(ex.ToString(), this.GetType().Name, "DraleNoOpenBtn_Click");
            }
            DependencyService.Get<ILoggingService>().Debug("END", this.GetType().Name, "DraleNoOpenBtn_Click");
        }
        void StoreOpenBtn_Click(Object sender, EventArgs e)
        {
            DependencyService.Get<ILoggingService>().Debug("START", this.GetType().Name, "StoreOpenBtn_Click");

            try
            {
                // iOS and Android each get their own store page; every other platform falls
                // through to the general site.
                if (DeviceInfo.Platform == DevicePlatform.iOS)
                {
                    Browser.Default.OpenAsync(new Uri("https://itunes.apple.com/jp/app/magical-finder/id486231519?mt=8"), BrowserLaunchMode.SystemPreferred);
                }
                else if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    Browser.Default.OpenAsync(new Uri("https://play.google.com/store/apps/details?id=jp.draleno.magicalfinder&hl=ja"), BrowserLaunchMode.SystemPreferred);
                }
                else
                {
                    Browser.Default.OpenAsync(new Uri("http://www.draleno.jp"), BrowserLaunchMode.SystemPreferred);
                }
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILoggingService>().Error(ex.ToString(), this.GetType().Name, "StoreOpenBtn_Click");
            }
            DependencyService.Get<ILoggingService>().Debug("END", this.GetType().Name, "StoreOpenBtn_Click");
        }
        void SoftwareLicenseAgreementBtn_Click(Object sender, EventArgs e)
        {
            DependencyService.Get<ILoggingService>().Debug("START", this.GetType().Name, "SoftwareLicenseAgreementBtn_Click");

            try
            {
                // This early return skips the END log entry because it leaves the method before
                // the final logging call.
                if (PushedNextPage == true)
                {
                    return;
                }              
                Navigation.PushAsync(new SoftwareLicenseAgreementPage());
                // The flag is set right after PushAsync is called rather than after navigation
                // completes, so a second tap arriving in between already sees true.
                PushedNextPage = true;
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILoggingService>().Error(ex.ToString(), this.GetType().Name, "SoftwareLicenseAgreementBtn_Click");
            }
            DependencyService.Get<ILoggingService>().Debug("END", this.GetType().Name, "SoftwareLicenseAgreementBtn_Click");
        }
        void PrivacyPolicyBtn_Click(Object sender, EventArgs e)
        {
            DependencyService.Get<ILoggingService>().Debug("START", this.GetType().Name, "PrivacyPolicyBtn_Click");

            try
            {
                // The privacy policy address comes from the resource class rather than a literal,
                // so it can differ per resource set.
                Browser.Default.OpenAsync(new Uri(AppResources.URLApplicationPrivacyPolicy), BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                DependencyService.Get<ILoggingService>().Error(ex.ToString(), this.GetType().Name, "PrivacyPolicyBtn_Click");
            }
            DependencyService.Get<ILoggingService>().Debug("END", this.GetType().Name, "PrivacyPolicyBtn_Click");
        }
        void OnCheckBoxCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // The handler reads the control's current state rather than the event argument. It has
            // no try/catch, so an exception from either call reaches the event raiser.
            DependencyService.Get<IPlatformUniqueUtility>().SetAnalyticsCollectionEnabled(CheckBoxAgreement.IsChecked);
            // Writing the value under the key the constructor reads makes the restored checkbox
            // match the last choice.
            Microsoft.Maui.Storage.Preferences.Default.Set("firebase_Agreement", CheckBoxAgreement.IsChecked);
        }
    }
