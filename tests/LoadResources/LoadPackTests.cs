/*
 * Tests LoadPack: translation from a localisations XML file written next to the executable, image
 * lookup by name and size, and version formatting. Text with no translation comes back unchanged,
 * and an unknown image name throws ArgumentException.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using LoadResources;
using Xunit;

namespace Tests.LoadResources
{
    public class LoadPackTests
    {
        [Fact]
        public void L1_TranslationFromLocalisationsFile_FrenchFallback()
        {
            // The file is named after the culture's language, so it serves de-DE.
            File.WriteAllText(Path.GetDirectoryName(Application.ExecutablePath) + "/localisations-de.xml",
                "<?xml version=\"1.0\"?><root><data><t>Bonjour {0}</t><v>Hallo {0}</v></data></root>");

            Assert.Equal("Hallo Marc", new LString("Bonjour {0}", "Marc").Translate(CultureInfo.GetCultureInfo("de-DE")));
            Assert.Equal("Au revoir", LoadPack.Translate(CultureInfo.GetCultureInfo("de-DE"), "Au revoir"));
            Assert.Equal("Bonjour Marc", LoadPack.StringLangFormat(CultureInfo.GetCultureInfo("fr-FR"), "Bonjour {0}", "Marc"));
        }

        [Fact]
        public void L2_ImagesFromIconPack()
        {
            Assert.NotNull(LoadPack.Images("IconWarning16"));
            Assert.NotNull(LoadPack.Images("vide", 48));
            Assert.NotNull(LoadPack.Images("Ok", 16));
            Assert.Throws<ArgumentException>(() => LoadPack.Images("absent", 16));
        }

        [Fact]
        public void L3_ProductVersion()
        {
            Assert.Equal("5.0.0.0", LoadPack.ProductVersionToString());
            Assert.Equal("5.1.C.7", LoadPack.VersionToString(new Version(5, 1, 2, 7)));
        }
    }
}
