// Example: runs each job of the library on an image file it is given, or on one it makes.
// Usage: mono Example.exe [image-file]
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Normenex.OmniPage.CSDK.ArgTypes;
using Normenex.OmniPage.CSDK.Objects;

static class Program
{
    static int Main(string[] args)
    {
        // A fixed folder under the system's temporary path holds every file the run writes;
        // CreateDirectory leaves an existing folder as it is, so runs can be repeated.
        string dir = Path.Combine(Path.GetTempPath(), "csdk-example");
        Directory.CreateDirectory(dir);
        // With no argument the run uses an image it draws itself, so every step has an input.
        string image = args.Length > 0 ? args[0] : MakeImage(Path.Combine(dir, "sample.png"));

        // 1. Engine start and shutdown.
        Engine.Init("Example", "Example");
        // The finally block runs Engine.Quit even when a step throws. Quit drops the EngineQuit
        // and waits for finalizers, so the engine shuts down before Main returns or the exception
        // leaves.
        try
        {
            // 2. Errors.
            try { new Page(Path.Combine(dir, "missing.png"), 0); }
            catch (CSDKException e) { Console.WriteLine("Error: " + e.Message); }

            // 3. Settings, and 4. their views.
            SettingCollection settings = new SettingCollection(new SettingCollection());
            // The brightness is printed here and again after Load, so the two lines show whether
            // the file's value took over the one set in code.
            settings.ImageBrightness = 60;
            settings.ProgressEvent += (s, e) => { };
            settings.ProcessEvent += (s, e) => Console.WriteLine("Processed a page, more follow: " + e.Continue);
            Console.WriteLine("Brightness: " + settings.ImageBrightness);
            string settingsFile = Path.Combine(dir, "settings.ini");
            File.WriteAllText(settingsFile, "ImgBrightness=70\n");
            settings.Load(settingsFile);
            Console.WriteLine("Brightness loaded: " + settings.ImageBrightness);
            Console.WriteLine("Vertical dictionaries: " + VerticalDictionaries.Dictionaries.Length);
            settings.BarTypes.Current = new[] { BAR_TYPE.BAR_CODE39 };
            Console.WriteLine("Bar types: " + string.Join(", ", settings.BarTypes.Current));
            settings.SpellLanguages.Current = LANGUAGES.LANG_GER;
            Console.WriteLine("Spell language: " + settings.SpellLanguages.Current);
            Console.WriteLine("Code pages: " + settings.CodePages.Current);

            // One-touch processing of the image into an output file; ProcessEvent reports each page.
            string onetouch = Path.Combine(dir, "onetouch.txt");
            // The image runs through one-touch processing with these settings; the output file is
            // then read back and printed.
            settings.ProcessPages(onetouch, new[] { image });
            Console.WriteLine("One-touch output: " + File.ReadAllText(onetouch).Trim());

            // 5. Image files.
            string tif = Path.Combine(dir, "pages.tif");
            // File.Delete does nothing when the file is missing, so the TIFF is always opened as a
            // new, empty file.
            File.Delete(tif);
            using (Page page = new Page(image, 0, settings))
            using (ImageFile file = new ImageFile(tif, FILEOPENMODE.IMGF_RDWR, IMF_FORMAT.RF_TIF, settings))
            {
                // The same image is inserted at positions 0 and 1, then position 1 is deleted,
                // which exercises insert and delete together.
                file.InsertImage(page[IMAGEINDEX.IMAGE], 0, IMF_FORMAT.RF_TIF);
                file.InsertImage(page[IMAGEINDEX.IMAGE], 1, IMF_FORMAT.RF_TIF);
                file.DeletePage(1);
                Console.WriteLine("Image file pages: " + file.PageCount);
            }

            // 6. Pages and images.
            using (Page page = new Page(image, 0, settings))
            {
                IMG_INFO info;
                // Only the IMG_INFO filled here is used, for the printout and for the zone below;
                // the returned object is disposed at once.
                page[IMAGEINDEX.IMAGE].GetImageArea(out info).Dispose();
                Console.WriteLine("Page: " + info.Size.cx + "x" + info.Size.cy + ", " + info.BitsPerPixel + " bits");
                // Turning right and then left leaves the page in its first orientation, so later
                // steps see unrotated coordinates.
                page.Rotate(IMG_ROTATE.ROTATE_RIGHT);
                page.Rotate(IMG_ROTATE.ROTATE_LEFT);
                page.Despeckle();
                page[IMAGEINDEX.IMAGE].Save(Path.Combine(dir, "saved.bmp"), IMF_FORMAT.RF_BMP, false, true);

                // 7. Zoning and recognition.
                page.LocateZones();
                Console.WriteLine("OCR zones: " + page.OCRZones.Count);
                // The zone covers the whole image, from (0,0) to the width and height read into
                // info above.
                ZONE zone = new ZONE { rectBound = new RECT(0, 0, info.Size.cx, info.Size.cy) };
                page.UserZones.InsertInputZone(zone);
                Console.WriteLine("User zones: " + page.UserZones.Count);
                // LETTERS_STRONG replaces the page's letters with these, before Recognize runs.
                page[IMAGEINDEX.IMAGE].SetLetters(LETTERSTRENGTH.LETTERS_STRONG, Letters("Invoice number 42"));
                page.Recognize();
                page.Convert2DTXT(Path.Combine(dir, "page.txt"));
                Console.WriteLine("Text: " + File.ReadAllText(Path.Combine(dir, "page.txt")).Trim());

                // 8. Documents, and 9. text search and redaction.
                string docfile = Path.Combine(dir, "doc.opd");
                // Deleting first makes the Document start from a new file each run.
                File.Delete(docfile);
                using (Document doc = new Document(docfile, DOCOPENMODE.IMAGETEXT, settings))
                {
                    doc.InsertPage(page, 0);
                    doc.Convert(Path.Combine(dir, "doc.txt"));
                    using (Text text = doc.Text)
                    {
                        FoundText[] found = text.FindAll(0, 0, new[] { "number" }, FindTextFlags.RC_OPT_NONE, 5);
                        Console.WriteLine("Found: " + found.Length);
                        // Each hit that FindAll returned is redacted in turn before the
                        // argument-less Redact call.
                        foreach (FoundText f in found)
                            text.Redact(f);
                        text.Redact();
                    }
                    doc.Save(docfile);
                }

                // 11. Form templates.
                string template = Path.Combine(dir, "form.ftl");
                // The template is built from this page and saved, then loaded into a library, and
                // the same page is matched against it.
                page.CreateFormTemplate();
                page.SaveFormTemplate(template);
                using (FormTemplateLibrary library = new FormTemplateLibrary(template, settings))
                {
                    FormTemplateCollection templates;
                    int confidence, matching;
                    page.FindFormTemplate(library, out templates, out confidence, out matching);
                    Console.WriteLine("Form template confidence: " + confidence);
                }
            }

            // 10. User dictionaries.
            string dictionary = Path.Combine(dir, "words.ud");
            // One path is used both to open the dictionary and to save it sorted.
            using (UserDictionary ud = new UserDictionary(dictionary))
            {
                ud.Add("Normwort", 0);
                ud.Save(dictionary, UDSAVESTYLE.UDSAVE_SORTED);
                Console.WriteLine("Dictionary items: " + ud.Count);
            }

            // 12. Document classification.
            string project = Path.Combine(dir, "classes.dcp");
            // Deleting the project file makes the classes below start from an empty project each
            // run.
            File.Delete(project);
            using (DCProject dc = new DCProject(project, 0, settings))
            {
                dc.AddClass("invoice");
                dc.AddClass("letter");
                dc.Train();
                DCClass best;
                uint confidence;
                bool classified;
                // Only the count of matches is printed; best, confidence and classified are filled
                // but not read.
                List<DCMatch> matches = dc.ClassifyText("invoice number", out best, out confidence, out classified);
                Console.WriteLine("Classes matched: " + matches.Count);
                dc.Save();
            }
        }
        finally
        {
            Engine.Quit();
        }
        // Main returns 0 whenever no exception leaves the try block.
        return 0;
    }

    /// <summary>
    /// Draws a 200x100 white bitmap with a black bar from x 20 to 180 and y 40 to 60, writes it to
    /// path and returns path.
    /// </summary>
    static string MakeImage(string path)
    {
        using (Bitmap bmp = new Bitmap(200, 100))
        {
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                g.FillRectangle(Brushes.Black, 20, 40, 160, 20);
            }
            // At 300 dpi, 200x100 pixels is about 0.67 by 0.33 inch.
            bmp.SetResolution(300, 300);
            bmp.Save(path);
        }
        return path;
    }

    // One letter per character, on one line, 10 pixels apart.
    static LETTER[] Letters(string text)
    {
        // Each character gets one LETTER, including blanks; spaces and lineEnd stay 0. For
        // "Invoice number 42", 17 letters sit at left 0, 10, …, 160, so the last one ends at 168.
        // With top 40 and height 20 they cover the rows of MakeImage's bar.
        LETTER[] letters = new LETTER[text.Length];
        for (int i = 0; i < text.Length; i++)
            letters[i] = new LETTER { left = 10 * i, top = 40, width = 8, height = 20, code = text[i] };
        return letters;
    }
}
