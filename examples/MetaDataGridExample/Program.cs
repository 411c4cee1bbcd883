using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace Campus.Examples.MetaDataGrid
{
    /// <summary>
    /// Пример хоста WinForms для построителей по метаописанию (008): окно с гридом и формой редактирования
    /// представления сущности. С параметром --screenshot файл.png окно снимается в PNG, и программа завершается.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            string screenshot = null;
            if (args.Length == 2 && args[0] == "--screenshot")
            {
                screenshot = Path.GetFullPath(args[1]);
            }
            else if (args.Length != 0)
            {
                Console.Error.WriteLine("Параметры: [--screenshot файл.png]");
                return 2;
            }

            // база данных примера - во временной папке, удаляется при выходе
            string dataFolder = Path.Combine(Path.GetTempPath(), "MetaDataGridExample" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataFolder);
            try
            {
                Application.EnableVisualStyles();
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);
                using (fMetaDataGrid form = new fMetaDataGrid(dataFolder))
                {
                    if (screenshot != null)
                    {
                        form.Shown += (sender, e) => TakeScreenshot(form, screenshot);
                    }
                    Application.Run(form);
                }
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                return 1;
            }
            finally
            {
                Directory.Delete(dataFolder, true);
            }
        }

        /// <summary>
        /// Когда окно отрисовано, снимает его клиентскую часть в PNG и закрывает окно.
        /// </summary>
        private static void TakeScreenshot(Form form, string fileName)
        {
            Timer timer = new Timer();
            timer.Interval = 500;
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                // снимок экрана в границах окна: DrawToBitmap в Mono рисует только фон формы, без дочерних контролов
                Rectangle bounds = form.RectangleToScreen(form.ClientRectangle);
                using (Bitmap bitmap = new Bitmap(bounds.Width, bounds.Height))
                {
                    using (Graphics graphics = Graphics.FromImage(bitmap))
                    {
                        graphics.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
                    }
                    bitmap.Save(fileName, ImageFormat.Png);
                }
                Console.WriteLine("Снимок окна: " + fileName);
                form.Close();
            };
            timer.Start();
        }
    }
}
