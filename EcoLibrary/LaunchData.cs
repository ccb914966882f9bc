/*
 * Loads launcher settings from a text file of key,"value" lines the first time the class is used,
 * and exposes them as static members. Initialize parses each line with GetPair, stores the SSO
 * flag and URL and the patch server, port and path, then normalizes the path and port. Any failure
 * is caught and recorded in m_initError, which the SSO getters turn into ClientNotFoundException.
 * LatestVersionUrl joins server, port, path and file name.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace EcoLibrary
{
    public class LaunchData
    {
        /// <summary>
        /// File name appended last when LatestVersionUrl is built.
        /// </summary>
        const string ECO_NEWVER = "econew.ver";

        /// <summary>
        /// Default patch host, replaced when the file sets LAUNCH_UPINFO_DL_URL to any other host.
        /// </summary>
        static string PATCH_SERVER = "http://patch.zenvitia.jp";
        static bool m_initError = false;
        static bool m_singleSignOnEnabled;
        static string m_singleSignOnUrl;
        static string m_patchDataDlPath;
        static string m_patchDataDlPort;
        public static String LoginUrl = "https://member.zenvitia.jp/front/guest/login.aspx";
        public static String ConfirmShopPointUrl = "https://member.zenvitia.jp/front/member/attraction/leftpoint.aspx";
        public static String ChargeShopPointUrl = "https://member.zenvitia.jp/front/member/payment/select.aspx";
        public static String AttractionCenterUrl = "https://member.zenvitia.jp/front/member/center.aspx";

        /// <summary>
        /// Runs Initialize once before the first use of any static member; a read failure is only
        /// recorded, not thrown from here.
        /// </summary>
        static LaunchData()
        {
            Initialize();
        }

        /// <summary>
        /// ポータルのSSO機能が有効かどうか
        /// </summary>
        public static bool SingleSignOnEnabled
        {
            get
            {
                // Reading the settings failed, so there is no value to return.
                if (m_initError) throw new ClientNotFoundException();
                return m_singleSignOnEnabled;
            }
        }

        /// <summary>
        /// ポータルのSSO接続先URL
        /// </summary>
        public static string SingleSignOnUrl
        {
            get
            {
                if (m_initError) throw new ClientNotFoundException();
                return m_singleSignOnUrl;
            }
        }

        /// <summary>
        /// 最新バージョン情報URL
        /// </summary>
        public static string LatestVersionUrl
        {
            get
            {
                return PATCH_SERVER + m_patchDataDlPort + m_patchDataDlPath + ECO_NEWVER;
            }
        }


        /// <summary>
        /// 設定ファイル読み込み
        /// </summary>
        /// <exception cref="ClientNotFoundException"></exception>
        public static void Initialize()
        {
            try
            {
                // Reset first, so a later call that succeeds clears an earlier failure.
                m_initError = false;
                // StreamReader decodes UTF-16 little-endian unless a byte order mark in the file
                // says otherwise.
                using (Stream fs = new NotStream(Client.LaunchDataPath))
                using (StreamReader sr = new StreamReader(fs, Encoding.Unicode))
                {
                    while (!sr.EndOfStream)
                    {
                        var line = sr.ReadLine();

                        // Blank lines and lines starting with '#' are skipped as comments.
                        if (string.IsNullOrEmpty(line) || line[0] == '#')
                            continue;

                        var kv = GetPair(line);

                        // Stops reading at the first line that is not a key,"value" pair, so keys
                        // after it are ignored; the path and port normalization below still runs.
                        if (kv == null) break;
                        // Keys match exactly and case-sensitively; unknown keys are ignored, and a
                        // repeated key keeps its last value.
                        if (kv.Value.Key == "LAUNCH_SINGLESIGNON_ENABLE")
                        {
                            // Any value other than "0", including an empty one, turns SSO on.
                            m_singleSignOnEnabled = kv.Value.Value != "0";
                        }
                        else if (kv.Value.Key == "LAUNCH_SINGLESIGNON_URL")
                        {
                            m_singleSignOnUrl = kv.Value.Value;
                        }
                        else if (kv.Value.Key == "LAUNCH_PATCHDATA_DL_PATH")
                        {
                            m_patchDataDlPath = kv.Value.Value;
                        }
                        else if (kv.Value.Key == "LAUNCH_PATCHDATA_DL_PORT")
                        {
                            m_patchDataDlPort = kv.Value.Value;
                        }
                        else if (kv.Value.Key == "LAUNCH_UPINFO_DL_URL")
                        {
                            if (kv.Value.Value == "www.econline.jp")
                            {
                                PATCH_SERVER = "http://patch.zenvitia.jp";
                            }
                            else
                            {
                                PATCH_SERVER = "http://" + kv.Value.Value;
                            }
                        }
                    }
                }

                // Makes the path start and end with '/', so "ver/data" becomes "/ver/data/"; a
                // missing or empty path becomes "/".
                if (!string.IsNullOrEmpty(m_patchDataDlPath))
                {
                    if (m_patchDataDlPath[0] != '/')
                        m_patchDataDlPath = '/' + m_patchDataDlPath;
                    if (m_patchDataDlPath[m_patchDataDlPath.Length - 1] != '/')
                        m_patchDataDlPath = m_patchDataDlPath + '/';
                }
                else
                    m_patchDataDlPath = "/";

                // Adds the colon, so "8080" becomes ":8080"; an empty or missing port stays as it
                // is.
                if (!string.IsNullOrEmpty(m_patchDataDlPort) && m_patchDataDlPort[0] != ':')
                    m_patchDataDlPort = ':' + m_patchDataDlPort;
            }
            catch (Exception)
            {
                // Any exception, such as a missing file, is swallowed here and only recorded.
                m_initError = true;
            }
        }

        /// <summary>
        /// Splits at the first comma only, trims the key and takes the text between the first and
        /// second double quote as the value. For example, KEY, "abc" gives ("KEY", "abc"). A line
        /// with no comma or no quote gives null; with only an opening quote, the value is the rest
        /// of the line.
        /// </summary>
        static KeyValuePair<string, string>? GetPair(string line)
        {
            var kv = line.Split(new char[] { ',' }, 2);
            if (kv.Length < 2) return null;
            kv[0] = kv[0].Trim();
            var data = kv[1].Split(new char[] { '"' });
            if (data.Length < 2) return null;
            return new KeyValuePair<string, string>(kv[0], data[1]);
        }
    }
}
