/*
 * Checks Authorization against stub SecurityCheck objects that deny only the ids given to them. An
 * operation is refused only for a denied id and is allowed when there is no SecurityCheck. A
 * control counts as hidden and forbidden both for a denied id and when there is no SecurityCheck.
 */
using Microsoft.Win32;
using ThermoFisher.Foundation.Auditing.FinSSClientLibrary;
using Xunit;

namespace XConvert.Tests
{
    public class AuthorizationTests
    {
        private const int RunApplication = 1555;
        private const int DataSetListDialog = 10973;

        private readonly Authorization authorization = new Authorization();

        private bool OperationAllowed(int id, SecurityCheck securityCheck)
        {
            string baseKey = string.Empty;
            return authorization.OperationAllowed(id, false, ref baseKey, securityCheck, string.Empty, string.Empty);
        }

        [Theory]
        [InlineData(RunApplication)]
        [InlineData(DataSetListDialog)]
        public void OperationIsRefusedOnlyWhenTheSecurityCheckDeniesIt(int id)
        {
            Assert.False(OperationAllowed(id, new SecurityCheck((uint)id)));
            Assert.True(OperationAllowed(id, new SecurityCheck()));
            Assert.True(OperationAllowed(id, null));
        }

        [Fact]
        public void UseSecurityWarningsIsWrittenAsZeroWhenMissingAndReadWhenSet()
        {
            RegistryKey key = Classes.Auditing.GetRegistryKeyObject();
            // Removed first, without throwing when already absent, so the read below takes the
            // missing-value path that writes 0.
            key.DeleteValue("Use Security Warnings", false);

            Assert.False(authorization.UseSecurityWarnings(string.Empty));
            Assert.Equal(0, key.GetValue("Use Security Warnings"));

            key.SetValue("Use Security Warnings", 1);
            Assert.True(authorization.UseSecurityWarnings(string.Empty));
            // Set back to 0 so later runs start with warnings off.
            key.SetValue("Use Security Warnings", 0);
        }

        [Fact]
        public void ControlIsHiddenAndForbiddenWhenDeniedOrWithoutSecurityCheck()
        {
            SecurityCheck denying = new SecurityCheck(DataSetListDialog);
            SecurityCheck allowing = new SecurityCheck();
            SecurityCheck none = null;

            Assert.True(authorization.IsTheControlHidden(DataSetListDialog, ref denying));
            Assert.False(authorization.IsTheControlHidden(DataSetListDialog, ref allowing));
            Assert.True(authorization.IsTheControlHidden(DataSetListDialog, ref none));
            Assert.True(authorization.IsTheControlForbidden(DataSetListDialog, ref denying));
            Assert.False(authorization.IsTheControlForbidden(DataSetListDialog, ref allowing));
            Assert.True(authorization.IsTheControlForbidden(DataSetListDialog, ref none));
        }
    }
}
