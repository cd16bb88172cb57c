/*
 * Calls the add-in's registration hooks directly and checks the HKLM key named by the class GUID:
 * default value 1 and title Part Reviewer after registering, no key after unregistering. Writing
 * there needs administrator rights.
 */
using Microsoft.Win32;
using Xunit;

namespace PartReviewer.Tests
{
    public class SwAddinTests
    {
        [Fact]
        public void RegistrationWritesAndRemovesTheHostsAddInKey()
        {
            var path = @"SOFTWARE\SolidWorks\AddIns\{" + typeof(SwAddin).GUID + "}";

            SwAddin.RegisterFunction(typeof(SwAddin));
            using (var key = Registry.LocalMachine.OpenSubKey(path))
            {
                Assert.Equal(1, key.GetValue(null));
                Assert.Equal("Part Reviewer", key.GetValue("Title"));
            }

            SwAddin.UnregisterFunction(typeof(SwAddin));
            Assert.Null(Registry.LocalMachine.OpenSubKey(path));
        }
    }
}
