/*
 * Compiled BAML entry names are read from the display assembly's g.resources stream and matched by
 * path, while key sets come from parsing the source XAML that SourceFolder locates, so the source
 * tree must still sit where this file was compiled. Theme dictionaries are only checked for being
 * compiled; each icon dictionary must define every icon name the view uses, and each language
 * dictionary exactly the ResourceStrings names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using sldPartReviewerDisplay;
using Xunit;

namespace PartReviewer.Tests
{
    /// <summary>
    /// The dictionaries the pane loads by pack URI, read as compiled resources and as source XAML;
    /// no WPF object is created.
    /// </summary>
    public class PaneResourceTests
    {
        private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        private static string SourceFolder([CallerFilePath] string path = "")
        {
            // CallerFilePath supplies this file's compile-time path; going up twice from its
            // folder reaches the folder that holds sldPartReviewerDisplay.
            return Path.Combine(Path.GetDirectoryName(path), "..", "..", "sldPartReviewerDisplay");
        }

        private static string[] Keys(string xamlPath)
        {
            // Reads x:Key from each direct child of the root element; a child without x:Key gives
            // null, which then fails the comparisons.
            return XDocument.Load(xamlPath).Root.Elements().Select(e => (string)e.Attribute(Xaml + "Key")).ToArray();
        }

        [Fact]
        public void EveryDictionaryThePaneLoadsIsCompiledWithAllItsKeys()
        {
            var compiled = new List<string>();
            var assembly = typeof(ResourceStringsHelper).Assembly;
            // WPF keys compiled XAML in this stream by lower-case relative path with a .baml
            // extension, which is why the expected names below are lower case while the source
            // paths keep mixed case.
            using (var reader = new ResourceReader(assembly.GetManifestResourceStream("sldPartReviewerDisplay.g.resources")))
                foreach (DictionaryEntry entry in reader)
                    compiled.Add((string)entry.Key);
            var src = SourceFolder();

            foreach (var theme in new[] { "light", "medium", "dark", "mediumlight" })
                Assert.Contains("themes/background_" + theme + ".baml", compiled);

            var view = XDocument.Load(Path.Combine(src, "sldPartReviewerDisplay.xaml"));
            // The x:Name of every view element whose tag starts with PartReview, plus
            // HideBodyPressed added by hand.
            var iconKeys = view.Descendants()
                .Where(e => e.Name.LocalName.StartsWith("PartReview"))
                .Select(e => (string)e.Attribute(Xaml + "Name"))
                .Concat(new[] { "HideBodyPressed" });
            foreach (var size in new[] { 20, 32, 40 })
            {
                Assert.Contains("iconresources/images" + size + ".baml", compiled);
                // Except leaves the icon names this size's dictionary lacks, so extra keys in a
                // dictionary still pass.
                Assert.Empty(iconKeys.Except(Keys(Path.Combine(src, "IconResources", "Images" + size + ".xaml"))));
            }

            var strings = Enum.GetNames(typeof(ResourceStrings)).OrderBy(n => n);
            foreach (var lang in new[] { "english", "japanese", "french", "polish", "czech", "german", "spanish",
                         "italian", "russian", "chinese-simplified", "chinese", "korean", "portuguese-brazilian", "turkish" })
            {
                Assert.Contains("lang/" + lang + "/sldpartreviewerdictionary.baml", compiled);
                // Both sides are sorted, so order is free, but a missing, extra or duplicated key
                // fails.
                Assert.Equal(strings, Keys(Path.Combine(src, "lang", lang, "sldPartReviewerDictionary.xaml")).OrderBy(n => n));
            }
        }
    }
}
