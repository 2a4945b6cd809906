/*
 * These tests check DeviceInfoFetcher.FetchDeviceInfo against values under HKLM\SOFTWARE\Melviren,
 * a closed loopback port, a local HttpListener and a JSON cache file named after the tenant.
 * WithRegistry writes name/value pairs before a test body runs. Afterwards it deletes the tenant
 * and credential values and writes back the api_url it read first. FreePort gives a loopback port
 * that nothing listens on; it serves as an unreachable endpoint or as the port for a listener. The
 * last test opens MainLoader and Settings on the Ui thread with an empty DEVICE_SERIAL.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace ZeroClientApp.Tests
{
    public class DeviceLookupTests
    {
        /// <summary>
        /// Written as tenant_uuid, and also used to build the cache file path that the second test
        /// deletes.
        /// </summary>
        private const string Tenant = "5d2f8a3e-1c4b-4e7a-9f60-2b8d7c1e4a93";

        /// <summary>
        /// Binding to port 0 makes the OS pick a free port. Stopping the listener releases the
        /// port, so connections to it are refused unless a later listener binds it again.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Runs the body with registry values set, then takes them back out.</summary>
        private static async Task WithRegistry(Func<Task> body, params string[] namesAndValues)
        {
            // Ui.Melviren creates the key if it is missing and returns it open for writing.
            using (RegistryKey key = Ui.Melviren())
            {
                // api_url is read before the pairs are written, so the finally block can put it
                // back even when a pair overwrites it. This assumes api_url already holds a value.
                string api = (string)key.GetValue("api_url");
                // The array alternates name and value, so it must have an even length. Names other
                // than the four handled below stay in the registry after the body runs.
                for (int i = 0; i < namesAndValues.Length; i += 2) key.SetValue(namesAndValues[i], namesAndValues[i + 1]);
                try { await body(); }
                finally
                {
                    // Passing false means a name that was never set is skipped instead of
                    // throwing.
                    foreach (string name in new[] { "tenant_uuid", "api_username", "api_password" }) key.DeleteValue(name, false);
                    key.SetValue("api_url", api);
                }
            }
        }

        [Fact]
        public async Task TenantUuidInTheRegistry_IsFetchedWithoutTheDeviceFile()
        {
            await WithRegistry(async () =>
            {
                // The serial matches no device, so a tenant name can only come from the
                // tenant_uuid value in the registry.
                DeviceInfo info = await DeviceInfoFetcher.FetchDeviceInfo("no-such-serial");
                Assert.Equal("Sample Tenant", info?.tenantName);
            }, "tenant_uuid", Tenant);
            // The tenant value was deleted by WithRegistry, so the same lookup now has nothing to
            // go on and returns null.
            Assert.Null(await DeviceInfoFetcher.FetchDeviceInfo("no-such-serial"));
        }

        [Fact]
        public async Task UnreachableEndpoint_ReadsTheTenantFromTheCacheOfTheLastGoodFetch()
        {
            string api;
            using (RegistryKey key = Ui.Melviren()) api = (string)key.GetValue("api_url");
            // A port with no listener, so every request to it fails.
            string closed = "http://127.0.0.1:" + FreePort();
            // Removing the cache makes sure the first, unreachable fetch has nothing to fall back
            // on.
            File.Delete($@"C:\ProgramData\Melviren\Cache\{Tenant}.json");

            await WithRegistry(async () =>
                Assert.Null(await DeviceInfoFetcher.FetchDeviceInfo("ZC-1001")), "tenant_uuid", Tenant, "api_url", closed);
            // A successful fetch against the real api_url, expected to return 3 machines and to
            // leave a cache behind for the next step.
            await WithRegistry(async () =>
                Assert.Equal(3, (await DeviceInfoFetcher.FetchDeviceInfo("ZC-1001")).machines.Count), "tenant_uuid", Tenant, "api_url", api);
            await WithRegistry(async () =>
            {
                // The endpoint is closed again, so both the tenant name and the 3 machines must
                // come from the cache written by the previous step.
                DeviceInfo cached = await DeviceInfoFetcher.FetchDeviceInfo("ZC-1001");
                Assert.Equal("Sample Tenant", cached?.tenantName);
                Assert.Equal(3, cached.machines.Count);
            }, "tenant_uuid", Tenant, "api_url", closed);
        }

        [Fact]
        public async Task BasicAuth_IsSentOnlyWhenBothCredentialsAreSet()
        {
            // HttpListener prefixes must end in '/'. The slash is trimmed before the prefix is
            // stored as api_url.
            string prefix = $"http://127.0.0.1:{FreePort()}/";
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            try
            {
                async Task<string> AuthorizationSent(params string[] credentials)
                {
                    string authorization = null;
                    await WithRegistry(async () =>
                    {
                        // The fetch is started but not awaited, so the listener can accept its
                        // request on the same thread.
                        Task<DeviceInfo> fetch = DeviceInfoFetcher.FetchDeviceInfo("ZC-1001");
                        HttpListenerContext context = await listener.GetContextAsync();
                        authorization = context.Request.Headers["Authorization"];
                        // A 404 answer makes the fetch return null, which confirms that the
                        // request seen was the lookup itself.
                        context.Response.StatusCode = 404;
                        context.Response.Close();
                        Assert.Null(await fetch);
                    }, new[] { "api_url", prefix.TrimEnd('/') }.Concat(credentials).ToArray());
                    return authorization;
                }
                // With both username and password set, the request carries a Basic Authorization
                // header.
                Assert.Equal("Basic a2lvc2s6czNjcmV0", await AuthorizationSent("api_username", "kiosk", "api_password", "s3cret"));
                // WithRegistry deleted the password from the previous call, so only the username
                // is set here and no header is sent.
                Assert.Null(await AuthorizationSent("api_username", "kiosk"));
            }
            finally
            {
                listener.Close();
            }
        }

        [Fact]
        public void NoSerial_LeavesTheListEmpty_AndSettingsCannotReachMelviren()
        {
            // Saved so the finally block can put the caller's serial back.
            string serial = Environment.GetEnvironmentVariable("DEVICE_SERIAL");
            Environment.SetEnvironmentVariable("DEVICE_SERIAL", "");
            try
            {
                Ui.Run(() =>
                {
                    var loader = new MainLoader();
                    loader.Show();
                    var settings = new Settings();
                    settings.Show();
                    var status = Ui.Field<Label>(settings, "statusValueLabel");
                    // Waits for the first status text, then pumps 500 ms more, so a later change
                    // to the label would still show up in the assertion.
                    Ui.PumpUntil(() => status.Text != "", "the status");
                    Ui.Pump(500);
                    Assert.Equal("Unable to reach Melviren.", status.Text);
                    // Without a serial, the machine list stays empty.
                    Assert.Empty(Ui.Field<ComboBox>(loader, "comboMachines").Items);
                });
            }
            finally
            {
                Environment.SetEnvironmentVariable("DEVICE_SERIAL", serial);
            }
        }
    }
}
