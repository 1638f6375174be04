/*
 * xUnit tests that drive the engine wrapper end to end: engine start and stop, error reporting,
 * settings, image files, zones, documents, text search and redaction, user dictionaries, form
 * templates and document classification. One EngineFixture starts the engine for the whole
 * "Engine" collection. Parallel runs are turned off because every test shares that one engine and
 * its last-result state in Engine.RECERR. Each test gets its own temporary folder. The helpers
 * draw a small image and build a recognized page by loading the image, injecting letters and then
 * calling Recognize.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Normenex.OmniPage.CSDK.ArgTypes;
using Normenex.OmniPage.CSDK.Objects;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CSDK.Tests
{
    /// <summary>Starts the engine once for all tests and gives each a fresh folder.</summary>
    public class EngineFixture : IDisposable
    {
        /// <summary>
        /// xUnit creates this fixture once, before the first test in the collection, and calls
        /// Dispose after the last one, so the tests run between one Init and one Quit.
        /// </summary>
        public EngineFixture() { Engine.Init("Tests", "Tests"); }
        public void Dispose() { Engine.Quit(); }
    }

    /// <summary>
    /// The name "Engine" links this definition to the [Collection("Engine")] attribute on JobTests;
    /// that link is what makes xUnit share the fixture.
    /// </summary>
    [CollectionDefinition("Engine")]
    public class EngineCollection : ICollectionFixture<EngineFixture> { }

    [Collection("Engine")]
    public class JobTests
    {
        /// <summary>
        /// xUnit builds a new JobTests instance for every test, so each test gets a fresh folder.
        /// The "N" format writes the Guid as 32 hex digits without hyphens.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "csdk-tests-" + Guid.NewGuid().ToString("N"));

        public JobTests() { Directory.CreateDirectory(dir); }

        /// <summary>
        /// Draws a white image, 200x100 by default, with a black bar 100x20 at (20,40), sets 300
        /// dpi and saves it under the test folder. Two calls with the same size give identical
        /// images, which the template test relies on.
        /// </summary>
        string Image(string name, int width = 200, int height = 100)
        {
            string path = Path.Combine(dir, name);
            using (Bitmap bmp = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.White);
                    g.FillRectangle(Brushes.Black, 20, 40, 100, 20);
                }
                bmp.SetResolution(300, 300);
                bmp.Save(path);
            }
            return path;
        }

        /// <summary>
        /// Builds one LETTER per character, spaces included, each 8x20 at top 40 and spaced 10
        /// apart. For "abc" the left edges are 0, 10 and 20.
        /// </summary>
        static LETTER[] Letters(string text)
        {
            return text.Select((c, i) => new LETTER { left = 10 * i, top = 40, width = 8, height = 20, code = c }).ToArray();
        }

        /// <summary>
        /// The letters are set as strong letters on the IMAGE index before Recognize, so the
        /// recognized text equals the given string. The caller owns the returned page and must
        /// dispose it. Every call writes to the same "text.png".
        /// </summary>
        Page RecognizedPage(string text, SettingCollection settings = null)
        {
            Page page = new Page(Image("text.png"), 0, settings);
            page[IMAGEINDEX.IMAGE].SetLetters(LETTERSTRENGTH.LETTERS_STRONG, Letters(text));
            page.Recognize();
            return page;
        }

        /// <summary>
        /// The engine is already running from the fixture here, so the extra Init must succeed.
        /// Check with false returns false for an error code instead of throwing, and it still
        /// records the code in Engine.RECERR.
        /// </summary>
        [Fact]
        public void EngineStopsAndStartsAgainAndRecordsLastResult()
        {
            Engine.Init("Tests", "Tests");
            Assert.False(CSDKException.Check(RECERR.ERR_PARAMETER, false));
            Assert.Equal(RECERR.ERR_PARAMETER, Engine.RECERR);
            Engine.Quit();
            // After Quit, wrapper objects can no longer be created. The finally block restarts the
            // engine even if the assertion fails, so the later tests in the collection still have
            // a running engine.
            try
            {
                Assert.Throws<CSDKException>(() => new SettingCollection(new SettingCollection()));
            }
            finally
            {
                Engine.Init("Tests", "Tests");
            }
            // Proves that the restarted engine works again.
            using (new SettingCollection(new SettingCollection())) { }
        }

        [Fact]
        public void FailingCallRaisesExceptionWithDetails()
        {
            // A missing image file makes the Page constructor throw. The test expects a negative
            // code and an ExtendedInfo that names the file.
            CSDKException e = Assert.Throws<CSDKException>(() => new Page(Path.Combine(dir, "none.png"), 0));
            Assert.True(e.Code < 0);
            Assert.Contains("none.png", e.ExtendedInfo);
            Assert.False(string.IsNullOrEmpty(e.Message));
            // Check records success as well as failure: REC_OK returns true and resets
            // Engine.RECERR to REC_OK.
            Assert.True(CSDKException.Check(RECERR.REC_OK, true));
            Assert.Equal(RECERR.REC_OK, Engine.RECERR);
        }

        [Fact]
        public void SettingsRoundTripAndCopyTheirParent()
        {
            // The child copies its parent's values when it is created: it starts with 70, and
            // setting it to 20 leaves the parent at 70.
            using (SettingCollection parent = new SettingCollection(new SettingCollection()))
            {
                parent.ImageBrightness = 70;
                using (SettingCollection child = new SettingCollection(parent))
                {
                    Assert.Equal(70, child.ImageBrightness);
                    child.ImageBrightness = 20;
                    Assert.Equal(70, parent.ImageBrightness);
                    // The child is disposed explicitly and then again by the using block, so a
                    // second Dispose must not throw.
                    child.Dispose();
                }
                // Loading a settings file that does not exist must throw CSDKException.
                Assert.Throws<CSDKException>(() => parent.Load(Path.Combine(dir, "none.ini")));
                parent.FilterPlus = "0123";
                Assert.Equal("0123", parent.FilterPlus);
            }
        }

        [Fact]
        public void ProgressEventIsRaisedWhileRecognizing()
        {
            using (SettingCollection settings = new SettingCollection(new SettingCollection()))
            {
                int events = 0;
                // The handler only counts the events. The assertion needs at least one
                // ProgressEvent while RecognizedPage runs with these settings.
                settings.ProgressEvent += (s, e) => events++;
                using (RecognizedPage("abc", settings)) { }
                Assert.True(events > 0);
            }
        }

        [Fact]
        public void SettingViewsShareOneCollection()
        {
            using (SettingCollection settings = new SettingCollection(new SettingCollection()))
            {
                // The bar types are set as QR then CODE39, but they read back as CODE39 then QR,
                // so the test expects the order the getter returns, not the order they were set.
                settings.BarTypes.Current = new[] { BAR_TYPE.BAR_QR, BAR_TYPE.BAR_CODE39 };
                Assert.Equal(new[] { BAR_TYPE.BAR_CODE39, BAR_TYPE.BAR_QR }, settings.BarTypes.Current);
                settings.SpellLanguages.Current = LANGUAGES.LANG_FRE;
                Assert.Equal(LANGUAGES.LANG_FRE, settings.SpellLanguages.Current);
            }
        }

        [Fact]
        public void ImageFilePagesAreInsertedAndDeleted()
        {
            // Three inserts at pages 0, 1 and 2, followed by deleting page 0, leave 2 pages.
            // Reopening the file read-only checks that the count was written to the file.
            string tif = Path.Combine(dir, "pages.tif");
            using (Page page = new Page(Image("a.png"), 0))
            {
                using (ImageFile file = new ImageFile(tif, FILEOPENMODE.IMGF_RDWR, IMF_FORMAT.RF_TIF))
                {
                    file.InsertImage(page[IMAGEINDEX.IMAGE], 0, IMF_FORMAT.RF_TIF);
                    file.InsertImage(page[IMAGEINDEX.IMAGE], 1, IMF_FORMAT.RF_TIF);
                    file.InsertImage(page[IMAGEINDEX.IMAGE], 2, IMF_FORMAT.RF_TIF);
                    file.DeletePage(0);
                    Assert.Equal(2, file.PageCount);
                }
            }
            using (ImageFile file = new ImageFile(tif, FILEOPENMODE.IMGF_READ, IMF_FORMAT.RF_TIF))
                Assert.Equal(2, file.PageCount);
            Assert.True(ImageFile.IsMultipageFormat(IMF_FORMAT.RF_TIF));
            Assert.False(ImageFile.IsMultipageFormat(IMF_FORMAT.RF_BMP));
        }

        [Fact]
        public void PageImageKeepsTheFilesPropertiesAndRotates()
        {
            // The image is 120 wide and 80 high. Each Bitmap from GetImageArea is only needed for
            // its size, so the first one is disposed right away.
            using (Page page = new Page(Image("b.png", 120, 80), 0))
            {
                IMG_INFO info;
                page[IMAGEINDEX.IMAGE].GetImageArea(out info).Dispose();
                Assert.Equal(120, info.Size.cx);
                // A right rotation swaps width and height, so the width becomes 80. The saved BMP,
                // opened again, is 120 high.
                page.Rotate(IMG_ROTATE.ROTATE_RIGHT);
                Bitmap rotated = page[IMAGEINDEX.IMAGE].GetImageArea(out info);
                Assert.Equal(80, rotated.Width);
                string saved = Path.Combine(dir, "saved.bmp");
                page[IMAGEINDEX.IMAGE].Save(saved, IMF_FORMAT.RF_BMP, false, true);
                using (Page copy = new Page(saved, 0))
                {
                    copy[IMAGEINDEX.IMAGE].GetImageArea(out info).Dispose();
                    Assert.Equal(120, info.Size.cy);
                }
            }
        }

        [Fact]
        public void UserZonesAndRecognizedText()
        {
            // The two input zones split the page at x=60. After the first one is deleted, one user
            // zone remains. The OCR zones come from recognition and do not depend on the user
            // zones.
            using (Page page = RecognizedPage("hello world"))
            {
                page.UserZones.InsertInputZone(new ZONE { rectBound = new RECT(0, 0, 60, 100) });
                page.UserZones.InsertInputZone(new ZONE { rectBound = new RECT(60, 0, 200, 100) });
                Assert.Equal(2, page.UserZones.Count);
                page.UserZones.Delete(page.UserZones[0]);
                Assert.Equal(1, page.UserZones.Count);
                Assert.True(page.OCRZones.Count > 0);
                string txt = Path.Combine(dir, "page.txt");
                // The text file must contain the injected letters "hello world", space included.
                page.Convert2DTXT(txt);
                Assert.Contains("hello world", File.ReadAllText(txt));
            }
        }

        [Fact]
        public void DocumentKeepsPagesAcrossSaveAndOpen()
        {
            // Pages are inserted at 0 and 1, and then page 0 is deleted, so only "second" remains.
            // The second Document is opened with the path alone to read back what was saved.
            string docfile = Path.Combine(dir, "doc.opd");
            using (Page first = RecognizedPage("first"))
            using (Page second = RecognizedPage("second"))
            using (Document doc = new Document(docfile, DOCOPENMODE.IMAGETEXT))
            {
                doc.InsertPage(first, 0);
                doc.InsertPage(second, 1);
                doc.DeletePage(0);
                doc.Save(docfile);
            }
            using (Document doc = new Document(docfile))
            {
                string output = Path.Combine(dir, "doc.txt");
                doc.Convert(output);
                Assert.DoesNotContain("first", File.ReadAllText(output));
                Assert.Contains("second", File.ReadAllText(output));
            }
        }

        [Fact]
        public void TextIsFoundAndRedacted()
        {
            string docfile = Path.Combine(dir, "find.opd");
            using (Page page = RecognizedPage("pay the bill now"))
            using (Document doc = new Document(docfile, DOCOPENMODE.IMAGETEXT))
            {
                doc.InsertPage(page, 0);
                using (Text text = doc.Text)
                {
                    // FindOne starts at page 0, position 0. The upper-case search with RC_OPT_NONE
                    // must still find exactly one match, so these flags do not make the search
                    // case-sensitive.
                    FoundText found = text.FindOne(0, 0, new[] { "bill" }, FindTextFlags.RC_OPT_NONE, 4);
                    Assert.Equal("bill", found.Text);
                    Assert.Single(text.FindAll(0, 0, new[] { "BILL" }, FindTextFlags.RC_OPT_NONE, 0));
                    // After redaction, the converted text must no longer contain "bill".
                    text.Redact(found);
                    text.Redact();
                }
                string output = Path.Combine(dir, "find.txt");
                doc.Convert(output);
                Assert.DoesNotContain("bill", File.ReadAllText(output));
            }
        }

        [Fact]
        public void UserDictionaryItemsSurviveSave()
        {
            // Two words are added and "zebra" is deleted before the sorted save. Reopening the
            // file must find one item.
            string file = Path.Combine(dir, "words.ud");
            using (UserDictionary ud = new UserDictionary(file))
            {
                ud.Add("zebra", 0);
                ud.Add("apple", 0);
                ud.Delete("zebra", 0);
                ud.Save(file, UDSAVESTYLE.UDSAVE_SORTED);
            }
            using (UserDictionary ud = new UserDictionary(file))
                Assert.Equal(1, ud.Count);
        }

        [Fact]
        public void PageMatchesTemplateOfSameSize()
        {
            // The template is built from a page with one input zone. "other.png" is drawn the same
            // way as "form.png", so both have the same size and content, and the test expects a
            // match with positive confidence.
            string template = Path.Combine(dir, "form.ftl");
            using (Page page = new Page(Image("form.png"), 0))
            {
                page.UserZones.InsertInputZone(new ZONE { rectBound = new RECT(10, 10, 100, 50) });
                page.CreateFormTemplate();
                page.SaveFormTemplate(template);
            }
            using (FormTemplateLibrary library = new FormTemplateLibrary(template))
            using (Page page = new Page(Image("other.png"), 0))
            {
                FormTemplateCollection collection;
                int confidence, matching;
                page.FindFormTemplate(library, out collection, out confidence, out matching);
                Assert.True(matching > 0);
                Assert.True(confidence > 0);
            }
        }

        [Fact]
        public void ClassifiesTextIntoTrainedClass()
        {
            // Each class is trained from one text file with distinct words. "the invoice amount"
            // shares "invoice" and "amount" with the invoice sample and no word with the letter
            // sample.
            string project = Path.Combine(dir, "classes.dcp");
            string invoice = Path.Combine(dir, "invoice.txt"), letter = Path.Combine(dir, "letter.txt");
            File.WriteAllText(invoice, "invoice total amount due");
            File.WriteAllText(letter, "dear friend yours sincerely");
            using (DCProject dc = new DCProject(project, 0))
            {
                DCClass invoiceClass = dc.AddClass("invoice");
                dc.AddDocument(invoiceClass, invoice, 0);
                dc.AddDocument(dc.AddClass("letter"), letter, 0);
                dc.Train();
                DCClass best;
                uint confidence;
                bool classified;
                dc.ClassifyText("the invoice amount", out best, out confidence, out classified);
                Assert.Equal("invoice", best.Name);
                // The set-based check needs the returned class to be equal to the instance that
                // AddClass returned, not just to carry the same name.
                Assert.Contains(best, new HashSet<DCClass> { invoiceClass });
                dc.Save();
            }
            // Saving and then reopening with DCProject.Open must keep the trained state.
            using (DCProject dc = DCProject.Open(project, 0))
                Assert.True(dc.IsTrained());
        }
    

        [Fact]
        public void ClassAttributesAndMetaWordsAreListedBack()
        {
            // Two SetAttribute calls with different keys give two entries, and each value can be
            // read back by its key. The meta word set for English must come back as the single
            // entry with the same pattern.
            using (DCProject dc = new DCProject(Path.Combine(dir, "meta.dcp"), 0))
            {
                DCClass cls = dc.AddClass("invoice");
                cls.SetAttribute("owner", "accounts");
                cls.SetAttribute("kind", "bill");
                Assert.Equal(2, cls.Attributes.Count);
                Assert.Equal("bill", cls.Attributes["kind"]);
                dc.SetMetaWords(LANGUAGES.LANG_ENG, new List<DCMetaWord> { new DCMetaWord { Pattern = "total", Value = "2" } });
                Assert.Equal("total", dc.GetMetaWords(LANGUAGES.LANG_ENG).Single().Pattern);
            }
        }

        [Fact]
        public void ProcessEventHandlerStopsProcessPages()
        {
            using (SettingCollection settings = new SettingCollection(new SettingCollection()))
            {
                int events = 0;
                // Setting Continue to false in the first ProcessEvent stops the run. Only one of
                // the two images is processed, so there is one event and one non-empty output
                // line.
                settings.ProcessEvent += (s, e) => { events++; e.Continue = false; };
                string output = Path.Combine(dir, "onetouch.txt");
                settings.ProcessPages(output, new[] { Image("one.png"), Image("two.png") });
                Assert.Equal(1, events);
                Assert.Single(File.ReadAllLines(output), l => l.Length > 0);
            }
        }

        [Fact]
        public void SupportedExtensionsFollowTheFormatBits()
        {
            // TIF maps to two patterns. With no argument, the asserted list holds the patterns of
            // all supported formats in alphabetical order.
            Assert.Equal(new[] { "*.tif", "*.tiff" }, DCProject.GetSupportedExtension(IMF_FORMAT.RF_TIF));
            Assert.Equal(new[] { "*.bmp", "*.jpeg", "*.jpg", "*.pdf", "*.tif", "*.tiff" }, DCProject.GetSupportedExtension());
        }

        [Fact]
        public void ZoneDataCountsCellsOfTableZonesOnly()
        {
            // A page recognized from plain letters has no cells in its first OCR zone.
            using (Page page = RecognizedPage("pay the bill now"))
            {
                Assert.Equal(0, page.OCRZones[0].GetZoneData().nCells);
                // The table user zone covers the whole 200x100 image and is split at x=100 into
                // two cells. The test expects the first OCR zone to report those 2 cells
                // afterwards.
                InputZone table = page.UserZones.InsertInputZone(new ZONE { rectBound = new RECT(0, 0, 200, 100) });
                table.CreateTableInfo();
                table.SetTableCells(new[] { new CELL_INFO { rect = new RECT(0, 0, 100, 100) }, new CELL_INFO { rect = new RECT(100, 0, 200, 100) } });
                Assert.Equal(2, page.OCRZones[0].GetZoneData().nCells);
            }
        }
    }
}
