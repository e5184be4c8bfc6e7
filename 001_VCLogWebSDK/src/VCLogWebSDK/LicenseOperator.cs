/*
 * Decides whether the web SDK is licensed, with the server host and port taken from app settings.
 * When SDKServer reports a voice version of 7 or higher, the answer comes from a license service
 * reached through LicSDK. Otherwise it tries, in order, a dongle server at the configured address,
 * the dongle service on each configured voice server, and a dated trial entry in the local machine
 * registry, stopping at the first success. Each check reports detail through a ref message, and
 * the dongle check sends a text request over TCP and polls for the reply line until a timeout.
 */
namespace VCLogWebSDK
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;
    using System.Net.Sockets;
    using System.Text;
    using VeldaTro.License.SDK;
    using VCLogWebSDKCommon;
    using VCLogWebSDK.Model;
    using Microsoft.Win32;

    public class LicenseOperator
    {
        public LicenseOperator()
        {

        }

        /// <summary>
        /// msg returns either the source that granted the license with its detail, or "No valid
        /// license." followed by the reason from each failed check.
        /// </summary>
        public static bool CheckLicense(ref string msg)
        {
            msg = string.Empty;
            string strMsg = string.Empty;
            string mdVoiceServerIP = ConfigurationManager.AppSettings["DongleServer"];
            string mdVoiceServerPort = ConfigurationManager.AppSettings["DonglePort"];
            // From version 7 on, the license service result is final and the dongle, voice and
            // trial checks are not tried.
            if (SDKServer.m_nVoiceVersion >= 7)
                return GetLicenseFromVoice7(mdVoiceServerIP, mdVoiceServerPort, ref msg);
            else
            {
                //From License server configured in app.config
                if (CheckLicense(mdVoiceServerIP, mdVoiceServerPort, ref strMsg))//Verify dongle of License
                {
                    msg = "Get license from License server configed." + "\t" + strMsg;
                    return true;
                }
                // Failure messages accumulate, separated by tabs, so the final message lists the
                // reason from every step.
                msg = msg + strMsg + "\t";
                //From voice server
                if (CheckLicenseFromVoice(ref strMsg))//Check license from voice
                {
                    msg = "Get license from voice server." + "\t" + strMsg;
                    return true;
                }
                msg = msg + strMsg + "\t";
                //From trial license
                if (GetTrialLicense(ref strMsg))
                {
                    msg = "Get license from trial license." + "\t" + strMsg;
                    return true;
                }
                msg = msg + strMsg + "\t";
                // The prefix is added last so it leads the accumulated reasons.
                msg = "No valid license." + "\t" + msg;
                return false;
            }
        }

        /// <summary>
        /// get trial license
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static bool GetTrialLicense(ref string msg)
        {
            msg = string.Empty;
            try
            {
                // Reads the License value under HKLM\SOFTWARE\VCLogWebSDK; a missing key, a
                // missing value, or an empty value each fail with their own message.
                RegistryKey root = Registry.LocalMachine;
                RegistryKey sub = root.OpenSubKey("SOFTWARE\\VCLogWebSDK");
                if (sub == null)
                {
                    msg = string.Format("VCLogWebSDK key not exist.");
                    return false;
                }

                object val = sub.GetValue("License");
                if (val == null)
                {
                    msg = string.Format("License item not exist.");
                    return false;
                }

                string strLicVal = val.ToString();
                if (string.IsNullOrEmpty(strLicVal))
                {
                    msg = string.Format("License invalid.");
                    return false;
                }
                // The stored text is decrypted and must then parse as a date, which is the trial
                // end date.
                strLicVal = C2Encryption.DesDecrypt(strLicVal, "DES_KEY_PLACEHOLDER");
                DateTime dtVal = DateTime.MinValue;
                if (!DateTime.TryParse(strLicVal, out dtVal))
                {
                    msg = string.Format("License invalid.\t{0}", strLicVal);
                    return false;
                }
                // Only the date parts are compared, so a trial ending today is still accepted for
                // the rest of the day.
                if (dtVal.Date < DateTime.Now.Date)
                {
                    msg = string.Format("License invalid.\t{0}", strLicVal);
                    return false;
                }

                // ToShortDateString formats the date using the current culture.
                msg = string.Format("Trial license to {0}", dtVal.ToShortDateString());
                return true;
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// check voice license
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private static bool CheckLicenseFromVoice(ref string msg)
        {
            msg = string.Empty;
            try
            {
                // Tries the dongle service on port 3070 of each configured voice server, and the
                // first success returns its count in msg. Each attempt overwrites msg, and after
                // the loop it is replaced by a single summary.
                foreach (VoiceParam param in SDKServer.m_ListVoiceParams)
                {
                    if (CheckLicense(param.VoiceIP, "3070", ref msg))//Get voice dongle license
                        return true;
                }

                msg = string.Format("No valid license from voice server");
                return false;
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Logs on to the license service and requests one accumulating numeric license named
        /// "VCLog WebSDK". It succeeds if any returned License has a Value of zero or more, and msg
        /// is set only when logon or the request fails.
        /// </summary>
        private static bool GetLicenseFromVoice7(string server, string port, ref string msg)
        {
            LicSDK sdk = new LicSDK();
            sdk.ServerHost = server;
            sdk.ServerPort = int.Parse(port);
            sdk.ReconnectInterval = 1;
            sdk.Name = "VCLogWebSDK";
            sdk.ClientName = "VCLogWebSDK";
            sdk.IsLogJsonMessage = true;
            LicSDKReturn ret = sdk.Start();
            if (!ret.Result)
            {
                msg = string.Format("Logon fail.\t{0}\t{1}", ret.Code, ret.Message);
                return false;
            }

            List<License> liclist = new List<License>();
            License lic0 = new License();
            lic0.Name = "VCLog WebSDK";
            lic0.Type = LicType.Accumulate;
            lic0.DataType = LicDataType.Numeric;
            lic0.RequestValue = int.MaxValue;
            lic0.Value = 0;
            liclist.Add(lic0);

            // On a failed request the session is stopped before returning.
            ret = sdk.GetLicense(liclist.ToList());
            if (!ret.Result)
            {
                msg = string.Format("{0}|{1}", ret.Code, ret.Message);
                sdk.Stop();
                return false;
            }

            bool result = false;
            License lic = null;
            // Items in ListValue that are not License objects are skipped.
            foreach (object obj in ret.ListValue)
            {
                lic = obj as License;
                if (lic != null && (int)lic.Value >= 0)
                {
                    result = true;
                    break;
                }
            }
            sdk.Stop();
            return result;
        }

        /// <summary>
        /// Sends a check request for the license name, then polls the socket every 10 ms for a
        /// reply line. It succeeds when the number after the name is at least 1, and any exception,
        /// such as a refused connection or a non-numeric count, ends up in msg.
        /// </summary>
        private static bool CheckLicense(string server, string port,ref string msg)
        {
            msg = string.Empty;
            try
            {
                string dongleVoiceServerIP = server;
                string dongleVoiceServerPort = port;

                int port_dongle = 0;
                // A port that is not an integer fails before any connection is attempted.
                if (!int.TryParse(dongleVoiceServerPort, out port_dongle))
                {
                    msg = string.Format("Config item invalid.\tDonglePort");
                    return false;
                }

                string strLicName = "VCLog WebSDK";

                Socket dongleClient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // For example "time=40321;check;VCLog WebSDK=1;\r\n", where the time field comes
                // from GenerateRandom.
                string strSend = string.Format("time={0};check;{1}=1;\r\n", GenerateRandom(), strLicName);
                dongleClient.Connect(dongleVoiceServerIP, port_dongle);
                dongleClient.Send(Encoding.Default.GetBytes(strSend));

                string strRet = string.Empty;
                byte[] buffer = new byte[1024];
                int available = 0;
                int wait = 0;

                while (true)
                {
                    wait++;
                    System.Threading.Thread.Sleep(10);
                    // 500 polls of 10 ms give a timeout of roughly five seconds, and msg then
                    // shows whatever partial reply arrived, with line breaks turned into tabs.
                    if (wait > 500)
                    {
                        msg = string.Format("Timeout\t{0}", strRet.Replace("\r\n", "\t"));
                        dongleClient.Close();
                        return false;
                    }

                    if (dongleClient.Available > 0)
                    {
                        available = dongleClient.Available;
                        available = dongleClient.Receive(buffer, available, SocketFlags.None);
                        string temp = Encoding.Default.GetString(buffer, 0, available);
                        strRet = strRet + temp;

                        // Parsing starts only once a CRLF has arrived, so a reply split across
                        // receives is joined first.
                        int startIndex = strRet.IndexOf("\r\n");
                        if (startIndex > -1)
                        {
                            int index = strRet.IndexOf(strLicName);
                            if (index > -1)
                            {
                                // For the reply "VCLog WebSDK=3;\r\n" the name is at 0 with length
                                // 12, the value starts at 13, CRLF is at 15, and the length is
                                // 15-1-13=1, giving "3"; the character just before CRLF is left
                                // out.
                                int count = int.Parse(strRet.Substring(index + strLicName.Length + 1, startIndex - 1 - (index + strLicName.Length + 1)));
                                // A count below 1 does not end the loop, so polling goes on until
                                // the timeout.
                                if (count >= 1)
                                {
                                    dongleClient.Close();
                                    msg = count.ToString();
                                    return true;
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Produces the value for the time= field, from 1024 to 65534 because the upper bound of
        /// Next is exclusive, with "1124" if an exception occurs.
        /// </summary>
        private static string GenerateRandom()
        {
            string retVal = string.Empty;
            try
            {
                int randomNumber;
                Random rnd = new Random();
                randomNumber = rnd.Next(1024, 65535);
                retVal = randomNumber.ToString();
            }
            catch
            {
                retVal = "1124";
            }

            return retVal;
        }
    }
}
