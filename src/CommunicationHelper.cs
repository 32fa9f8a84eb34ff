/*
 * Runs request-and-reply exchanges with a selected device over a pair of packet endpoints: network
 * setup, a one- or two-phase password check, and an unlock request. Every public exchange follows
 * the same path: open a receiver through OpenRecvSocket, configure a fresh sender from the
 * FindDeviceInfo, send one request tagged with a random transaction id, then poll the receiver
 * every 100 ms and keep only replies whose transaction id, device MAC and app MAC all match. The
 * app MAC comes from the shared static MacAddr, which is set once in the static constructor. Each
 * exchange closes its receiver in a finally block, so every early return, timeout or exception
 * releases the socket.
 */
namespace MagicalFinder
{
    using System;
    using System.Net.Sockets;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.Maui.Controls;

    /// <summary>
    /// Stateless apart from MacAddr; all members are static, so callers use the exchanges directly
    /// and each call builds its own sender and receiver instances.
    /// </summary>
    class CommunicationHelper
    {
		/// <summary>
		/// Outcome of NetworkSetup; it is returned as a value, so callers get a copy that keeps its
		/// defaults when the exchange fails.
		/// </summary>
		public struct NetworkSetupResult
        {
            /// <summary>
            /// The apfp_authstatus of the last matching setup reply, or 0 when no matching reply
            /// arrived or sending failed.
            /// </summary>
            public byte AuthStatus;
            /// <summary>
            /// True only when a reply matching this request's transaction id and both MAC addresses
            /// was received within the polling window.
            /// </summary>
            public bool SetupSuccess;
        }

		/// <summary>
		/// Outcome of PasswordCheck, holding the status and password fields copied from the
		/// device's final matching reply.
		/// </summary>
		public struct PasswordChekcResult
        {
            /// <summary>
            /// Stays 255 when no matching reply arrives, sending fails or an exception is caught;
            /// otherwise it holds the device-reported status.
            /// </summary>
            public byte AuthStatus;
            /// <summary>
            /// Remains null unless a final matching reply was received; it then holds that reply's
            /// apfp_password, which may itself be null or empty.
            /// </summary>
            public string Password;
        }

        #region "Constant Values"
        /// <summary>
        /// NetworkSetup polls up to 150 times with 100 ms delays between polls, giving the device
        /// about 15 seconds to answer.
        /// </summary>
        private const int RECV_SETUP_WAIT_COUNT = 150;
        private const int RECV_SETUP_WAIT_TIME = 100;
        /// <summary>
        /// Each PasswordCheck phase polls up to 200 times at 100 ms, so one phase waits about 20
        /// seconds and the two phases together about 40 seconds, plus 2 seconds on the legacy path.
        /// </summary>
        private const int RECV_AUTH_WAIT_COUNT = 200;
        private const int RECV_AUTH_WAIT_TIME = 100;
        /// <summary>
        /// DeviceUnlock waits this single 1000 ms delay instead of polling for a matching reply.
        /// </summary>
        private const int RECV_UNLOCK_WAIT_TIME = 1000;
        #endregion

        #region "Constructor"
	    /// <summary>
	    /// Runs once before the first use of any member. If GetMacAddresses yields no entries,
	    /// First throws, and that surfaces as a TypeInitializationException on every later use of
	    /// the class.
	    /// </summary>
	    static CommunicationHelper()
        {
            DependencyService.Get<ILoggingService>().Info("START", classname, ".cctor");
            // Uses only the first reported address and turns its dash separators into colons.
            // Replies are later compared to this exact string, so the format must match what the
            // device sends back in apfp_app_mac.
            MacAddr = DependencyService.Get<ICommonUtility>().GetMacAddresses().First().Replace("-", ":");
            DependencyService.Get<ILoggingService>().Info("END", classname, ".cctor");
        }
        #endregion

