using System;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using ThermoFisher.Foundation.Configuration;
using ThermoFisher.Foundation.Auditing.FinSSClientLibrary;

namespace XConvert
{
    /// <summary>
    /// Wraps SecurityCheck lookups for numeric resource ids. A null SecurityCheck means every id is
    /// allowed, while controls are reported as hidden and forbidden.
    /// </summary>
    public class Authorization
    {
        #region Variables

        private bool config;

        // Defining control ids for all the controls that need to be hidden or forbidden
        internal const int ID_RUN_APP_ALLOWED = 1555;
        private const int IDD_DATASETLISTDLG = 10973;
        private bool isInstanceMethod = true;
        #endregion

        #region Constructor

        public Authorization()
        {
        }

        #endregion

        #region Properties

        public bool Configured
        {
            get
            {
                return config;
            }
            set
            {
                config = value;
            }
        }
        #endregion

        #region Public Method

        /// <summary>
        /// Gets a value indicating whether the operation is allowed for the current user or not.
        /// </summary>
        /// <param name="id">The resource Id.</param>
        /// <param name="showWarning">Indicates whether the warning is to be shown or not.</param>
        /// <param name="eventType">Type of the event.</param>
        /// <param name="comment">Additional user data to be logged.</param>
        /// <returns>The status of the operation.</returns>
        public bool OperationAllowed(int id, bool showWarning, ref string baseKey, SecurityCheck secCheck, string eventType, string comment)
        {
            // Ids other than 0 and the two listed constants fall through the switch and stay
            // allowed.
            bool isAllowed = true;

            try
            {
                // UseSecurityWarnings runs only when a warning was asked for, so Configured and
                // the registry default are touched only on that path.
                bool useWarning = showWarning && UseSecurityWarnings(baseKey);

                switch (id)
                {
                    case 0:
                        isAllowed = true;
                        break;

                    case ID_RUN_APP_ALLOWED:
                        isAllowed = IdCheckForUser(id, useWarning, ref secCheck, eventType, comment);
                        if (!isAllowed)
                        {
                            // Warnings were requested but the registry setting turns them off, so
                            // false was passed to IsAllowed. The error box is shown here instead
                            // and the process ends. When the setting is on, no box is shown here
                            // and false is returned to the caller.
                            if (showWarning && !useWarning)
                            {
                                MessageBox.Show(
                                    Resources.CommonResourceFile.SecurityCheckError,
                                    Resources.CommonResourceFile.CurrentApplicationName,
                                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, 0);

                                // The process exits with code 0 even though access was denied.
                                Environment.Exit(0);
                            }
                        }
                        break;

                    case IDD_DATASETLISTDLG:
                        isAllowed = IdCheckForUser(id, useWarning, ref secCheck, eventType, comment);
                        if (!isAllowed)
                        {
                            if (showWarning && !useWarning)
                            {
                                MessageBox.Show(
                                    Resources.CommonResourceFile.SecurityCheckError,
                                     Resources.CommonResourceFile.CurrentApplicationName,
                                     MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                                     MessageBoxDefaultButton.Button1, 0);

                                Environment.Exit(0);
                            }
                        }
                        break;
                }
            }
            catch (XConvertException ex)
            {
                // Only XConvertException is caught here; any other exception reaches the caller.
                XConvertUtilityClass.LogErrors("Authorization.cs", "OperationAllowed", ex.StackTrace);
                Environment.Exit(0);
            }

            return isAllowed;
        }

