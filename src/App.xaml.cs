/*
 * Sets up the application at launch and logs its lifecycle events. On iOS, Android and macOS it
 * first applies the device culture to the resources and localization. It then loads the XAML,
 * customizes the status bar and starts logging. The first page depends on how a stored license
 * number compares with the number in the resources. On resume, the main page is refreshed if it is
 * on top.
 */
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;

namespace MagicalFinder
{
    public partial class App : Application
    {
        private const string classname = "App";

        public static bool FindingDevice { get; set; }

        public App()
        {
            // The static flag is reset on every construction of the app.
            FindingDevice = false;

            if (
                DeviceInfo.Platform == DevicePlatform.iOS
                || DeviceInfo.Platform == DevicePlatform.Android
                || DeviceInfo.Platform == DevicePlatform.macOS
            )
            {
                var currentCultureInfo = DependencyService.Get<ILocale>().GetCurrentCultureInfo();
                MagicalFinder.Resources.AppResources.Culture = currentCultureInfo;
                Localization.SetLocale(currentCultureInfo);
            }
            InitializeComponent();

            DependencyService.Get<IPlatformUniqueUtility>().StatusBarCustomization();
            DependencyService.Get<ILoggingService>().Initialize();

            // A missing key reads as 0, so a first launch shows the agreement page whenever the
            // resource number is above 0. For example, stored 1 and required 2 also leads to the
            // agreement page.
            if (
                Preferences.Default.Get("license_Publish_Num", 0)
                < int.Parse(MagicalFinder.Resources.AppResources.LicensePublishmentNumber)
            )
            {
                MainPage = new NavigationPage(new UserAgreementPage(true));
            }
            else
            {
                MainPage = new NavigationPage(new MainPage());
                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    // バーの背景色をグレーに変更
                    ((NavigationPage)MainPage).BarBackgroundColor = new Color(192, 192, 192, 255);
                    // バーのテキスト（タイトル、ボタンなど）の色を黒に変更
                    ((NavigationPage)MainPage).BarTextColor = Color.FromRgb(0, 0, 0);
                }
            }

            // Forces the light theme whatever the system setting is.
            Current.UserAppTheme = AppTheme.Light;
        }

        protected override void OnStart()
        {
            DependencyService
                .Get<ILoggingService>()
                .Info("START", this.GetType().Name, nameof(OnStart));
            DependencyService
                .Get<ILoggingService>()
                .Info("END", this.GetType().Name, nameof(OnStart));
        }

        protected override void OnSleep()
        {
            DependencyService
                .Get<ILoggingService>()
                .Info("START", this.GetType().Name, nameof(OnSleep));
            DependencyService
                .Get<ILoggingService>()
                .Info("END", this.GetType().Name, nameof(OnSleep));
        }

        protected override void OnResume()
        {
            DependencyService
                .Get<ILoggingService>()
                .Info("START", this.GetType().Name, nameof(OnResume));

            //更新して見た目を適切にしておく
            if (((NavigationPage)MainPage).CurrentPage is MainPage mainPage)
            {
                // Runs only when MainPage is on top. The cast holds because the constructor
                // assigns a NavigationPage on both branches.
                mainPage.Update();
            }

            DependencyService
                .Get<ILoggingService>()
                .Info("END", this.GetType().Name, nameof(OnResume));
        }
    }
}
