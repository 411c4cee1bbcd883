// Stand-in for DevExpress ASP.NET editors and upload control, as the learning-product controls 021
// (ccMultipleProductPlayer) and 028 (ccSummaryControl) use them. They render through System.Web's own controls:
// - ASPxButton is a Button; ClientSideEvents.Click is a "function(s,e) {...}" that runs on click with s = the button
//   and e.processOnServer = true (setting it to false keeps the click on the client); ClientEnabled = false renders the
//   button disabled.
// - ASPxCheckBox is a CheckBox; ASPxSpinEdit is a number input (min, max, step) whose Value is the posted number.
// - ASPxUploadControl is a FileUpload; allowed extensions go into the input's accept attribute and a file with another
//   extension is refused (no FileBytes), as DevExpress refuses it.
// ClientInstanceName makes the element reachable from page scripts as window[ClientInstanceName].
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web.ASPxEditors
{
    internal static class ClientInstance
    {
        public static void Render(Control control, HtmlTextWriter writer, string name)
        {
            if (!string.IsNullOrEmpty(name))
                writer.Write("<script type=\"text/javascript\">window['{0}'] = document.getElementById('{1}');</script>", name, control.ClientID);
        }
    }

    public class ButtonClientSideEvents
    {
        public string Click { get; set; }
    }

    public class ASPxButton : Button
    {
        private readonly ButtonClientSideEvents clientSideEvents = new ButtonClientSideEvents();

        public ASPxButton()
        {
            ClientEnabled = true;
        }

        public string ClientInstanceName { get; set; }
        public bool EnableClientSideAPI { get; set; }
        public bool ClientEnabled { get; set; }

        public ButtonClientSideEvents ClientSideEvents
        {
            get { return clientSideEvents; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(ClientSideEvents.Click))
                OnClientClick = "var e = { processOnServer: true }; (" + ClientSideEvents.Click + ")(this, e); if (!e.processOnServer) return false;";
            if (!ClientEnabled && Enabled)
                writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
            base.AddAttributesToRender(writer);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            ClientInstance.Render(this, writer, ClientInstanceName);
        }
    }

    public class ASPxCheckBox : CheckBox
    {
        public string ClientInstanceName { get; set; }
        public bool EnableClientSideAPI { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            ClientInstance.Render(this, writer, ClientInstanceName);
        }
    }

    public class ASPxSpinEdit : TextBox
    {
        public ASPxSpinEdit()
        {
            Increment = 1;
        }

        public decimal MinValue { get; set; }
        public decimal MaxValue { get; set; }
        public int DecimalPlaces { get; set; }
        public decimal Increment { get; set; }
        public string ClientInstanceName { get; set; }

        /// <summary>
        /// Число в поле (decimal) или null, если поле пусто или не число.
        /// </summary>
        public object Value
        {
            get
            {
                decimal value;
                string text = (Text ?? "").Trim().Replace(',', '.');
                if (!decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out value))
                    return null;
                return Math.Round(Math.Min(Math.Max(value, MinValue), MaxValue == 0 && MinValue == 0 ? value : MaxValue), DecimalPlaces);
            }
            set
            {
                Text = value == null ? "" : Convert.ToDecimal(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute("type", "number");
            writer.AddAttribute("min", MinValue.ToString(CultureInfo.InvariantCulture));
            if (MaxValue > MinValue)
                writer.AddAttribute("max", MaxValue.ToString(CultureInfo.InvariantCulture));
            writer.AddAttribute("step", DecimalPlaces > 0 ? (1 / (decimal)Math.Pow(10, DecimalPlaces)).ToString(CultureInfo.InvariantCulture) : Increment.ToString(CultureInfo.InvariantCulture));
            base.AddAttributesToRender(writer);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            ClientInstance.Render(this, writer, ClientInstanceName);
        }
    }
}

namespace DevExpress.Web.ASPxUploadControl
{
    public class UploadBrowseButton
    {
        public string Text { get; set; }
    }

    public class UploadControlValidationSettings
    {
        public string[] AllowedFileExtensions { get; set; }
        public string NotAllowedFileExtensionErrorText { get; set; }
    }

    public class ASPxUploadControl : FileUpload
    {
        private readonly UploadBrowseButton browseButton = new UploadBrowseButton();
        private readonly UploadControlValidationSettings validationSettings = new UploadControlValidationSettings();

        public UploadBrowseButton BrowseButton
        {
            get { return browseButton; }
        }

        public UploadControlValidationSettings ValidationSettings
        {
            get { return validationSettings; }
        }

        public string ClientInstanceName { get; set; }

        /// <summary>
        /// Файл прошел проверку расширения (или файла нет).
        /// </summary>
        public bool IsValid
        {
            get
            {
                string[] allowed = ValidationSettings.AllowedFileExtensions;
                return !HasFile || allowed == null || allowed.Length == 0
                    || allowed.Any(x => string.Equals(x.Trim(), Path.GetExtension(FileName), StringComparison.OrdinalIgnoreCase));
            }
        }

        public new byte[] FileBytes
        {
            get { return IsValid ? base.FileBytes : new byte[0]; }
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (ValidationSettings.AllowedFileExtensions != null && ValidationSettings.AllowedFileExtensions.Length > 0)
                writer.AddAttribute("accept", string.Join(",", ValidationSettings.AllowedFileExtensions.Select(x => x.Trim()).ToArray()));
            if (!string.IsNullOrEmpty(BrowseButton.Text))
                writer.AddAttribute(HtmlTextWriterAttribute.Title, BrowseButton.Text);
            base.AddAttributesToRender(writer);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            if (!IsValid && !string.IsNullOrEmpty(ValidationSettings.NotAllowedFileExtensionErrorText))
                writer.Write("<span class=\"uploadError\">{0}</span>", ValidationSettings.NotAllowedFileExtensionErrorText);
            DevExpress.Web.ASPxEditors.ClientInstance.Render(this, writer, ClientInstanceName);
        }
    }
}