        /// <summary>
        /// Determines whether the user resource Id is allowed for this user.
        /// </summary>
        /// <param name="id">The User Resource Id.</param>
        /// <param name="showWarning">Indicates whether the warning is to be shown or not.</param>
        /// <param name="eventType">The Event type to be logged.</param>
        /// <param name="comment">Some comment to be logged.</param>
        /// <returns>Indicates whether the Rsource ID is allowed or not.</returns>
        public bool IdCheckForUser(int id, bool showWarning, ref SecurityCheck secCheck, string eventType, string comment)
        {
            try
            {
                // isInstanceMethod is set true at declaration and not changed in this class, so
                // only a null secCheck skips the check.
                if (isInstanceMethod && (secCheck != null))
                {
                    // The id is cast to uint, so a negative id wraps; for example, -1 becomes
                    // 4294967295.
                    return secCheck.IsAllowed((uint)id, 0, eventType, comment, showWarning);
                }
            }
            catch (XConvertException ex)
            {
                XConvertUtilityClass.LogErrors("Authorization.cs", "IdCheckForUser", ex.StackTrace);
            }

            // Reached on a null secCheck or a logged XConvertException; both count as allowed.
            return true;
        }

        /// <summary>
        /// Gets a value indicating whether the User Warnings are to be shown or not.
        /// </summary>
        /// <returns>Indicates whether the User Warnings are to be shown or not.</returns>
        public bool UseSecurityWarnings(string baseKey)
        {
            int useWarning = 0;

            try
            {
                baseKey = "XConvert";
                RegistryKey rk = ThermoFisher.Foundation.Configuration.PlatformRegistry.GetCurrentUserRegistryKey(
                                    ThermoFisher.Foundation.Configuration.AuditingCurrentUserRegistryKey.XconvertUserSettings, RegistryKeyPermissionCheck.ReadWriteSubTree);

                if (rk != null)
                {
                    // A missing value is created as 0, so security warnings default to off on
                    // first use.
                    if (rk.GetValue("Use Security Warnings") == null)
                    {
                        rk.SetValue("Use Security Warnings", useWarning);
                    }
                    else
                    {
                        object storedValue = rk.GetValue("Use Security Warnings", useWarning);
                        // A value stored with a non-integer type is ignored and read as 0. Any
                        // nonzero integer means warnings on.
                        if (storedValue is int)
                        {
                            useWarning = (int)storedValue;
                        }
                    }
                }

                // Assuming Reading from Registry was successful
                Configured = true;
            }
            catch (XConvertException ex)
            {
                // Configured becomes false only here. A run without XConvertException sets it
                // true, even when the key could not be opened.
                Configured = false;
                XConvertUtilityClass.LogErrors("Authorization.cs", "UseSecurityWarnings", ex.StackTrace);
            }

            return Convert.ToBoolean(useWarning);
        }

        /// <summary>
        /// Gets a value indicating whether the control is to be hidden or not.
        /// </summary>
        /// <param name="id">The Resource Id.</param>
        /// <returns>A value indicating whether the current control is to be hidden or not.</returns>
        public bool IsTheControlHidden(int id, ref SecurityCheck securityObject)
        {
            try
            {
                // Unlike IdCheckForUser, a null object or a logged failure yields true, so the
                // control is treated as hidden.
                if (isInstanceMethod && (securityObject != null))
                {
                    return securityObject.IsControlHidden((uint)id, 0);
                }
            }
            catch (XConvertException ex)
            {
                Configured = false;
                XConvertUtilityClass.LogErrors("Authorization.cs", "IsTheControlHidden", ex.StackTrace);
            }

            return true;
        }

        /// <summary>
        /// Gets a value indicating whether the control is to be forbidden or not.
        /// </summary>
        /// <param name="id">The Resource Id.</param>
        /// <returns>A value indicating whether the current control is to be forbidden or not.</returns>
        public bool IsTheControlForbidden(int id, ref SecurityCheck securityObject)
        {
            try
            {
                // A null object or a logged failure yields true, so the control is treated as
                // forbidden.
                if (isInstanceMethod && (securityObject != null))
                {
                    return securityObject.IsForbidden((uint)id, 0);
                }
            }
            catch (XConvertException ex)
            {
                Configured = false;
                XConvertUtilityClass.LogErrors("Authorization.cs", "IsTheControlForbidden", ex.StackTrace);
            }

            return true;
        }

        #endregion
    }
}
