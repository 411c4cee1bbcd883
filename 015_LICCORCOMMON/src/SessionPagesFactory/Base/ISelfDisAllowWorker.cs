/*
 * Holds a self-record completion flag together with a redirect URL.
 */
using System.Web;

namespace Campus.Learning.Common
{
    public interface ISelfDisAllowWorker
    {
        bool SelfRecordComplete { get; set; }

        string SelfRecordRedirectUrl { get; set; }

    }
}