        #region "Network Setup Method"
		/// <summary>
		/// Sends the caller's IPv4, IPv6 and DNS settings in one setup packet and waits for the
		/// device to acknowledge it. Fields the caller does not pass (HTTP port, device MAC,
		/// link-local address and the three "on" flags) are copied from SelectedDevice, so the
		/// device's current values travel with the request.
		/// </summary>
		public static async System.Threading.Tasks.Task<NetworkSetupResult> NetworkSetup(FindDeviceInfo SelectedDevice, string AUTHPassword, byte apfp_flags, string apfp_dev_addr, string apfp_dev_mask, string apfp_dev_gw, string apfp_dev_name, byte apfp_ipv6_set_flag, string apfp_ipv6_global_addr, string apfp_ipv6_gateway_addr, byte apfp_ipv4_dns_set_flag, string apfp_ipv4_primary_addr, string apfp_ipv4_secondary_addr, byte apfp_ipv6_dns_set_flag, string apfp_ipv6_primary_addr, string apfp_ipv6_secondary_addr)
        {
            DependencyService.Get<ILoggingService>().Info("START", classname, "NetworkSetup");
            // The password is logged only as a fixed mask when non-empty, or as an empty string
            // otherwise, so its value never reaches the log.
            DependencyService.Get<ILoggingService>().Debug(string.Format("AUTHPassword={0}", string.IsNullOrEmpty(AUTHPassword) ? "" : "********"), classname, "NetworkSetup");
            DependencyService.Get<ILoggingService>().Debug(string.Format("apfp_flags={0}, apfp_dev_addr={1}, apfp_dev_mask={2}, apfp_dev_gw={3}, apfp_dev_name={4}", apfp_flags, apfp_dev_addr, apfp_dev_mask, apfp_dev_gw, apfp_dev_name), classname, "NetworkSetup");
            DependencyService.Get<ILoggingService>().Debug(string.Format("apfp_ipv6_set_flag={0}, apfp_ipv6_global_addr={1}, apfp_ipv6_gateway_addr={2}", apfp_ipv6_set_flag, apfp_ipv6_global_addr, apfp_ipv6_gateway_addr), classname, "NetworkSetup");
            DependencyService.Get<ILoggingService>().Debug(string.Format("apfp_ipv4_dns_set_flag={0}, apfp_ipv4_primary_addr={1}, apfp_ipv4_secondary_addr={2}", apfp_ipv4_dns_set_flag, apfp_ipv4_primary_addr, apfp_ipv4_secondary_addr), classname, "NetworkSetup");
            DependencyService.Get<ILoggingService>().Debug(string.Format("apfp_ipv6_dns_set_flag={0}, apfp_ipv6_primary_addr={1}, apfp_ipv6_secondary_addr={2}", apfp_ipv6_dns_set_flag, apfp_ipv6_primary_addr, apfp_ipv6_secondary_addr), classname, "NetworkSetup");

            IReceivePacket RecvPacket = null;
            System.Collections.Generic.IEnumerable<APFPStruct> apfpStructList;
            System.Collections.Generic.List<APFPStruct> APFPDataList;

            // Starts as "not set up, status 0"; every path that does not find a matching reply
            // returns these defaults unchanged.
            NetworkSetupResult result = new NetworkSetupResult();
            result.SetupSuccess = false;
            result.AuthStatus = 0;

            try
            {
                // A new random id per exchange lets the reply filter ignore answers to earlier or
                // concurrent requests still sitting in the receiver's list.
                uint apfp_xid = DependencyService.Get<ICommonUtility>().GenerateRandomNumber();

                // The receiver is opened before anything is sent, so a reply that arrives quickly
                // already has a socket waiting for it.
                RecvPacket = OpenRecvSocket(SelectedDevice.RecvPortNumber, SelectedDevice.IPv6Support, SelectedDevice.ProtocolVer2);

                // NewInstance gives this call its own sender, so setting addresses and ports here
                // does not affect other exchanges.
                ISendPacket SendPacket = DependencyService.Get<ISendPacket>(DependencyFetchTarget.NewInstance);
                SendPacket.IPv4Address = SelectedDevice.IPv4Address;
                SendPacket.IPv6Address = SelectedDevice.IPv6Address;
                SendPacket.PortNumber = SelectedDevice.SendPortNumber;
                SendPacket.IPv6Support = SelectedDevice.IPv6Support;
                SendPacket.ProtocolVer2 = SelectedDevice.ProtocolVer2;

                // For protocol version 2 the sender is given the port read back from the opened
                // receiver rather than SelectedDevice.RecvPortNumber.
                if (SendPacket.ProtocolVer2) {
                    SendPacket.ClientPortNumber = RecvPacket.RecvPortNumber;
                }

                // A false return from the sender ends the exchange at once with SetupSuccess false
                // and AuthStatus 0; the finally block still closes the receiver.
                if (SendPacket.SendSetupPacket(
                                apfp_xid,
                                apfp_flags,
                                CommunicationHelper.MacAddr,
                                apfp_dev_addr,
                                apfp_dev_mask,
                                apfp_dev_gw,
                                SelectedDevice.apfp_httppt,
                                SelectedDevice.apfp_mac,
                                apfp_dev_name,
                                AUTHPassword,
                                apfp_ipv6_set_flag,
                                SelectedDevice.apfp_ipv6_link_local_addr,
                                apfp_ipv6_global_addr,
                                apfp_ipv6_gateway_addr,
                                SelectedDevice.apfp_ipv6_on,
                                apfp_ipv4_dns_set_flag,
                                apfp_ipv4_primary_addr,
                                apfp_ipv4_secondary_addr,
                                SelectedDevice.apfp_ipv4_dns_on,
                                apfp_ipv6_dns_set_flag,
                                apfp_ipv6_primary_addr,
                                apfp_ipv6_secondary_addr,
                                SelectedDevice.apfp_ipv6_dns_on) == false)
                {
                    DependencyService.Get<ILoggingService>().Error("ISendPacket.SendSetupPacket Failed", classname, "NetworkSetup");
                    DependencyService.Get<ILoggingService>().Info("END false", classname, "NetworkSetup");
                    return result;
                }

                // The delay comes before each read, so the first check happens 100 ms after
                // sending; a reply is at most about 100 ms older than when it is seen.
                for (int count = 0; count < RECV_SETUP_WAIT_COUNT; count++)
                {
                    await Task.Delay(RECV_SETUP_WAIT_TIME);

                    APFPDataList = RecvPacket.getAPFPStructList(false);

                    if (APFPDataList != null)
                    {
                        // All three conditions must hold. For example, a reply with the right
                        // transaction id but from a different device MAC is skipped, and so is one
                        // addressed to another app MAC.
                        apfpStructList = from APFPData in APFPDataList
                                            where APFPData.apfp_xid == apfp_xid &&
                                                APFPData.apfp_mac == SelectedDevice.apfp_mac &&
                                                APFPData.apfp_app_mac == CommunicationHelper.MacAddr
                                            select APFPData;
                        // The query is deferred, so Count and then Last each enumerate the
                        // filtered list; when several replies match, the last one in the list
                        // decides AuthStatus.
                        if (apfpStructList.Count() != 0)
                        {
                            result.SetupSuccess = true;
                            result.AuthStatus = apfpStructList.Last().apfp_authstatus;
                            DependencyService.Get<ILoggingService>().Info("END true", classname, "NetworkSetup");
                            return result;
                        }
                    }
                }

                // Reached only after all 150 polls find no match, including polls where the list
                // was non-null but contained no matching entry.
                DependencyService.Get<ILoggingService>().Error("IReceivePacket.getAPFPStructList = null", classname, "NetworkSetup");
                DependencyService.Get<ILoggingService>().Info("END false", classname, "NetworkSetup");
                return result;

            }
            catch (Exception e)
            {
                // Any exception, including one from the receiver or sender, is logged and turned
                // into the default failure result instead of reaching the caller.
                DependencyService.Get<ILoggingService>().Error(e.ToString(), classname, "NetworkSetup");
                DependencyService.Get<ILoggingService>().Info("END false", classname, "NetworkSetup");
                return result;

            }
            finally {
                // RecvPacket is null only if OpenRecvSocket itself threw, so every opened receiver
                // is closed on every exit path.
                if (RecvPacket != null) {
                    RecvPacket.CloseSocket();
                }
            }
        }
        #endregion

