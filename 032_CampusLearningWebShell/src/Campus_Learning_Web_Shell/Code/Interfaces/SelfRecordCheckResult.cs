/*
 * The reply of the self-record check service; IsAllowed reads the integer Allowed flag as true for
 * any nonzero value and writes 1 or 0.
 */
namespace Campus.Learning.Web.Shell.Code
{
    public class SelfRecordCheckResult
    {
        public bool IsAllowed
        {
            get
            {
                return (this.Allowed != 0);
            }
            set
            {
                this.Allowed = value ? 1 : 0;
            }
        }

        public int Allowed { get; set; }
        public string HtmlMessage { get; set; }
        public string url { get; set; }
    }
}
