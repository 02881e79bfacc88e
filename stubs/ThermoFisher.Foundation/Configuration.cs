// Stand-in for the maker's platform configuration (ThermoFisher.Foundation.Configuration),
// which can't be had: one current-user registry key for each settings group.
using Microsoft.Win32;
using System.Security.AccessControl;

namespace ThermoFisher.Foundation.Configuration
{
    /// <summary>
    /// The settings groups kept under the current user.
    /// </summary>
    public enum AuditingCurrentUserRegistryKey
    {
        XconvertUserSettings,
        XcaliburUserSettings
    }

    /// <summary>
    /// Opens the settings groups' registry keys.
    /// </summary>
    public static class PlatformRegistry
    {
        /// <summary>
        /// Opens the group's key, creating it when missing.
        /// </summary>
        public static RegistryKey GetCurrentUserRegistryKey(AuditingCurrentUserRegistryKey key, RegistryKeyPermissionCheck check)
        {
            return Registry.CurrentUser.CreateSubKey(GetSubKeyName(key), check);
        }

        /// <summary>
        /// Opens the group's key with the given rights, creating it when missing.
        /// </summary>
        public static RegistryKey GetCurrentUserRegistryKey(AuditingCurrentUserRegistryKey key, RegistryKeyPermissionCheck check, RegistryRights rights)
        {
            return Registry.CurrentUser.OpenSubKey(GetSubKeyName(key), check, rights) ?? GetCurrentUserRegistryKey(key, check);
        }

        private static string GetSubKeyName(AuditingCurrentUserRegistryKey key)
        {
            return key == AuditingCurrentUserRegistryKey.XcaliburUserSettings ? @"Software\Thermo\Xcalibur" : @"Software\Thermo\XConvert";
        }
    }
}