        #region "PasswordCheck Method"
        /// <summary>
        /// Probes the device first with an auth packet carrying empty device name and password. A
        /// reply status of 1 starts a second phase: a digest exchange using the returned nonce, or,
        /// when no nonce is returned or no matching reply arrives, a resend of the auth packet with
        /// the real name and password. Any other first-phase status is returned at once.
        /// </summary>
        public static async System.Threading.Tasks.Task<PasswordChekcResult> PasswordCheck(FindDeviceInfo SelectedDevice, string Password, bool EncodeAuthentication)
        {
            DependencyService.Get<ILoggingService>().Info("START", classname, "PasswordCheck");
            DependencyService.Get<ILoggingService>().Debug(string.Format("Password={0}, EncodeAuthentication={1}", string.IsNullOrEmpty(Password) ? "" : "********", EncodeAuthentication.ToString()), classname, "PasswordCheck");

            IReceivePacket RecvPacket = null;
            System.Collections.Generic.IEnumerable<APFPStruct> apfpStructList;
            System.Collections.Generic.List<APFPStruct> APFPDataList;

            PasswordChekcResult result = new PasswordChekcResult();
            // 255 is the failure value every unanswered or failed path returns, distinct from any
            // status copied out of a reply.
            result.AuthStatus = 255;
            result.Password = null;

            try
            {
                // useDigest and nonce carry the first phase's finding into the second phase; both
                // stay at their defaults when no first-phase reply matches.
                bool useDigest = false;
                string nonce = null;
                uint apfp_xid = DependencyService.Get<ICommonUtility>().GenerateRandomNumber();

                RecvPacket = OpenRecvSocket(SelectedDevice.RecvPortNumber, SelectedDevice.IPv6Support, SelectedDevice.ProtocolVer2);

                ISendPacket SendPacket = DependencyService.Get<ISendPacket>(DependencyFetchTarget.NewInstance);
                SendPacket.IPv4Address = SelectedDevice.IPv4Address;
                SendPacket.IPv6Address = SelectedDevice.IPv6Address;
                SendPacket.PortNumber = SelectedDevice.SendPortNumber;
                SendPacket.IPv6Support = SelectedDevice.IPv6Support;
                SendPacket.ProtocolVer2 = SelectedDevice.ProtocolVer2;

                if (SendPacket.ProtocolVer2) {
                    SendPacket.ClientPortNumber = RecvPacket.RecvPortNumber;
                }

                // The first-phase packet carries empty name and password and the flag false, so it
                // only asks the device how to authenticate.
                if (SendPacket.SendAuthPacket(apfp_xid, CommunicationHelper.MacAddr, SelectedDevice.apfp_mac, "", "", false) == false)
                {
                    DependencyService.Get<ILoggingService>().Error("ISendPacket.SendAuthPacket Failed", classname, "PasswordCheck");
                    DependencyService.Get<ILoggingService>().Info("END", classname, "PasswordCheck");
                    return result;
                }

                // The loop exits through break once a status-1 reply is seen; if no matching reply
                // arrives in about 20 seconds it also falls through to the legacy second phase,
                // because useDigest stays false.
                for(int count = 0; count < RECV_AUTH_WAIT_COUNT; count++)
                {
                    await Task.Delay(RECV_AUTH_WAIT_TIME);

                    APFPDataList = RecvPacket.getAPFPStructList(false);

                    if (APFPDataList != null)
                    {
                        apfpStructList = from APFPData in APFPDataList
                                            where APFPData.apfp_xid == apfp_xid &&
                                                APFPData.apfp_mac == SelectedDevice.apfp_mac &&
                                                APFPData.apfp_app_mac == CommunicationHelper.MacAddr
                                            select APFPData;
                        if (apfpStructList.Count() != 0)
                        {
                            // Only the last matching reply is inspected. Status 1 leads to a
                            // second phase; any other value, for example 0, is returned straight
                            // to the caller with that reply's password field.
                            if (apfpStructList.Last().apfp_authstatus == 1)
                            {
                                nonce = apfpStructList.Last().apfp_digestauth_nonce;
                                // A null or empty nonce selects the plain resend path; a non-empty
                                // one switches the second phase to SendDigestAuthPacket.
                                if (string.IsNullOrEmpty(nonce)) {
                                    // printer is using legacy APFP protocol
                                    break;
                                }
                                // printer uses challenge/responce authentication
                                useDigest = true;
                                break;
                            } else {
                                // Returned directly without any second request, so the caller
                                // receives the first-phase status and password as the final
                                // result.
                                result.AuthStatus = apfpStructList.Last().apfp_authstatus;
                                result.Password = apfpStructList.Last().apfp_password;
                                DependencyService.Get<ILoggingService>().Info("END", classname, "PasswordCheck");
                                return result;
                            }
                        }
                    }
                }

                // A fresh transaction id for the second request keeps its reply from being
                // confused with the first-phase reply that is still in the receiver's list under
                // the old id.
                apfp_xid = DependencyService.Get<ICommonUtility>().GenerateRandomNumber();

                // Both branches reuse the same sender and receiver from the first phase, so
                // address, port and client-port settings carry over unchanged.
                if (useDigest) {
                    // The digest packet sends the nonce from the first reply along with the
                    // caller's password and encoding flag; a send failure returns status 255.
                    if (SendPacket.SendDigestAuthPacket(apfp_xid, CommunicationHelper.MacAddr, SelectedDevice.apfp_mac, SelectedDevice.apfp_dev_name, nonce, Password, EncodeAuthentication) == false)
                    {
                        DependencyService.Get<ILoggingService>().Error("ISendPacket.SendDigestAuthPacket Failed", classname, "PasswordCheck");
                        DependencyService.Get<ILoggingService>().Info("END", classname, "PasswordCheck");
                        return result;
                    }

                    // The same three-way filter as before, but against the new transaction id, so
                    // only the answer to the digest request counts.
                    for(int count = 0; count < RECV_AUTH_WAIT_COUNT; count++)
                    {
                        await Task.Delay(RECV_AUTH_WAIT_TIME);

                        APFPDataList = RecvPacket.getAPFPStructList(false);

                        if (APFPDataList != null)
                        {
                            apfpStructList = from APFPData in APFPDataList
                                                where APFPData.apfp_xid == apfp_xid &&
                                                    APFPData.apfp_mac == SelectedDevice.apfp_mac &&
                                                    APFPData.apfp_app_mac == CommunicationHelper.MacAddr
                                                select APFPData;
                            if (apfpStructList.Count() != 0)
                            {
                                result.AuthStatus = apfpStructList.Last().apfp_authstatus;
                                result.Password = apfpStructList.Last().apfp_password;
                                DependencyService.Get<ILoggingService>().Info("END", classname, "PasswordCheck");
                                return result;
                            }
                        }
                    }
                } else {
                    // The legacy path waits a fixed 2 seconds before resending, and this is added
                    // to the polling time that follows.
                    await Task.Delay(2000);

                    // Unlike the probe, this packet carries the device name from SelectedDevice
                    // together with the caller's password and encoding choice.
                    if (SendPacket.SendAuthPacket(apfp_xid, CommunicationHelper.MacAddr, SelectedDevice.apfp_mac,
                                                SelectedDevice.apfp_dev_name, Password, EncodeAuthentication) == false)
                    {
                        DependencyService.Get<ILoggingService>().Error("ISendPacket.SendAuthPacket Failed", classname, "PasswordCheck");
                        DependencyService.Get<ILoggingService>().Info("END", classname, "PasswordCheck");
                        return result;
                    }

                    // The final status and password come from the last reply matching the second
                    // transaction id; a timeout leaves status 255 and password null.
                    for(int count = 0; count < RECV_AUTH_WAIT_COUNT; count++)
                    {
                        await Task.Delay(RECV_AUTH_WAIT_TIME);

                        APFPDataList = RecvPacket.getAPFPStructList(false);

                        if (APFPDataList != null)
                        {
                            apfpStructList = from APFPData in APFPDataList
                                                where APFPData.apfp_xid == apfp_xid &&
                                                    APFPData.apfp_mac == SelectedDevice.apfp_mac &&
                                                    APFPData.apfp_app_mac == CommunicationHelper.MacAddr
                                                select APFPData;
                            if (apfpStructList.Count() != 0)
                            {
                                result.AuthStatus = apfpStructList.Last().apfp_authstatus;
                                result.Password = apfpStructList.Last().apfp_password;
                                DependencyService.Get<ILoggingService>().Info("END", classname, "PasswordCheck");
                                return result;
                            }
                        }
                    }
                }

                // Reached only when the second phase found no matching reply within its roughly
                // 20-second window.
                DependencyService.Get<ILoggingService>().Info("END", classname, "PasswordCheck");
                return result;
            }
            catch (Exception e)
            {
                DependencyService.Get<ILoggingService>().Error(e.ToString(), classname, "PasswordCheck");
                DependencyService.Get<ILoggingService>().Info("END", classname, "PasswordCheck");
                return result;
            }
            finally {
                if (RecvPacket != null) {
                    RecvPacket.CloseSocket();
                }
            }
        }
        #endregion

