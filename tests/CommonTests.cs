/*
 * Checks Common's HTTP and dialog helpers against a local HttpListener that answers each request
 * with a page whose data64 element echoes that request. The first test sends a GET and then a POST
 * with form fields, and checks that WriteLicenseData stores the decoded echo and its length under
 * the current user's registry key. The second checks that ShowWaitingDialog returns a visible
 * FrmWait showing the message.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using TpeConfig;
using Xunit;

public class CommonTests
{
    [Fact]
    public async Task LicencePageIsFetchedAndStored()
    {
        // Binding to port 0 lets the OS pick a free port, and stopping at once frees it for
        // HttpListener.
        var port = new TcpListener(IPAddress.Loopback, 0);
        port.Start();
        var url = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/";
        port.Stop();
        var listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        // Each request gets a page whose data64 holds its method and body in base64.
        var server = Task.Run(() =>
        {
            // Two requests are served, one for each HttpRequest call below, and the task ends only
            // after both.
            for (int i = 0; i < 2; i++)
            {
                var context = listener.GetContext();
                var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                // A GET with an empty body gives the base64 of "GET ", which the first assertion
                // looks for.
                var data = Convert.ToBase64String(Encoding.UTF8.GetBytes(context.Request.HttpMethod + " " + body));
                var page = Encoding.UTF8.GetBytes("<html><body><p>licence</p><p id=\"data64\">" + data + "</p></body></html>");
                context.Response.OutputStream.Write(page, 0, page.Length);
                context.Response.Close();
            }
        });
        try
        {
            Assert.Contains(Convert.ToBase64String(Encoding.UTF8.GetBytes("GET ")), Common.HttpRequest(url));

            // Removes the settings subtree first so values from an earlier run cannot satisfy the
            // assertions.
            SettingsTests.ClearKey();
            Common.WriteLicenseData(Common.HttpRequest(url, new NameValueCollection { { "user", "ann" }, { "serial", "42" } }));
            var expected = Encoding.UTF8.GetBytes("POST user=ann&serial=42");
            Assert.Equal(expected, Registry.GetValue(@"HKEY_CURRENT_USER\Software\RalviVex\Touch", "LicenseData", null));
            // The size is the int length as BitConverter bytes: "POST user=ann&serial=42" is 23
            // bytes.
            Assert.Equal(BitConverter.GetBytes(expected.Length), Registry.GetValue(@"HKEY_CURRENT_USER\Software\RalviVex\Touch", "LicenseDataSize", null));
            // Awaiting the server task also surfaces any exception from the listener loop.
            await server;
        }
        finally
        {
            // Closing in finally frees the prefix even when an assertion fails.
            listener.Close();
        }
    }

    [Fact]
    public void WaitingDialogShowsItsMessage()
    {
        using (var dialog = Common.ShowWaitingDialog("Saving ..."))
        {
            Assert.IsType<FrmWait>(dialog);
            Assert.True(dialog.Visible);
            // Single() also asserts that the dialog holds exactly one control.
            Assert.Equal("Saving ...", dialog.Controls.Cast<Control>().Single().Text);
        }
    }
}
