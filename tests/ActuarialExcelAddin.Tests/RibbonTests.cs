/*
 * Tests the ribbon add-in when it starts without a valid licence: it must offer only the
 * registration menu, a typed key is stored in the registry even when it is refused, and cancelling
 * leaves the stored key unchanged. Because these tests overwrite the LicenceKey value under index
 * 1, each one captures that value first and Dispose writes it back.
 */
using ExcelHost;
using Utilities;
using Xunit;

namespace ActuarialExcelAddin.Tests
{
    /// <summary>
    /// The ribbon add-in as Office starts it: without a valid licence, the registration menu.
    /// </summary>
    public class RibbonTests : HostFixture
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this initializer captures the key just
        /// before each test, and Dispose restores it.
        /// </summary>
        readonly string keyBefore = LicenceKeyExtractor.GetRegistryValue(1, "LicenceKey").ToString();

        [Fact]
        public void AddInStart_WithoutLicence_ShowsRegistrationMenu()
        {
            Ribbon ribbon = host.StartRibbonAddIn();
            Assert.IsType<Menus.RegistrationMenu>(ribbon.Menu);
            // The menu renders its single button as the bracketed id followed by its label; Trim
            // drops surrounding whitespace.
            Assert.Equal("[Enregistrer] Enregistrer", ribbon.Show().Trim());
        }

        [Fact]
        public void Registration_KeyEnteredIsStoredThenRefused()
        {
            Ribbon ribbon = host.StartRibbonAddIn();
            // The answers are given in order: type the key into the first dialog, then OK the
            // second. The titles returned are the dialogs that appeared.
            var titles = Dialogs.Answer(() => ribbon.Click("Enregistrer"), Dialogs.Type("AEA-1234-5678"), Dialogs.OK);
            Assert.Equal(new[] { "Registration", "Invalid key" }, titles);
            // The key is written to the registry before it is checked, so it stays stored although
            // it was refused.
            Assert.Equal("AEA-1234-5678", LicenceKeyExtractor.GetRegistryValue(1, "LicenceKey"));
            Assert.False(Registration.HasValidLicenseKey());
            // A fresh start still shows the registration menu, so a stored but invalid key doesn't
            // unlock the add-in.
            Assert.IsType<Menus.RegistrationMenu>(host.StartRibbonAddIn().Menu);
        }

        [Fact]
        public void Registration_Cancel_ChangesNothing()
        {
            LicenceKeyExtractor.SetRegistryValue(1, "LicenceKey", "OLD-KEY");
            Ribbon ribbon = host.StartRibbonAddIn();
            // The new key is typed and then cancelled, so only the Registration dialog appears and
            // no "Invalid key" follows.
            var titles = Dialogs.Answer(() => ribbon.Click("Enregistrer"), Dialogs.Type("NEW-KEY", "Cancel"));
            Assert.Equal(new[] { "Registration" }, titles);
            Assert.Equal("OLD-KEY", LicenceKeyExtractor.GetRegistryValue(1, "LicenceKey"));
        }

        public override void Dispose()
        {
            LicenceKeyExtractor.SetRegistryValue(1, "LicenceKey", keyBefore);
            base.Dispose();
        }
    }
}
