using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace SOLMEVIO.WinUI.Forms
{
    /// <summary>
    /// Окно сообщения об ошибке: текст сообщения и, если есть, подробности исключения.
    /// </summary>
    public class fErrorMessage : Form
    {
        /// <summary>
        /// Создает окно с сообщением и подробностями.
        /// </summary>
        /// <param name="message">Текст сообщения</param>
        /// <param name="details">Подробности (текст исключения), может быть пустым</param>
        public fErrorMessage(string message, string details)
        {
            Text = "Ошибка";
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.Sizable;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(480, string.IsNullOrEmpty(details) ? 110 : 300);

            Label lblMessage = new Label();
            lblMessage.Text = message;
            lblMessage.Dock = DockStyle.Top;
            lblMessage.Height = 60;
            lblMessage.Padding = new Padding(8);

            Button btnOk = new Button();
            btnOk.Text = "OK";
            btnOk.DialogResult = DialogResult.OK;
            Panel pnlButtons = new Panel();
            pnlButtons.Dock = DockStyle.Bottom;
            pnlButtons.Height = 40;
            btnOk.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnOk.Location = new Point(pnlButtons.Width - btnOk.Width - 8, 8);
            pnlButtons.Controls.Add(btnOk);
            AcceptButton = btnOk;

            if (!string.IsNullOrEmpty(details))
            {
                TextBox txtDetails = new TextBox();
                txtDetails.Multiline = true;
                txtDetails.ReadOnly = true;
                txtDetails.ScrollBars = ScrollBars.Both;
                txtDetails.WordWrap = false;
                txtDetails.Dock = DockStyle.Fill;
                txtDetails.Text = details;
                Controls.Add(txtDetails);
            }
            Controls.Add(lblMessage);
            Controls.Add(pnlButtons);
        }

        /// <summary>
        /// Показывает сообщение об ошибке.
        /// </summary>
        public static void ShowErrorMessage(string message)
        {
            ShowErrorMessage(message, null);
        }

        /// <summary>
        /// Показывает сообщение исключения и его подробности.
        /// </summary>
        public static void ShowErrorMessage(Exception exception)
        {
            ShowErrorMessage(exception.Message, exception);
        }

        /// <summary>
        /// Показывает сообщение об ошибке и подробности исключения. Ошибка пишется и в трассировку.
        /// </summary>
        public static void ShowErrorMessage(string message, Exception exception)
        {
            string details = exception == null ? "" : exception.ToString();
            Trace.TraceError(message + (details == "" ? "" : Environment.NewLine + details));
            using (fErrorMessage form = new fErrorMessage(message, details))
            {
                form.ShowDialog();
            }
        }
    }
}
