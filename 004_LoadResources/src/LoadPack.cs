/*
 * Provides the program's static localisation, icon and formatting helpers. A static constructor
 * reads assembly metadata, picks a culture from a "--lang xx-XX" command-line option or the
 * application culture, loads the icon resource assembly and an XML translation pack, then lists
 * the neutral and specific cultures on offer. Translation lookups go through per-language
 * dictionaries cached in LangPacks. LString keeps text and arguments together so that translation
 * waits until the text is rendered. Image helpers fetch icons from the resource manager set up by
 * LoadIconPack, then resize and save them, and further helpers format byte sizes, durations and
 * version numbers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Xml;
using System.Drawing;
using System.Text;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace LoadResources
{
    /// <summary>
    /// Extension methods that wrap a string in an LString, so its translation waits until the text
    /// is displayed.
    /// </summary>
    public static class StringAddons
    {
        public static LString ToLString(this string str)
        {
            return new LString(str);
        }

        /// <summary>
        /// Reached only when at least one argument is passed, because a call with none binds to the
        /// non-params overload; an explicit null array yields an LString with null Args.
        /// </summary>
        public static LString ToLString(this string str, params object[] args)
        {
            return new LString(str, args);
        }
    }

    /// <summary>
    /// Holds untranslated text with optional format arguments. Nothing is looked up until Translate
    /// or ToString runs, so the same instance renders in whichever culture is current at that
    /// moment.
    /// </summary>
    public class LString : ILString
    {
        public readonly string Txt;
        /// <summary>
        /// Null means the text is translated without formatting; a non-null array, even an empty
        /// one, sends it through StringLangFormat, which with no elements only translates.
        /// </summary>
        public readonly object[] Args;

        public LString(string txt)
        {
            this.Txt = txt;
            this.Args = null;
        }

        public LString(string txt, object arg1)
        {
            this.Txt = txt;
            this.Args = new object[] { arg1 };
        }

        public LString(string txt, object arg1, object arg2)
        {
            this.Txt = txt;
            this.Args = new object[] { arg1, arg2 };
        }

        public LString(string txt, object[] args)
        {
            this.Txt = txt;
            this.Args = args;
        }

        /// <summary>
        /// Falls back to LoadPack.CurrentCulture when no culture is given. With Args set, the text
        /// is translated first and the arguments are formatted into the result; e.g. a pattern with
        /// one placeholder and Args {3} yields the translated pattern with 3 inserted.
        /// </summary>
        public string Translate(CultureInfo renderCulture = null)
        {
            if (renderCulture == null)
            {
                renderCulture = LoadPack.CurrentCulture;
            }
            if (this.Args == null)
            {
                return LoadPack.Translate(renderCulture, this.Txt);
            }
            else
            {
                return LoadPack.StringLangFormat(renderCulture, this.Txt, this.Args);
            }
        }

        /// <summary>
        /// Lets an LString be used wherever a string is expected through implicit ToString calls,
        /// such as concatenation, always rendering in LoadPack.CurrentCulture.
        /// </summary>
        public override string ToString()
        {
            return this.Translate(null);
        }

        public static readonly LString Empty = new LString("");
    }

    public interface ICancelable
    {
        void CancelCheck();
    }

    /// <summary>
    /// Contract for text that can render itself in a chosen culture; a null culture is left to the
    /// implementation, and LString uses LoadPack.CurrentCulture.
    /// </summary>
    public interface ILString
    {
        string Translate(CultureInfo renderCulture = null);
    }

    /// <summary>
    /// Static hub for localisation, icons and formatting. All of its state is static and filled by
    /// the static constructor, so the first access to any member triggers culture selection, icon
    /// pack loading and translation pack loading.
    /// </summary>
    public class LoadPack
    {
        /// <summary>
        /// Field initializers, including the empty LangPacks dictionary and the defaults of the
        /// readonly fields, run before this body, so the assignments here overwrite them and
        /// LoadLangManager can already add to LangPacks.
        /// </summary>
        static LoadPack()
        {
            PostgreSQL_Conseillee = new Version(9, 6, 17);
            PostgreSQL_Conseilleeold = new Version(9, 6, 17);

            try
            {
                // Overrides the initializer value of true.
                Beta = false;

                PublisherName = "";
                // When several company attributes exist, the last one read wins; with none, the
                // name stays empty.
                object[] objs = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), true);
                foreach (object attr in objs)
                {
                    PublisherName = (attr as AssemblyCompanyAttribute).Company;
                }
                ProductName = "";
                objs = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), true);
                foreach (object attr in objs)
                {
                    ProductName = (attr as AssemblyProductAttribute).Product.Trim();
                }
                // ProductVersion has to be set before ProductVersionToString runs, because
                // VersionToString reads its parts.
                ProductVersion = Assembly.GetExecutingAssembly().GetName().Version;
                ProductRelease = ProductVersionToString();
            }
            catch (Exception e)
            {
                // Metadata failures are reported but not fatal; culture and pack loading still
                // continue.
                MessageBox.Show(e.Message);
            }

            CultureInfo culture = System.Windows.Forms.Application.CurrentCulture;
            try
            {
                // Takes the five characters after the option as a culture name, e.g. "--lang
                // en-US" gives "en-US". A shorter tail is ignored, and an unknown name is silently
                // dropped, keeping the application culture.
                string s = "--lang ";
                int i = System.Environment.CommandLine.IndexOf(s);
                if (i >= 0 && System.Environment.CommandLine.Length >= (i + s.Length + 5))
                {
                    string newLang = System.Environment.CommandLine.Substring(i + s.Length, 5);
                    try
                    {
                        culture = CultureInfo.GetCultureInfo(newLang);
                    }
                    catch
                    {
                    }
                }
                // Icon loading shares this try, so a missing icon assembly is shown as a message
                // only when a form is already open, and is otherwise swallowed.
                LoadIconPack("IconPack");
            }
            catch (Exception x)
            {
                if (System.Windows.Forms.Application.OpenForms.Count > 0)
                {
                    MessageBox.Show(x.Message);
                }
            }

            // Must be null while LoadLangManager runs: a failed XML load falls back to this field
            // and so returns null, which is what triggers the fr-FR fallback below.
            DefaultLangPack = null;

            DefaultLangPack = LoadLangManager(culture);

            if (DefaultLangPack == null)
            {
                try
                {
                    // Neither translation file could be read, so the culture becomes fr-FR with an
                    // empty pack flagged as default language, meaning Translate(string) returns
                    // text as written; lacking fr-FR on the system is fatal.
                    culture = CultureInfo.GetCultureInfo("fr-FR");
                }
                catch (Exception exc_culture)
                {
                    throw new Exception("Impossible de localiser la culture française sur ce système !", exc_culture);
                }
                DefaultLangPack = new Localiser(true);
            }

            CurrentCulture = culture;
            // Reduces the chosen culture to its neutral language, e.g. fr-FR becomes fr.
            CurrentLangage = CultureInfo.GetCultureInfo(CurrentCulture.TwoLetterISOLanguageName);

            try
            {
                List<CultureInfo> lAll = new List<CultureInfo>();
                // Offers every neutral language that has a localisations-xx.xml beside the
                // executable, plus the current language even without a file.
                foreach (CultureInfo c in CultureInfo.GetCultures(CultureTypes.NeutralCultures))
                {
                    if (System.IO.File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + "/localisations-" + c.TwoLetterISOLanguageName.ToLower() + ".xml")
                        || c.TwoLetterISOLanguageName == CurrentLangage.TwoLetterISOLanguageName)
                    {
                        lAll.Add(c);
                    }
                }
                // Guarantees that at least one language is listed.
                if (lAll.Count < 1)
                {
                    lAll.Add(CurrentLangage);
                }
                NeutralCultures = lAll.ToArray();

                lAll.Clear();
                // Collects every specific culture whose language is one of the offered neutral
                // ones, e.g. offering en brings in regional cultures such as en-US and en-GB.
                foreach (CultureInfo c in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
                {
                    foreach (CultureInfo c2 in NeutralCultures)
                    {
                        if (c.TwoLetterISOLanguageName == c2.TwoLetterISOLanguageName)
                        {
                            lAll.Add(c);
                            break;
                        }
                    }
                }
                FormatCultures = lAll.ToArray();
            }
            catch (Exception x)
            {
                MessageBox.Show(x.Message);
            }
        }

        /// <summary>
        /// Set by LoadIconPack; every image and icon lookup dereferences it, so they all depend on
        /// LoadIconPack having succeeded.
        /// </summary>
        private static ResourceManager IconPackManager;
        private static Assembly IconPackAssembly;

        /// <summary>
        /// Maps source text to its translation. DefaultLanguage is true for the built-in fr-FR
        /// pack, which carries no entries and for which text is returned as written.
        /// </summary>
        private class Localiser : Dictionary<string, string>
        {
            public readonly bool DefaultLanguage;

            public Localiser(bool DefaultLanguage)
            {
                this.DefaultLanguage = DefaultLanguage;
            }
        }

        private static Localiser DefaultLangPack;
        /// <summary>
        /// Caches one pack per three-letter ISO language name, so regional cultures of one
        /// language, such as en-US and en-GB, share whichever pack was loaded first.
        /// </summary>
        private static Dictionary<string, Localiser> LangPacks = new Dictionary<string, Localiser>();

        /// <summary>
        /// Builds the pack for a culture and registers it in LangPacks. Dictionary.Add throws if
        /// that language is already registered, so Translate(CultureInfo, string) checks the key
        /// first and the static constructor calls this on an empty cache.
        /// </summary>
        private static Localiser LoadLangManager(CultureInfo Culture)
        {
            Localiser local = null;
            if (Culture.Name == "fr-FR")
            {
                local = new Localiser(true);
            }
            else
            {
                XmlDocument doc = new XmlDocument();
                // Stops the document from resolving external resources, such as DTDs referenced by
                // the file.
                doc.XmlResolver = null;
                try
                {
                    try
                    {
                        // Tries a file under sources/LangPack two folders above the executable's
                        // folder first, then one beside the executable; the file name uses the
                        // two-letter language code, e.g. localisations-en.xml.
                        doc.Load(Path.GetDirectoryName(Application.ExecutablePath) + "/../../sources/LangPack/localisations-" + Culture.TwoLetterISOLanguageName + ".xml");
                    }
                    catch
                    {
                        doc.Load(Path.GetDirectoryName(Application.ExecutablePath) + "/localisations-" + Culture.TwoLetterISOLanguageName + ".xml");
                    }
                    // Created only after a file has loaded, so a failure on both paths leaves
                    // local null.
                    local = new Localiser(false);

                    // Walks the children of each top-level node; each "data" element with at least
                    // two child nodes supplies its first child's text as the key and its second
                    // child's text as the translation.
                    foreach (XmlNode root in doc)
                    {
                        foreach (XmlNode node in root)
                        {
                            if (node.LocalName == "data" && node.ChildNodes.Count > 1)
                            {
                                string txt = node.ChildNodes[0].InnerText;
                                string trans = node.ChildNodes[1].InnerText;
                                if (trans != null)
                                {
                                    // A duplicate key throws here; the catch below then keeps the
                                    // entries added so far, and the pack is still registered.
                                    local.Add(txt, trans);
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            if (local == null)
            {
                // Falls back to the default pack, which is still null during the static
                // constructor's first call.
                local = DefaultLangPack;
            }
            LangPacks.Add(Culture.ThreeLetterISOLanguageName, local);
            return local;
        }

        public static System.Version PostgreSQL_Conseillee;
        public static System.Version PostgreSQL_Conseilleeold;
        public const string LICENCE_DISALLOWED_STR = "La licence d'utilisation du logiciel semble erronée. Contactez votre revendeur pour obtenir une nouvelle copie.";

        public static readonly string SupportEmail = "support@vendor.example";

        public static readonly int RepClientMinMemory = 512;
        public static readonly int RepDaemonMinMemory = 512;

        public static readonly string PublisherName = "";
        public static readonly string ProductName = "";
        public static readonly Version ProductVersion = null;
        public static readonly string ProductRelease = "";

        public static readonly bool Beta = true;

        public static readonly string Categorie = "B";
        public static readonly string Certificat = "17/0054";
        
        public static CultureInfo[] NeutralCultures = null;
        public static CultureInfo[] FormatCultures = null;
        public static CultureInfo CurrentLangage = null;
        public static CultureInfo CurrentCulture = null;

        private static string _CurrentIconPack = "";
        /// <summary>
        /// Name of the loaded icon assembly; it stays empty until LoadIconPack succeeds.
        /// </summary>
        public static string CurrentIconPack
        {
            get { return _CurrentIconPack; }
        }

        /// <summary>
        /// Creates or overwrites the file at outputFilename and writes through the stream overload,
        /// which decides the final encoding.
        /// </summary>
        public static void HiResSaveImg(Image img, System.Drawing.Imaging.ImageFormat ImageOrigine, string outputFilename, System.Drawing.Imaging.ImageFormat exportFormat = null)
        {
            using (Stream ms = System.IO.File.Create(outputFilename))
            {
                HiResSaveImg(img, ImageOrigine, ms, exportFormat);
            }
        }

        /// <summary>
        /// Follows the same encoding rules as the stream overload, but returns the encoded bytes
        /// instead of writing a file.
        /// </summary>
        public static byte[] HiResSaveImg(System.Drawing.Image img, System.Drawing.Imaging.ImageFormat ImageOrigine, System.Drawing.Imaging.ImageFormat exportFormat = null)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                HiResSaveImg(img, ImageOrigine, ms, exportFormat);
                ms.Flush();
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Only a JPEG request takes the quality-100 path with its origin check; any other format
        /// is saved with the default encoder.
        /// </summary>
        public static void SaveImage(Image img, System.Drawing.Imaging.ImageFormat ImageOrigine, Stream outputStream, System.Drawing.Imaging.ImageFormat exportFormat)
        {
            if (System.Drawing.Imaging.ImageFormat.Jpeg.Equals(exportFormat))
            {
                HiResSaveImg(img, ImageOrigine, outputStream, exportFormat);
            }
            else
            {
                img.Save(outputStream, exportFormat);
            }
        }

        /// <summary>
        /// A null exportFormat means the image's own RawFormat. Unless the origin is JPEG, GIF, PNG
        /// or Icon, the output becomes PNG whatever was asked. GIF, PNG and Icon are saved
        /// directly; anything else, such as BMP requested from a JPEG origin, is written with the
        /// JPEG codec at quality 100.
        /// </summary>
        public static void HiResSaveImg(Image img, System.Drawing.Imaging.ImageFormat ImageOrigine, Stream outputStream, System.Drawing.Imaging.ImageFormat exportFormat = null)
        {
            if (exportFormat == null)
            {
                exportFormat = img.RawFormat;
            }
            Guid exportFmtGuid = exportFormat.Guid;
            if (!System.Drawing.Imaging.ImageFormat.Jpeg.Equals(ImageOrigine)
                && !System.Drawing.Imaging.ImageFormat.Gif.Equals(ImageOrigine)
                && !System.Drawing.Imaging.ImageFormat.Png.Equals(ImageOrigine)
                && !System.Drawing.Imaging.ImageFormat.Icon.Equals(ImageOrigine))
            {
                exportFormat = System.Drawing.Imaging.ImageFormat.Png;
                exportFmtGuid = exportFormat.Guid;
            }

            if (exportFmtGuid == System.Drawing.Imaging.ImageFormat.Gif.Guid ||
                exportFmtGuid == System.Drawing.Imaging.ImageFormat.Png.Guid ||
                exportFmtGuid == System.Drawing.Imaging.ImageFormat.Icon.Guid)
            {
                img.Save(outputStream, exportFormat);
            }
            else
            {
                using (EncoderParameters myEncoderParameters = new EncoderParameters(1))
                {
                    // Quality 100 asks the JPEG encoder for its least lossy setting.
                    myEncoderParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L);

                    Guid jpegCodec = System.Drawing.Imaging.ImageFormat.Jpeg.Guid;
                    ImageCodecInfo jpegEncoder = null;
                    foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageDecoders())
                    {
                        // The loop has no break, so the last matching entry is used.
                        if (codec.FormatID == jpegCodec)
                        {
                            jpegEncoder = codec;
                        }
                    }
                    img.Save(outputStream, jpegEncoder, myEncoderParameters);
                }
            }
        }

        /// <summary>
        /// Shrinks an image so its longer side is at most MaxSize, keeping its aspect ratio. A
        /// smaller image, or a MaxSize of zero or less, comes back as an unscaled copy, and a null
        /// image or zero height gives null. Example: 800x600 with MaxSize 200 gives ratio 1.33,
        /// width 200 and height 150.
        /// </summary>
        public static Bitmap RetailImg(Image Img, int MaxSize)
        {
            if (Img == null || Img.Height < 1)
            {
                return null;
            }
            int NewWidth = Img.Width;
            int NewHeight = Img.Height;
            Bitmap RT;
            if (MaxSize > 0)
            {
                double ImgRatio = (double)Img.Width / (double)Img.Height;
                // Landscape images are limited by width; square and portrait ones are limited by
                // height.
                if (ImgRatio > 1d)
                {
                    if (Img.Width > MaxSize)
                    {
                        NewWidth = MaxSize;
                        // The height is truncated but kept at one pixel at least.
                        NewHeight = Math.Max(1, (int)(MaxSize / ImgRatio));
                    }
                    else
                    {
                        return new Bitmap(Img);
                    }
                }
                else
                {
                    if (Img.Height > MaxSize)
                    {
                        NewHeight = MaxSize;
                        // E.g. 300x600 with MaxSize 200 gives ratio 0.5, height 200 and width 100.
                        NewWidth = Math.Max(1, (int)(NewHeight * ImgRatio));
                    }
                    else
                    {
                        return new Bitmap(Img);
                    }
                }
            }
            else
            {
                return new Bitmap(Img);
            }
            // Drawn onto a fresh 32-bit ARGB bitmap, so transparency is kept and the caller owns
            // the result.
            RT = new Bitmap(NewWidth, NewHeight, PixelFormat.Format32bppArgb);
            using (Graphics Gph = Graphics.FromImage(RT))
            {
                Gph.CompositingQuality = CompositingQuality.HighQuality;
                Gph.InterpolationMode = InterpolationMode.HighQualityBicubic;
                Gph.SmoothingMode = SmoothingMode.HighQuality;

                Rectangle DestRect = new Rectangle(0, 0, NewWidth, NewHeight);
                Gph.DrawImage(Img, DestRect);
            }
            return RT;
        }

        /// <summary>
        /// Fits an image inside a Width x Height box keeping its aspect ratio, enlarging or
        /// shrinking it as needed. With Strict, the result is exactly the box size, filled with
        /// Backcolor, with the image centred; otherwise it has the fitted size only. A null image
        /// or any zero or negative dimension gives null.
        /// </summary>
        public static Image RetailImg(Image Img, int Width, int Height, bool Strict, Color Backcolor)
        {
            if (Img == null || Img.Height < 1 || Img.Width < 1 || Width < 1 || Height < 1)
            {
                return null;
            }

            double ImgRatio = (double)Img.Width / (double)Img.Height;
            double RqRatio = (double)Width / (double)Height;
            int NewWidth = 0;
            int NewHeight = 0;

            // Wide or square boxes try full width first and tall boxes full height; whichever side
            // overflows is clamped and the other recomputed. Example: a 400x200 image in a 100x100
            // box gives width 100 and height 50.
            if (RqRatio >= 1d)
            {
                NewWidth = Width;
                NewHeight = (int)(NewWidth / ImgRatio);
                if (NewHeight > Height)
                {
                    NewHeight = Height;
                    NewWidth = (int)(NewHeight * ImgRatio);
                }
            }
            else
            {
                NewHeight = Height;
                NewWidth = (int)(NewHeight * ImgRatio);
                if (NewWidth > Width)
                {
                    NewWidth = Width;
                    NewHeight = (int)(NewWidth / ImgRatio);
                }
            }

            if (!Strict)
            {
                Bitmap info = new Bitmap(NewWidth, NewHeight, PixelFormat.Format32bppArgb);
                using (Graphics Gph = Graphics.FromImage(info))
                {
                    Gph.CompositingQuality = CompositingQuality.HighQuality;
                    Gph.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    Gph.SmoothingMode = SmoothingMode.HighQuality;

                    Rectangle DestRect = new Rectangle(0, 0, NewWidth, NewHeight);
                    Gph.DrawImage(Img, DestRect);
                }
                return info;
            }

            Bitmap info2 = new Bitmap(Width, Height, PixelFormat.Format32bppArgb);
            using (Graphics Gph = Graphics.FromImage(info2))
            {
                Gph.CompositingQuality = CompositingQuality.HighQuality;
                Gph.InterpolationMode = InterpolationMode.HighQualityBicubic;
                Gph.SmoothingMode = SmoothingMode.HighQuality;

                Gph.Clear(Backcolor);
                // Centres the picture, e.g. a height of 50 in a 100 box starts at y = 25; with an
                // odd leftover, integer division puts the extra pixel after the image.
                int x = (Width - NewWidth) / 2;
                int y = (Height - NewHeight) / 2;
                Rectangle DestRect = new Rectangle(x, y, NewWidth, NewHeight);
                Gph.DrawImage(Img, DestRect);
            }
            return info2;
        }

        /// <summary>
        /// Loads the named assembly and its "&lt;name&gt;.Icones" resources. Failures are rethrown
        /// with the original exception inside, and the current pack name changes only on success.
        /// </summary>
        public static void LoadIconPack(string IconPackFile)
        {
            try
            {
                IconPackAssembly = Assembly.Load(IconPackFile);
                IconPackManager = new ResourceManager(IconPackFile + ".Icones", IconPackAssembly);
                _CurrentIconPack = IconPackFile;
            }
            catch (Exception exc)
            {
                throw new Exception(StringFormat("Impossible de trouver le pack d'icônes «{0}» !", IconPackFile), exc);
            }
        }

        public static string ProductVersionToString()
        {
            return VersionToString(ProductVersion);
        }

        public static string VersionToString(Version version)
        {
            string build = "";
            if (version.Build == 0)
            {
                build = "0";
            }
            else if (version.Build<26)
            {
                build = ((char)((int)'a' + version.Build)).ToString();
            }
            else
            {
                build = "z";
            }
            return string.Format("{0}.{1}.{2}.{3}", version.Major, version.Minor, build.ToUpper(), version.Revision);
        }

        /// <summary>
        /// Lists every Image among the icon resources for the current culture, falling back to
        /// parent cultures, sorted by resource name with culture-sensitive string comparison; Icon
        /// resources are not Images and are left out.
        /// </summary>
        public static KeyValuePair<string, Image>[] GetAllImages()
        {
            List<KeyValuePair<string, Image>> s = new List<KeyValuePair<string, Image>>();
            foreach (System.Collections.DictionaryEntry ico in IconPackManager.GetResourceSet(CurrentCulture, true, true))
            {
                if (ico.Value != null && ico.Value is Image)
                {
                    s.Add(new KeyValuePair<string, Image>((string)ico.Key, (Image)ico.Value));
                }
            }
            s.Sort(new KVP_String_Image());
            return s.ToArray();
        }

        private class KVP_String_Image : IComparer<KeyValuePair<string, Image>>
        {
            public int Compare(KeyValuePair<string, Image> x, KeyValuePair<string, Image> y)
            {
                return x.Key.CompareTo(y.Key);
            }
        }

        /// <summary>
        /// Returns the resource stored under the exact name, throwing ArgumentException when it
        /// does not exist.
        /// </summary>
        public static Image GetImage(string Identifier)
        {
            Image img = (Image)IconPackManager.GetObject(Identifier);
            if (img == null)
            {
                throw new ArgumentException(StringFormat("Impossible de charger l'image {0} depuis le pack d'icônes. Votre version d'IconPack.dll n'est visiblement pas la bonne, contactez votre fournisseur pour en obtenir la dernière version.", Identifier));
            }
            return img;
        }

        /// <summary>
        /// 64 is the default requested size.
        /// </summary>
        public static Image Images(string Identifier)
        {
            return Images(Identifier, 64);
        }

        /// <summary>
        /// Looks for a sized variant named Identifier plus 16, 32, 48 or 64, starting at the tier
        /// for Size (16 for anything under 32) and moving up, then falls back to the unsuffixed
        /// resource. An image no larger than Size is returned as is; a bigger one is stretched to a
        /// Size x Size square without keeping its ratio. Example: Size 40 tries the 32 variant
        /// first, and if only the 48 one exists, it is drawn down to 40x40.
        /// </summary>
        public static Image Images(string Identifier, int Size)
        {
            Image img = null;
            int locSize = Size;
            while (img == null)
            {
                if (locSize >= 64)
                {
                    locSize = 64;
                }
                else if (locSize >= 48)
                {
                    locSize = 48;
                }
                else if (locSize >= 32)
                {
                    locSize = 32;
                }
                else
                {
                    locSize = 16;
                }
                img = (Image)IconPackManager.GetObject(Identifier + locSize.ToString());
                if (img != null || locSize >= 64)
                {
                    break;
                }
                else
                {
                    // Adding 16 moves to the next tier (16 to 32, 32 to 48, 48 to 64), and 64 ends
                    // the search.
                    locSize += 16;
                }
            }
            if (img == null)
            {
                // Throws when the unsuffixed resource is missing too.
                img = GetImage(Identifier);
            }
            if (img.Width <= Size && img.Height <= Size)
            {
                return img;
            }
            Bitmap resized = new Bitmap(Size, Size, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(resized))
            {
                g.CompositingQuality = CompositingQuality.HighQuality;
                g.Clear(Color.Transparent);
                g.DrawImage(img, new Rectangle(0, 0, Size, Size), new Rectangle(0, 0, img.Width, img.Height), GraphicsUnit.Pixel);
            }
            return resized;
        }

        /// <summary>
        /// Returns an Icon resource by exact name, throwing ArgumentException when it is absent.
        /// </summary>
        public static Icon Icons(string Identifier)
        {
            Icon ico = (Icon)IconPackManager.GetObject(Identifier);
            if (ico == null)
            {
                throw new ArgumentException(StringFormat("Impossible de charger de l'image {0} depuis le pack d'icônes. Votre version d'IconPack.dll n'est visiblement pas la bonne, contactez votre fournisseur pour en obtenir la dernière version.", Identifier));
            }
            return ico;
        }

        public static string FormatSize(bool IOSize, long Size)
        {
            return FormatSize(CurrentCulture, IOSize, Size);
        }

        public static string FormatSize(bool IOSize, double Size)
        {
            return FormatSize(CurrentCulture, IOSize, Size);
        }

        public static string FormatSize(CultureInfo Culture, bool IOSize, long Size)
        {
            return FormatSize(Culture, IOSize, Convert.ToDouble(Size));
        }

        /// <summary>
        /// Divides by 1000 when IOSize is true (suffix "io.") or by 1024 otherwise (suffix "o."),
        /// stepping up while the value stays strictly above one unit, up to t. Bytes and k show no
        /// decimals; m, g and t show two, in the given culture. Example with 1024: 1,500,000 gives
        /// 1464.8, then 1.43, printed "1.43 mo.", while exactly 1024 stays "1024 o.".
        /// </summary>
        public static string FormatSize(CultureInfo Culture, bool IOSize, double Size)
        {
            double LocVal = Size;
            double CVal;
            string LocSuffix;
            if (IOSize)
            {
                CVal = 1000;
                LocSuffix = "io.";
            }
            else
            {
                CVal = 1024;
                LocSuffix = "o.";
            }
            if ((LocVal / CVal) > 1)
            {
                LocVal /= CVal;
                if ((LocVal / CVal) > 1)
                {
                    LocVal /= CVal;
                    if ((LocVal / CVal) > 1)
                    {
                        LocVal /= CVal;
                        if ((LocVal / CVal) > 1)
                        {
                            LocVal /= CVal;
                            return string.Format(Culture, "{0:F2} t", LocVal) + LocSuffix;
                        }
                        else
                        {
                            return string.Format(Culture, "{0:F2} g", LocVal) + LocSuffix;
                        }
                    }
                    else
                    {
                        return string.Format(Culture, "{0:F2} m", LocVal) + LocSuffix;
                    }
                }
                else
                {
                    return string.Format(Culture, "{0:F0} k", LocVal) + LocSuffix;
                }
            }
            else
            {
                return string.Format(Culture, "{0:F0} ", LocVal) + LocSuffix;
            }
        }

        public static string FormatDuration(TimeSpan Duration)
        {
            return FormatDuration(Duration, true, 5);
        }

        /// <summary>
        /// Appends whole days, then hours, minutes and seconds, each only when non-zero and allowed
        /// by precision. Hours need precision above 0, minutes above 1 and seconds above 2;
        /// milliseconds, shown only under one second, need above 3, and days are always shown. Long
        /// form puts a translated word and a space after each number; short form uses abbreviations
        /// without spaces. Example: 1 day 2 h 3 min 4 s, short with precision 1, gives "1j.2h"
        /// before translation.
        /// </summary>
        public static string FormatDuration(TimeSpan Duration, bool formatLong, int precision)
        {
            StringBuilder sb = new StringBuilder();
            // Uses the floor of the total, so 36 hours gives 1 day and the remaining 12 come from
            // Hours.
            int LocVal = (int)(Math.Floor(Duration.TotalDays));
            if (LocVal > 0)
            {
                sb.Append(LocVal);
                if (formatLong)
                {
                    sb.Append(Translate("jours"));
                    sb.Append(" ");
                }
                else
                {
                    sb.Append(Translate("j."));
                }
            }
            if (Duration.Hours > 0 && precision > 0)
            {
                sb.Append(Duration.Hours);
                if (formatLong)
                {
                    sb.Append(Translate("heures"));
                    sb.Append(" ");
                }
                else
                {
                    sb.Append(Translate("h"));
                }
            }
            if (Duration.Minutes > 0 && precision > 1)
            {
                sb.Append(Duration.Minutes);
                if (formatLong)
                {
                    sb.Append(Translate("mins"));
                    sb.Append(" ");
                }
                else
                {
                    sb.Append(Translate("m"));
                }
            }
            if (Duration.Seconds > 0 && precision > 2)
            {
                sb.Append(Duration.Seconds);
                if (formatLong)
                {
                    sb.Append(Translate("secs"));
                    sb.Append(" ");
                }
                else
                {
                    sb.Append(Translate("s"));
                }
            }
            if (Duration.TotalSeconds < 1 && precision > 3)
            {
                // Includes fractions, e.g. 1.5 ms prints as "1.5ms", formatted in the current
                // culture.
                sb.Append(Duration.TotalMilliseconds);
                sb.Append(Translate("ms"));
            }
            // Trim drops the trailing space of the long form; a zero duration with precision 3 or
            // less yields an empty string.
            return sb.ToString().Trim();
        }

        /// <summary>
        /// Short form showing days and hours only.
        /// </summary>
        public static string FormatApproxDuration(TimeSpan Duration)
        {
            return FormatDuration(Duration, false, 1);
        }

        /// <summary>
        /// Treats the number as seconds, e.g. 3725 gives "1heures 2mins 5secs" before translation.
        /// </summary>
        public static string FormatDuration(int Duration)
        {
            return FormatDuration(new TimeSpan(0, 0, Duration));
        }

        /// <summary>
        /// Looks the text up in the pack for the culture's language, loading that pack on first
        /// use; a missing key, an empty translation or any exception returns the input unchanged.
        /// </summary>
        public static string Translate(CultureInfo Culture, string value)
        {
            try
            {
                string l = Culture.ThreeLetterISOLanguageName;
                if (!LangPacks.ContainsKey(l))
                {
                    LoadLangManager(Culture);
                }
                if (!LangPacks[l].ContainsKey(value))
                {
                    return value;
                }
                string newval = LangPacks[l][value];
                if (newval == "")
                {
                    return value;
                }
                return newval;
            }
            catch
            {
                return value;
            }
        }

        /// <summary>
        /// Uses the pack chosen at start-up, not a culture argument; the built-in default pack
        /// returns the input as written, as do a missing key and an empty translation.
        /// </summary>
        public static string Translate(string value)
        {
            try
            {
                if (DefaultLangPack.DefaultLanguage)
                {
                    return value;
                }
                else
                {
                    if (!DefaultLangPack.ContainsKey(value))
                    {
                        return value;
                    }
                    else
                    {
                        string newval = DefaultLangPack[value];
                        if (newval == "")
                        {
                            return value;
                        }
                        return newval;
                    }
                }
            }
            catch
            {
                return value;
            }
        }

        /// <summary>
        /// Formats with the arguments but never translates.
        /// </summary>
        public static string PseudoTranslate(string Txt, params object[] args)
        {
            if (args == null || args.Length == 0)
            {
                return Txt;
            }
            else
            {
                return String.Format(Txt, args);
            }
        }

        /// <summary>
        /// Translates, then formats with the current thread culture; without arguments the text
        /// never reaches String.Format, so braces such as "{{" stay as written.
        /// </summary>
        public static string StringFormat(string Txt, params object[] args)
        {
            if (args == null || args.Length == 0)
            {
                return Translate(Txt);
            }
            else
            {
                return String.Format(Translate(Txt), args);
            }
        }

        /// <summary>
        /// Works like the plain overload, but numbers in the arguments are formatted with the given
        /// NumberFormatInfo.
        /// </summary>
        public static string StringFormat(NumberFormatInfo NumberFormatInfo, string Txt, params object[] args)
        {
            if (args == null || args.Length == 0)
            {
                return Translate(Txt);
            }
            else
            {
                return String.Format(NumberFormatInfo, Translate(Txt), args);
            }
        }

        /// <summary>
        /// Translates for the given culture but formats with the current thread culture, because no
        /// provider is passed to String.Format.
        /// </summary>
        public static string StringLangFormat(CultureInfo Culture, string Txt, params object[] args)
        {
            if (args == null || args.Length == 0)
            {
                return Translate(Culture, Txt);
            }
            else
            {
                return String.Format(Translate(Culture, Txt), args);
            }
        }

        /// <summary>
        /// Returns its argument unchanged, with no lookup.
        /// </summary>
        public static string MarkForTranslation(string Txt)
        {
            return Txt;
        }
    }
}
