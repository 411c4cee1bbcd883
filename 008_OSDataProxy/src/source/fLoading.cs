using System.Drawing;
using System.Windows.Forms;

namespace SOLMEVIO.WinUI.Forms
{
    /// <summary>
    /// Окно ожидания ("Идет загрузка..."), показывается на время долгой операции.
    /// </summary>
    public class fLoading : Form
    {
        /// <summary>
        /// Показанное окно ожидания (одно на приложение).
        /// </summary>
        private static fLoading current;

        private readonly Label lblText = new Label();

        public fLoading()
        {
            FormBorderStyle = FormBorderStyle.FixedSingle;
            ControlBox = false;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(260, 60);
            lblText.Dock = DockStyle.Fill;
            lblText.TextAlign = ContentAlignment.MiddleCenter;
            Controls.Add(lblText);
        }

        /// <summary>
        /// Показывает окно ожидания с текстом; если окно уже показано, меняет текст.
        /// </summary>
        public static void ShowLoading(string text)
        {
            if (current == null || current.IsDisposed)
            {
                current = new fLoading();
                current.Show();
            }
            current.lblText.Text = text;
            current.Refresh();
        }

        /// <summary>
        /// Закрывает окно ожидания.
        /// </summary>
        public static void HideLoading()
        {
            if (current == null)
                return;
            current.Close();
            current.Dispose();
            current = null;
        }
    }
}
