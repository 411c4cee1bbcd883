/*
 * Wraps one task's HTML text, copied from a storage Task row.
 */
using System.Web;

namespace Campus.Learning.Practic
{
    public class PracticTask
    {
        public string Html { get; set; }
    }
}
