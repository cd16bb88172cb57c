/*
 * Checks TbReg against real keys under HKCU\software\solidworks\<version>\<subkey>, using a random
 * subkey so runs do not meet each other's values or other keys. xUnit creates a new instance for
 * each test, so every test has its own subkey, and Dispose deletes it under the three version
 * folders the tests write, passing false so an absent one raises no error.
 */
using System;
using System.IO;
using Microsoft.Win32;
using sldPartReviewerDisplay;
using Xunit;

namespace PartReviewer.Tests
{
    public class TbRegTests : IDisposable
    {
        private readonly string _subKey = "PartReviewerTests" + Guid.NewGuid().ToString("N");

        private RegistryKey CreateKey(string version)
        {
            return Registry.CurrentUser.CreateSubKey(@"software\solidworks\" + version + @"\" + _subKey);
        }

        public void Dispose()
        {
            foreach (var version in new[] { "solidworks 2000", "solidworks 2012", "solidworks 2009" })
                Registry.CurrentUser.DeleteSubKeyTree(@"software\solidworks\" + version + @"\" + _subKey, false);
        }

        [Fact]
        public void SelfTestPassesOnPresetValuesAndRestoresThem()
        {
            using (var key = CreateKey("solidworks 2000"))
            {
                key.SetValue("Custom property used as description", "Description");
                key.SetValue("Modal Commands", "1");
                key.SetValue("Ask Regen", "0");
            }
            var reg = new TbReg(_subKey);

            // Test writes to the given writer, here a throwaway memory stream; the reads after it
            // show the preset values are back.
            using (var sw = new StreamWriter(new MemoryStream()))
                Assert.True(reg.Test(sw));
            int modal = 0;
            bool askRegen = true;
            Assert.True(reg.GetIntValue("Modal Commands", ref modal));
            Assert.True(reg.GetBoolValue("Ask Regen", ref askRegen));
            Assert.Equal(1, modal);
            Assert.False(askRegen);
        }

        [Fact]
        public void ReadsFallBackToTheNewestOlderVersion()
        {
            var reg = new TbReg(_subKey);
            int value = 0;
            // No version folder holds the value yet, so the read reports false.
            Assert.False(reg.GetIntValue("Use English language", ref value));

            using (var key = CreateKey("solidworks 2009"))
                key.SetValue("Use English language", "1");
            Assert.True(reg.GetIntValue("Use English language", ref value));
            Assert.Equal(1, value);

            using (var key = CreateKey("solidworks 2012"))
                key.SetValue("Use English language", "2");
            // With both 2009 and 2012 present, the newer folder wins.
            Assert.True(reg.GetIntValue("Use English language", ref value));
            Assert.Equal(2, value);

            reg.SetValue("Use English language", 3);
            // After SetValue the read returns the written value instead of the 2012 one.
            Assert.True(reg.GetIntValue("Use English language", ref value));
            Assert.Equal(3, value);
        }
    }
}
