/*
 * Builds a plain-text report of app, license, device, network, memory and storage state, one
 * "Label: value" line each, which EmailService.ShowTask appends to a feedback email body. Dump is
 * static and keeps no state, so each call queries the platform afresh, reads WMAppManifest.xml for
 * the version and briefly opens the application's isolated store. Nothing here catches a failure
 * in these queries, so it reaches the caller.
 */
using System;
using System.Globalization;
using System.IO.IsolatedStorage;
using System.Text;

namespace Welmenex.Silverlight.WindowsPhone
{
	/// <summary>
	/// Helper for subject and body of email task.
	/// </summary>
	public class SystemInformation
	{
		/// <summary>
		/// Dumps this instance.
		/// </summary>
		/// <returns>Environment information for email task.</returns>
		public static string Dump()
		{
			var stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("***** System Infos *****");
			stringBuilder.AppendLine();
			// The "r" pattern is RFC 1123 and always labels the time GMT, so converting to UTC
			// first keeps that label true.
			stringBuilder.AppendFormat("Time: {0}", DateTime.Now.ToUniversalTime().ToString("r"));
			stringBuilder.AppendLine();
			stringBuilder.AppendFormat("Culture: {0}", CultureInfo.CurrentCulture);
			stringBuilder.AppendLine();
			stringBuilder.AppendFormat("App Version: {0}", WmAppManifestHelper.GetVersion());
            stringBuilder.AppendLine();
            // IsTrial is the uncached property: it reads the license and device ID now and also
            // refreshes the value IsTrialCached returns.
            stringBuilder.AppendFormat("Trial: {0}", LicenseService.IsTrial);
            stringBuilder.AppendLine();
			stringBuilder.AppendFormat("Manufacturer: {0}", DevicePropertiesHelper.GetDeviceManufacturer());
			stringBuilder.AppendLine();
			stringBuilder.AppendFormat("Model: {0}", DevicePropertiesHelper.GetDeviceModel());
			stringBuilder.AppendLine();
			stringBuilder.AppendFormat("Has Keyboard: {0}", DevicePropertiesHelper.IsKeyboardPresent());
			stringBuilder.AppendLine();
			// Empty when the platform supplies no device ID.
			stringBuilder.AppendFormat("ID: {0}", DevicePropertiesHelper.GetDeviceIdAsBase64());
			stringBuilder.AppendLine();
			stringBuilder.AppendFormat("DeviceHardwareVersion: {0}", DevicePropertiesHelper.GetDeviceHardwareVersion());
			stringBuilder.AppendLine();
			stringBuilder.AppendFormat("DeviceFirmwareVersion: {0}", DevicePropertiesHelper.GetDeviceFirmwareVersion());
			stringBuilder.AppendLine();
			stringBuilder.AppendFormat("OS  Version: {0}", Environment.OSVersion);
			stringBuilder.AppendLine();
			stringBuilder.AppendFormat("CLR Version: {0}", Environment.Version);
			stringBuilder.AppendLine();
			stringBuilder.AppendFormat("Device Type: {0}", Microsoft.Devices.Environment.DeviceType);
			stringBuilder.AppendLine();
			stringBuilder.AppendFormat("Network Type: {0}", Microsoft.Phone.Net.NetworkInformation.NetworkInterface.NetworkInterfaceType);
			stringBuilder.AppendLine();
			stringBuilder.AppendFormat("Power Source: {0}", DevicePropertiesHelper.GetPowerSource());
			stringBuilder.AppendLine();
			// Byte counts are divided by 1024 twice and shown to three decimals, e.g. 536870912
			// bytes becomes 512.000 MB; AppendFormat uses the current culture, so the decimal
			// separator can be a comma.
			stringBuilder.AppendFormat("DeviceTotalMemory: {0:f3} MB", DevicePropertiesHelper.GetTotalMemoryMb());
			stringBuilder.AppendLine();
			stringBuilder.AppendFormat("ApplicationPeakMemoryUsage: {0:f3} MB", DevicePropertiesHelper.GetPeakMemoryUsageMb());
			stringBuilder.AppendLine();
			stringBuilder.AppendFormat("ApplicationCurrentMemoryUsage: {0:f3} MB", DevicePropertiesHelper.GetCurrentMemoryUsageMb());
			stringBuilder.AppendLine();
			stringBuilder.AppendFormat("ApplicationMemoryUsageLimit: {0:f3} MB", DevicePropertiesHelper.GetMemoryUsageLimitMb());
			stringBuilder.AppendLine();
			// The store is disposed right after its free space is read.
			using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
			{
				stringBuilder.AppendFormat("Iso Storage AvailableFreeSpace: {0:f3} MB", iso.AvailableFreeSpace / 1024f / 1024f);
				stringBuilder.AppendLine();
			}

			return stringBuilder.ToString();
		}
	}
}