        #region "DeviceUnlock Method"
        /// <summary>
        /// Sends an unlock request that carries the device's stored apfp_password, then waits one
        /// second. The result is true whenever the send succeeds and no exception occurs; whatever
        /// the device replies does not change the return value.
        /// </summary>
        public static async System.Threading.Tasks.Task<bool> DeviceUnlock(FindDeviceInfo SelectedDevice)
        {
            DependencyService.Get<ILoggingService>().Info("START", classname, "DeviceUnlock");

            IReceivePacket RecvPacket = null;

            try
            {
                uint apfp_xid = DependencyService.Get<ICommonUtility>().GenerateRandomNumber();

                RecvPacket = OpenRecvSocket(SelectedDevice.RecvPortNumber, SelectedDevice.IPv6Support, SelectedDevice.ProtocolVer2);

                ISendPacket SendPacket = DependencyService.Get<ISendPacket>(DependencyFetchTarget.NewInstance);
                SendPacket.IPv4Address = SelectedDevice.IPv4Address;
                SendPacket.IPv6Address = SelectedDevice.IPv6Address;
                SendPacket.PortNumber = SelectedDevice.SendPortNumber;
                SendPacket.IPv6Support = SelectedDevice.IPv6Support;
                SendPacket.ProtocolVer2 = SelectedDevice.ProtocolVer2;

                if (SendPacket.ProtocolVer2) {
                    SendPacket.ClientPortNumber = RecvPacket.RecvPortNumber;
                }

                // A false return from the sender is the only reported failure apart from an
                // exception; both lead to false.
                if (SendPacket.SendUnlockPacket(apfp_xid,
                                                CommunicationHelper.MacAddr,
                                                SelectedDevice.apfp_mac, 
                                                SelectedDevice.apfp_password) == false)
                {
                    DependencyService.Get<ILoggingService>().Error("ISendPacket.SendUnlockPacket Failed", classname, "DeviceUnlock");
                    DependencyService.Get<ILoggingService>().Info("END false", classname, "DeviceUnlock");
                    return false;
                }

                // A single fixed wait replaces the polling loop used by the other exchanges, so
                // the receiver stays open for about one second after sending.
                await Task.Delay(RECV_UNLOCK_WAIT_TIME);

                RecvPacket.getAPFPStructList(false);

                DependencyService.Get<ILoggingService>().Info("END true", classname, "DeviceUnlock");
                // True here means the request was sent and the wait finished, not that a reply
                // confirming the unlock was found.
                return true;

            }
            catch (Exception e)
            {
                // Exceptions are logged and reported as false; the finally block still closes the
                // receiver.
                DependencyService.Get<ILoggingService>().Error(e.ToString(), classname, "DeviceUnlock");
                DependencyService.Get<ILoggingService>().Info("END false", classname, "DeviceUnlock");
                return false;

            }
            finally {
                if (RecvPacket != null) {
                    RecvPacket.CloseSocket();
                }
            }
        }
        #endregion

