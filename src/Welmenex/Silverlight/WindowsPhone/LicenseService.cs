using Microsoft.Phone.Marketplace;

namespace Welmenex.Silverlight.WindowsPhone
{
    /// <summary>
    /// Gets license info.
    /// </summary>
    public static class LicenseService
    {
        /// <summary>
        /// One instance serves all calls; IsTrial queries it afresh every time.
        /// </summary>
        private static readonly LicenseInformation LicenseInfo = new LicenseInformation();
        private static bool? isTrial;

        /// <summary>
        /// Gets a value indicating whether this instance is trial without caching.
        /// </summary>
        /// <value><c>true</c> if this instance is trial; otherwise, <c>false</c>.</value>
        public static bool IsTrial
        {
            get
            {
                var devId = DevicePropertiesHelper.GetDeviceIdAsBase64();
                // These device ids are never treated as trial, whatever the license says.
                isTrial = LicenseInfo.IsTrial() && devId != "DEVELOPER_DEVICE_ID_1" && devId != "DEVELOPER_DEVICE_ID_2" && devId != "DEVELOPER_DEVICE_ID_3";
                return isTrial.Value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is trial with caching.
        /// </summary>
        public static bool IsTrialCached
        {
            // The first call queries the license; later calls reuse the last value any IsTrial
            // read left.
            get { return isTrial ?? IsTrial; }
        }
    }
}
