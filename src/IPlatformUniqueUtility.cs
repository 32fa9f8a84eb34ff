/*
 * Declares services each platform supplies to the shared code: a password prompt, the terminal's
 * network and Wi-Fi details, local file paths, and app-level actions.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MagicalFinder
{
    public interface IPlatformUniqueUtility
    {
        string GetBaseUrl();
        /// <summary>
        /// The dialog is awaited; callers pass the message and both button captions.
        /// </summary>
        Task<PasswordDialogResult> ShowPasswordDialog(string LoginMessage, string OKBtnText, string CancelBtnText);
        List<NICParamter> GetNicInfomation();
        List<NICParamter> GetWifiInfomation();
        bool GetWifiEnable();
        List<string> GetIPv4Address();
        List<string> GetIPv6Address();
        /// <summary>
        /// Takes one of the terminal's IPv4 addresses and returns its subnet mask as a string.
        /// </summary>
        string GetTerminalSubnetMask(string TerminalIPv4Address);
        string GetLocalFilePath(string filename);
        void AppClose();
        void StatusBarCustomization();
        string GetTerminalName();
        uint AllowLocateEnable();
        void OpenSettingUrl();
        void SetAnalyticsCollectionEnabled(bool IsEnable);
    }
}
