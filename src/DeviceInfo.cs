/*
 * Fetches the device's tenant configuration as JSON over HTTP and maps it onto DeviceInfo and
 * Machine objects. FetchDeviceInfo takes the tenant ID from the registry if one is set there, or
 * otherwise from a per-device JSON document, and then hands it to FetchTenantInfo. Both methods
 * build their URLs from a base address read from the registry and send requests through
 * TryGetResponseFromUrls. That method adds Basic credentials, also read from the registry, to the
 * shared HttpClient. A successful tenant response is written to a local cache file, which is read
 * back only when the network request fails. FetchDeviceInfo logs its failures and returns null
 * instead of throwing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Text;
using System.Collections.Generic;
using Microsoft.Win32;
using System.IO;

namespace ZeroClientApp
{
    /// <summary>
    /// The same type is filled from both device JSON and tenant JSON; any field missing from a
    /// given response stays null.
    /// </summary>
    public class DeviceInfo
    {
        public string tenantUUID { get; set; }
        public string tenantName { get; set; }
        public string deviceWallpaper { get; set; }
        public string tenantWallpaper { get; set; }
        public List<Machine> machines { get; set; }

        /// <summary>
        /// Json.NET stores here every JSON member that matches no property, so unknown fields are
        /// kept instead of dropped.
        /// </summary>
        [JsonExtensionData]
        public Dictionary<string, JToken> ExtraFields { get; set; }
    }

    public class DeviceInfoFetcher
    {
        /// <summary>
        /// A single client is shared by all calls, and TryGetResponseFromUrls changes its default
        /// Authorization header, so that header state is shared by every request made through it.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// Returns tenant data, not device data, whenever a tenant ID is found. A tenant_uuid in
        /// the registry takes priority and skips the device lookup, which leaves uuid unused.
        /// Otherwise the device JSON is fetched and its tenantUUID is used. The device object
        /// itself is returned only when it has no tenant ID, and a null from FetchTenantInfo is
        /// passed on as null.
        /// </summary>
        public static async Task<DeviceInfo> FetchDeviceInfo(string uuid)
        {
            DeviceInfo deviceInfo = null;

            try
            {
                // First, attempt to retrieve the tenant UUID from the registry
                string tenantUuidFromRegistry = GetTenantUuidFromRegistry();

                // An empty registry value counts as missing and falls through to the device
                // lookup.
                if (!string.IsNullOrEmpty(tenantUuidFromRegistry))
                {
                    Logger.Log($"Tenant UUID found in registry: {tenantUuidFromRegistry}, fetching tenant info directly.");
                    return await FetchTenantInfo(tenantUuidFromRegistry);
                }

                // If no tenant UUID is found in the registry, fetch from the device info
                Logger.Log("Tenant UUID not found in registry, fetching device info using UUID.");

                // Construct the URL to fetch the device info JSON
                var deviceUrls = new string[]
                {
                    $"{GetApiUrlFromRegistry()}/device/{uuid}.json"
                };

                // Try to get a successful response from the URLs for the device data
                string deviceResponseBody = await TryGetResponseFromUrls(deviceUrls);

                // TryGetResponseFromUrls returns null once every URL has failed. Throwing here
                // sends control to the HttpRequestException handler below, which logs and returns
                // the still-null deviceInfo.
                if (deviceResponseBody == null)
                {
                    throw new HttpRequestException("Failed to fetch device info from both URLs.");
                }

                // Deserialize the device response
                Logger.Log("Device info fetched successfully, attempting to deserialize JSON.");
                // Malformed JSON throws JsonException, which only the general catch below handles,
                // so the method then returns null.
                deviceInfo = JsonConvert.DeserializeObject<DeviceInfo>(deviceResponseBody);

                // Fetch the tenant UUID from the device info
                if (deviceInfo != null && !string.IsNullOrWhiteSpace(deviceInfo.tenantUUID))
                {
                    Logger.Log($"Tenant UUID retrieved from device info: {deviceInfo.tenantUUID}");
                    return await FetchTenantInfo(deviceInfo.tenantUUID);
                }
                else
                {
                    // A missing or whitespace-only tenantUUID ends up here, and the device object,
                    // with any machines it carried, is returned below.
                    Logger.Log("No tenant UUID found in device info.");
                }
            }
            catch (HttpRequestException httpEx)
            {
                Logger.Log($"Error fetching device or tenant info: {httpEx.Message}");
            }
            catch (Exception ex)
            {
                Logger.Log($"Unhandled exception in FetchDeviceInfo: {ex.Message}\n{ex.StackTrace}");
            }

            // Null on every failure path; holds the device object only when that object had no
            // tenant ID.
            return deviceInfo;
        }

        /// <summary>
        /// Requests {base}/tenant/{id}/{id}.json; for example, id "t1" gives
        /// ".../tenant/t1/t1.json". A network success refreshes the cache file, a network failure
        /// falls back to the cached copy, and the method throws into its own handler only when both
        /// fail. No exception leaves this method; callers get null instead.
        /// </summary>
        private static async Task<DeviceInfo> FetchTenantInfo(string tenantUuid)
        {
            DeviceInfo tenantInfo = null;
            try
            {
                Logger.Log($"Fetching tenant info for UUID: {tenantUuid}");

                // Use JSON endpoint for tenant info
                string[] tenantUrls = new string[]
                {
                    $"{GetApiUrlFromRegistry()}/tenant/{tenantUuid}/{tenantUuid}.json"
                };

                string tenantResponseBody = await TryGetResponseFromUrls(tenantUrls);

                // The cache is read only when no response body arrived; a parse error further down
                // does not fall back to it.
                if (tenantResponseBody == null)
                {
                    Logger.Log("Failed to fetch tenant info from URLs, attempting to load from cache...");

                    // Try to load tenant info from cache if fetching failed
                    tenantResponseBody = LoadTenantInfoFromCache(tenantUuid);
                    if (tenantResponseBody == null)
                    {
                        throw new HttpRequestException("Failed to fetch tenant info from both URLs and cache.");
                    }
                }
                else
                {
                    // If fetched successfully, save it to cache
                    Logger.Log("Tenant info fetched successfully, caching it.");
                    // Overwrites any earlier copy for this tenant. Save errors are logged inside
                    // SaveTenantInfoToCache and do not stop this method.
                    SaveTenantInfoToCache(tenantUuid, tenantResponseBody);
                }

                // Deserialize JSON into DeviceInfo object
                tenantInfo = JsonConvert.DeserializeObject<DeviceInfo>(tenantResponseBody);

                // Json.NET returns null for the JSON literal null, and that null becomes the
                // method's result.
                if (tenantInfo != null)
                {
                    Logger.Log("Tenant info deserialization successful.");
                }
                else
                {
                    Logger.Log("Tenant info deserialization resulted in null.");
                }
            }
            catch (JsonException jsonEx)
            {
                Logger.Log($"Error deserializing tenant info: {jsonEx.Message}\n{jsonEx.StackTrace}");
            }
            catch (HttpRequestException httpEx)
            {
                Logger.Log($"Error fetching tenant info: {httpEx.Message}\n{httpEx.StackTrace}");
            }
            catch (Exception ex)
            {
                Logger.Log($"Unhandled exception in FetchTenantInfo: {ex.Message}\n{ex.StackTrace}");
            }

            return tenantInfo;
        }

        // Method to attempt HTTP requests against multiple URLs
        public static async Task<string> TryGetResponseFromUrls(string[] urls)
        {
            // Fetch authentication details from the registry
            var (apiUsername, apiPassword) = GetAuthDetailsFromRegistry();

            // Tries the URLs in order and returns the body of the first success, so later URLs are
            // never contacted. Credentials are read once per call, before the loop. An empty array
            // skips straight to the null return.
            foreach (var url in urls)
            {
                try
                {
                    Logger.Log($"Attempting to fetch data from URL: {url}");

                    // Set authentication headers if credentials are available
                    if (!string.IsNullOrEmpty(apiUsername) && !string.IsNullOrEmpty(apiPassword))
                    {
                        // The header value is Base64 of "user:password" in ASCII; for example,
                        // user "a" with password "b" gives "YTpi". Encoding.ASCII turns non-ASCII
                        // characters into '?'.
                        var authValue = new System.Net.Http.Headers.AuthenticationHeaderValue(
                            "Basic", Convert.ToBase64String(Encoding.ASCII.GetBytes($"{apiUsername}:{apiPassword}")));
                        // The header is set on the shared client's defaults, so it applies to the
                        // GetAsync call below. If either value is missing, no header is set for
                        // this request.
                        client.DefaultRequestHeaders.Authorization = authValue;
                        Logger.Log("Using authentication for request.");
                    }
                    else
                    {
                        Logger.Log("No authentication details found, sending request without authentication.");
                    }

                    // Send the HTTP request
                    using (HttpResponseMessage response = await client.GetAsync(url))
                    {
                        // Clear authentication header after the request to avoid unintended reuse
                        client.DefaultRequestHeaders.Authorization = null;

                        // Ensure the response indicates success
                        response.EnsureSuccessStatusCode();

                        Logger.Log($"Successfully fetched data from URL: {url}");
                        // The body is read inside the using block, before the response is
                        // disposed.
                        return await response.Content.ReadAsStringAsync();
                    }
                }
                catch (HttpRequestException httpEx)
                {
                    // EnsureSuccessStatusCode also raises this exception for a non-success status,
                    // and the loop then moves on to the next URL.
                    Logger.Log($"Failed to fetch data from URL: {url}, Error: {httpEx.Message}");
                }
                catch (TaskCanceledException timeoutEx)
                {
                    // HttpClient reports its own timeout as a TaskCanceledException.
                    Logger.Log($"Request to URL: {url} timed out. Error: {timeoutEx.Message}");
                }
                catch (Exception ex)
                {
                    Logger.Log($"An error occurred while fetching data from URL: {url}. Error: {ex.Message}");
                }
            }

            // If all URLs failed
            Logger.Log("All URLs failed to respond successfully.");
            // Null is the failure signal that every caller checks.
            return null;
        }

        // Method to fetch authentication details from the registry
        public static (string apiUsername, string apiPassword) GetAuthDetailsFromRegistry()
        {
            // Reads both values from the 64-bit HKLM view, so 32-bit and 64-bit processes see the
            // same key. A missing key, a non-string value or a read error leaves the affected
            // values null, and TryGetResponseFromUrls then sends no credentials.
            string apiUsername = null;
            string apiPassword = null;

            try
            {
                using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                using (var key = baseKey.OpenSubKey(@"SOFTWARE\Melviren"))
                {
                    if (key != null)
                    {
                        apiUsername = key.GetValue("api_username") as string;
                        apiPassword = key.GetValue("api_password") as string;
                        Logger.Log("Authentication details retrieved from registry.");
                    }
                    else
                    {
                        Logger.Log("Registry key for authentication details not found.");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log($"Error reading registry for authentication details: {ex.Message}\n{ex.StackTrace}");
            }

            return (apiUsername, apiPassword);
        }

        // Method to fetch "tenant_uuid" from the registry
        public static string GetTenantUuidFromRegistry()
        {
            string tenantUuid = null;

            try
            {
                using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                using (var key = baseKey.OpenSubKey(@"SOFTWARE\Melviren"))
                {
                    if (key != null)
                    {
                        // A non-string value becomes null through 'as', and FetchDeviceInfo then
                        // falls back to the device lookup.
                        tenantUuid = key.GetValue("tenant_uuid") as string;
                        Logger.Log($"Tenant UUID retrieved from registry: {tenantUuid}");
                    }
                    else
                    {
                        Logger.Log("Registry key for tenant UUID not found.");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log($"Error reading registry for tenant UUID: {ex.Message}\n{ex.StackTrace}");
            }

            return tenantUuid;
        }

        // Method to fetch the optional endpoint address "api_url" from the registry
        public static string GetApiUrlFromRegistry()
        {
            // Unlike the other registry readers, this one has no try/catch, so registry errors
            // reach the caller, where both fetch methods catch them. A missing key or a non-string
            // value yields the built-in default base address.
            using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            using (var key = baseKey.OpenSubKey(@"SOFTWARE\Melviren"))
            {
                return key?.GetValue("api_url") as string ?? "https://publicendpoint.devices.example";
            }
        }

        // Method to ensure the cache directory exists
        public static void EnsureCacheDirectoryExists()
        {
            // Save and load both build their file paths under this same folder.
            string cachePath = @"C:\ProgramData\Melviren\Cache";
            if (!Directory.Exists(cachePath))
            {
                // CreateDirectory also creates any missing parent folders.
                Directory.CreateDirectory(cachePath);
                Logger.Log($"Cache directory created at: {cachePath}");
            }
        }

        // Method to save tenant info to cache
        public static void SaveTenantInfoToCache(string tenantUUID, string tenantInfoJson)
        {
            try
            {
                EnsureCacheDirectoryExists();
                // The tenant ID becomes the file name, giving one cache file per tenant.
                string filePath = $@"C:\ProgramData\Melviren\Cache\{tenantUUID}.json";
                File.WriteAllText(filePath, tenantInfoJson);
                Logger.Log($"Tenant info cached successfully at: {filePath}");
            }
            catch (Exception ex)
            {
                Logger.Log($"Failed to cache tenant info: {ex.Message}");
            }
        }

        // Method to load tenant info from cache
        public static string LoadTenantInfoFromCache(string tenantUUID)
        {
            try
            {
                string filePath = $@"C:\ProgramData\Melviren\Cache\{tenantUUID}.json";
                // A missing file returns null without creating the directory; read errors also
                // return null.
                if (File.Exists(filePath))
                {
                    string tenantInfoJson = File.ReadAllText(filePath);
                    Logger.Log($"Tenant info loaded from cache: {filePath}");
                    return tenantInfoJson;
                }
                else
                {
                    Logger.Log($"No cached tenant info found for UUID: {tenantUUID}");
                }
            }
            catch (Exception ex)
            {
                Logger.Log($"Failed to load tenant info from cache: {ex.Message}");
            }
            // Null tells FetchTenantInfo that no cached copy is usable.
            return null;
        }
    }
}