        #region "Common Method"
        /// <summary>
        /// Creates and opens a receiver for one exchange. A failed OpenSocket is only logged: the
        /// instance is returned either way, so the caller continues and would then find no matching
        /// replies.
        /// </summary>
        public static IReceivePacket OpenRecvSocket(ushort RecvPortNumber, bool IPv6Support, bool ProtocolVer2)
        {
            DependencyService.Get<ILoggingService>().Info("START", classname, "OpenRecvSocket");
            DependencyService.Get<ILoggingService>().Info(string.Format("RecvPortNumber={0}, IPv6Support={1}, ProtocolVer2={2}", RecvPortNumber, IPv6Support, ProtocolVer2), classname, "OpenRecvSocket");

            // NewInstance gives each exchange its own receiver, so closing it in one call's
            // finally block does not affect another call.
            IReceivePacket RecvPacket = DependencyService.Get<IReceivePacket>(DependencyFetchTarget.NewInstance);
            // Both flags are set before OpenSocket is called, so they are already in place when
            // the socket is opened.
            RecvPacket.IPv6Support = IPv6Support;
            RecvPacket.ProtocolVer2 = ProtocolVer2;

            if (RecvPacket.OpenSocket(RecvPortNumber) == false)
            {
                DependencyService.Get<ILoggingService>().Error("IReceivePacket.OpenSocket Failed", classname, "OpenRecvSocket");
            }

            DependencyService.Get<ILoggingService>().Info("END", classname, "OpenRecvSocket");
            // The caller owns the returned receiver and must call CloseSocket, as the three
            // exchanges do in their finally blocks.
            return RecvPacket;
        }
        #endregion



        #region "Field"
        /// <summary>
        /// Passed as the class name to every log call so log entries can be traced to this class.
        /// </summary>
        private const string classname = "CommunicationHelper";
        /// <summary>
        /// Set once in the static constructor and read by every exchange, both as the app MAC sent
        /// in requests and as the value replies must echo back.
        /// </summary>
        private static readonly string MacAddr;
        #endregion
    }
}
