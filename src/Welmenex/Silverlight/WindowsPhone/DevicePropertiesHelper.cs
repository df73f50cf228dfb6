using System;
using Microsoft.Phone.Info;
using Microsoft.Phone.Net.NetworkInformation;

namespace Welmenex.Silverlight.WindowsPhone
{
	/// <summary>
	/// Provides device specific information.
	/// Could not find official documentation.
	/// See http://silverlightshow.net/tutorials/wp7-deviceextendedproperties-and-devicestatus/
	/// See http://msdn.microsoft.com/en-us/library/windowsphone/develop/microsoft.phone.info.devicestatus.aspx
	/// </summary>
	public static class DevicePropertiesHelper
	{
		/// <summary>
		/// Divides bytes by 1024 twice to give megabytes; 52428800 bytes gives 50.0.
		/// </summary>
		public static float GetCurrentMemoryUsageMb()
		{
			return DeviceStatus.ApplicationCurrentMemoryUsage/1024f/1024f;
		}

		public static float GetPeakMemoryUsageMb()
		{
			return DeviceStatus.ApplicationPeakMemoryUsage / 1024f / 1024f;
		}

		public static float GetTotalMemoryMb()
		{
			return DeviceStatus.DeviceTotalMemory / 1024f / 1024f;
		}

		public static float GetMemoryUsageLimitMb()
		{
			return DeviceStatus.ApplicationMemoryUsageLimit / 1024f / 1024f;
		}

		/// <summary>
		/// Gets the unique device ID as Base64 string.
		/// </summary>
		/// <returns>String sequence containing unique device ID in Base64 format.</returns>
		public static string GetDeviceIdAsBase64()
		{
		    object userId;
		    // Returns an empty string when the property cannot be read, so callers always get a
		    // non-null string.
		    var ret = DeviceExtendedProperties.TryGetValue("DeviceUniqueId", out userId);
            if (!ret)
            {
                return String.Empty;
            }
            //If the method returns true, the out parameter value variable contains an object that represents the value (converted, if necessary) that is associated with the given key. The runtime type of this object depends on what the application runtime has converted to the most natural object representation. The value will be returned as a byte array that represents a string.
            //Therefore, to connvert this string to a friendly formatmake sure you get the value items as a byte array,  else you will get an InvalidCastException.
            return Convert.ToBase64String((byte[]) userId);
		}

		public static string GetDeviceHardwareVersion()
		{
			return DeviceStatus.DeviceHardwareVersion;
		}

		public static string GetDeviceFirmwareVersion()
		{
			return DeviceStatus.DeviceFirmwareVersion;
		}

		public static string GetDeviceManufacturer()
		{
			return DeviceStatus.DeviceManufacturer;
		}

		public static string GetDeviceModel()
		{
			return DeviceStatus.DeviceName;
		}

		/// <summary>
		/// Gets the value indicating whether a fixed keyboard is present.
		/// </summary>
		/// <value><c>true</c> if a fixed keyboard is present; otherwise, <c>false</c>.</value>
		public static bool IsKeyboardPresent()
		{
			return DeviceStatus.IsKeyboardPresent;
		}


		/// <summary>
		/// Returns the enum name of the power source as text.
		/// </summary>
		public static string GetPowerSource()
		{
			return DeviceStatus.PowerSource.ToString();
		}
	}
}
