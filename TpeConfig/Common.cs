/*
 * Provides shared helpers for the configuration UI: joining byte arrays, showing a wait dialog,
 * plain HTTP GET and form POST calls, storing license bytes taken from an HTML response in the
 * current user's registry, and opening a URL. The registry path used for the license is the same
 * one EngineSettings uses for the engine settings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CsQuery;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Diagnostics;
using System.Net;
using System.Collections.Specialized;

namespace TpeConfig
{
    public class Common
    {
        /// <summary>
        /// Returns a new array with x's bytes first and y's right after them, so lengths 4 and 8
        /// give a 12-byte array.
        /// </summary>
        public static byte[] ConcatArray(byte[] x, byte[] y)
        {
            var arr = new byte[x.Length + y.Length];
            x.CopyTo(arr, 0);
            y.CopyTo(arr, x.Length);
            return arr;
        }

        /// <summary>
        /// Application.DoEvents lets the new form paint its message before the caller starts
        /// blocking work; the form is returned so the caller can close it afterwards.
        /// </summary>
        public static Form ShowWaitingDialog(string msg = "Please Wait ...")
        {
            var dlgWaiting = new FrmWait();
            dlgWaiting.Show();
            dlgWaiting.SetMsg(msg);
            Application.DoEvents();
            return dlgWaiting;
        }

        public static string HttpRequest(string url)
        {
            using (var webClient = new WebClient())
                return webClient.DownloadString(url);
        }

        /// <summary>
        /// Sends postData as form fields and decodes the response bytes as UTF-8 text.
        /// </summary>
        public static string HttpRequest(string url, NameValueCollection postData)
        {
            using (var webClient = new WebClient())
                return Encoding.UTF8.GetString(webClient.UploadValues(url, "POST", postData));
        }

        /// <summary>
        /// Base64-decodes the text of the first element with id data64, then writes those bytes and
        /// their length, as BitConverter's four bytes, as two binary values.
        /// </summary>
        public static void WriteLicenseData(string htDoc)
        {
            var jtcHkeyPath = @"Software\RalviVex\Touch";
            var cq = CQ.Create(htDoc);
            var license = Convert.FromBase64String(cq["#data64"][0].InnerText);
            Registry.SetValue(@"HKEY_CURRENT_USER\" + jtcHkeyPath, "LicenseData", license, RegistryValueKind.Binary);
            Registry.SetValue(@"HKEY_CURRENT_USER\" + jtcHkeyPath, "LicenseDataSize", BitConverter.GetBytes(license.Length), RegistryValueKind.Binary);
        }

        /// <summary>
        /// Starts a process with the URL itself as the file name.
        /// </summary>
        public static void OpenWebBrowser(string url)
        {
            var psi = new ProcessStartInfo();
            psi.FileName = url;
            var proc = new Process();
            proc.StartInfo = psi;
            proc.Start();
        }
    }
}
