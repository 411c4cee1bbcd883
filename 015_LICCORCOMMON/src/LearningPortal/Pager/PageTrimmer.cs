/*
 * Produces an in-memory copy of a Word or PDF file with pages 1, 2 and the last page removed,
 * using the Aspose libraries. Both public methods first call CheckAsposeLicense, which sets the
 * Words and PDF licenses once per process under a lock. For Word files, GetParagraphsByPage runs
 * for each target page against a layout collector; it gathers the paragraphs that start on that
 * page and, for paragraphs that run onto a kept page, the runs to cut. TrimWordPages then removes
 * these, strips page breaks, updates fields and saves in .doc format. For PDF files, PdfFileEditor
 * deletes the pages straight from the file stream.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Aspose.Words;
using Aspose.Words.Layout;
using Aspose.Pdf.Facades;

namespace Campus.Learning.Common
{
    /// <summary>
    /// Обрабатывает материалы перед выдачей на асинхронном курсе
    /// </summary>
    public class PageTrimmer
    {


        /// <summary>
        /// Lock object and flag for a double-checked, one-time license setup shared by all
        /// instances.
        /// </summary>
        private static object _syncLoadLicense = new object();
        private static bool _licenseLoaded = false;

        /// <summary>
        /// Убирает 1, 2 и последнюю страницы для doc файла
        /// </summary>
        /// <param name="fullName">полный путь к файлу</param>
        /// <returns></returns>

        public MemoryStream TrimWordPages(string fullName)
        {
            CheckAsposeLicense();

            MemoryStream stream = new MemoryStream();
            Document document = new Document(fullName);
            LayoutCollector lc = new LayoutCollector(document);
            List<Paragraph> resultNodes = new List<Paragraph>();
            List<Run> runs = new List<Run>();
            List<Run> removeRuns = new List<Run>();

            // In a one-page or two-page document the last page number repeats 1 or 2, so the same
            // page is scanned twice and its paragraphs can be collected twice.
            int[] pages = new int[] { 1, 2, document.PageCount };
            foreach (int page in pages)
            {
                List<Run> _removeRuns;
                List<Run> _runs;
                // Each call scans the document's paragraphs from the start.
                resultNodes.AddRange(GetParagraphsByPage(page, pages, document, lc, out _runs, out _removeRuns));
                runs.AddRange(_runs);
                removeRuns.AddRange(_removeRuns);
            }

            //удаляем лишние параграфы

            foreach (Paragraph p in resultNodes)
            {
                // A paragraph that was already removed, for example one collected twice, has no
                // parent and is skipped.
                if (p.ParentNode != null)
                    p.Remove();
            }


            //удаляем лишние run's
            foreach (Run r in removeRuns)
                r.Remove();

            //режим на случай обработки документов, содержащих страницы, содержание которых на начальных/конечных страницах было уничтожено искусственно очисткой или др. эф-фектами.
            int nIndex;
            // Each cross-page run keeps only the text after its last page break. Example:
            // "abc\fdef" becomes "\fdef" through Substring and then "def" through Replace.
            foreach (Run r in runs)
            {
                nIndex = r.Text.LastIndexOf(ControlChar.PageBreak);
                r.Text = r.Text.Substring(nIndex, r.Text.Length - nIndex).Replace(ControlChar.PageBreak, string.Empty);
            }



            // Fields such as page numbers are recomputed after the removals.
            document.UpdateFields();
            document.Save(stream, SaveFormat.Doc);
            return (stream);
        }

        /// <summary>
        /// Убирает 1, 2 и последнюю страницу для pdf файла
        /// </summary>
        /// <param name="fullName">полный путь к файлу</param>
        /// <returns></returns>        
        public MemoryStream TrimPdfPages(string fullName)
        {
            CheckAsposeLicense();

            MemoryStream stream = new MemoryStream();
            using (FileStream fstream = new FileStream(fullName, FileMode.Open))
            {
                Aspose.Pdf.Document document = new Aspose.Pdf.Document(fstream);
                // Page numbers are 1-based, so Pages.Count is the last page.
                int[] pagesToDelete = new int[] { 1, 2, document.Pages.Count };

                // Create PdfFileEditor object
                PdfFileEditor editor = new PdfFileEditor();
                // Delete pages and save resultant file
                editor.Delete(fstream, pagesToDelete, stream);
            }
            return stream;
        }

        private void CheckAsposeLicense()
        {
            if (!_licenseLoaded)
            {
                lock (_syncLoadLicense)
                {
                    if (!_licenseLoaded)
                    {
                        // The Words license is loaded by file name; the shared PDF license stream
                        // is rewound first so that it is read from its start.
                        new Aspose.Words.License().SetLicense("Aspose.Words.lic");
                        LicenseHelper.LStream.Position = 0;
                        new Aspose.Pdf.License().SetLicense(LicenseHelper.LStream);
                        // The flag is set last, so if either SetLicense call throws, the next call
                        // tries again.
                        _licenseLoaded = true;
                    }

                }
            }
        }

        private List<Paragraph> GetParagraphsByPage(int page, int[] pageNums, Document document, LayoutCollector lc, out List<Run> crossPageRuns, out List<Run> removeRuns)
        {
            List<Paragraph> paragraphsByPage = new List<Paragraph>();
            crossPageRuns = new List<Run>();
            removeRuns = new List<Run>();

            // Every paragraph in the document, nested ones included, is taken in document order,
            // which the early exit at the bottom relies on.
            NodeCollection nodes = document.GetChildNodes(NodeType.Paragraph, true);
            foreach (Paragraph paragraph in nodes)
            {
                int parPageIndex = -1;
                try
                {
                    parPageIndex = lc.GetStartPageIndex(paragraph);
                }
                catch (InvalidOperationException e)
                {
                    // проверка "хитрого" бага 
                    if (e.Message.Contains("Stack empty"))
                    {
                        // Paragraphs whose layout lookup fails with "Stack empty" are skipped; any
                        // other InvalidOperationException is swallowed and leaves the page index
                        // at -1.
                        continue;
                    }
                }
                // A paragraph is chosen if it starts on this page, or if it ends a section and
                // starts on any of the target pages.
                if (parPageIndex == page || (paragraph.IsEndOfSection && pageNums.Contains(parPageIndex)))
                {
                    // загружен "прочий" параграф или конец секции - проверяем, не "переполз" ли он на один из запрещённых к выдаче листов
                    int endpageindex = lc.GetEndPageIndex(paragraph);
                    // Example: a paragraph starting on page 2 and ending on kept page 3 is trimmed
                    // run by run instead of being removed whole.
                    if (endpageindex > page && !pageNums.Contains(endpageindex))
                    {
                        int indexer = -1;
                        // Runs are walked from the end: the last run holding a page break becomes
                        // the cross-page run, and the runs before it, which sit on the dropped
                        // page, are queued for removal.
                        for (int i = paragraph.Runs.Count - 1; i >= 0; i--)
                        {
                            var run = paragraph.Runs[i];
                            if (indexer == -1 && run.Text.Contains(ControlChar.PageBreak))
                            {
                                // наткнулись на разрыв страниц (crossPageRun) и все последующие фрагменты строки - удалить полностью
                                indexer = i;
                                crossPageRuns.Add(run);
                            }
                            else
                                if (i < indexer)
                                {
                                    removeRuns.Add(run);
                                }
                        }
                    }
                    else
                    {
                        paragraphsByPage.Add(paragraph);
                    }
                }
                // Paragraphs come in page order, so the scan stops once it passes the target page.
                if (parPageIndex > page)
                {
                    // настали следующие страницы
                    break;
                }
            }
            return paragraphsByPage;
        }

    }
}
