/*
 * Base contract for pages: session state, error reporting and typed session data.
 */
using System.Web.SessionState;

namespace Campus.Learning.Web
{
    public interface IPage
    {
        HttpSessionState Session { get; }
        void AddErrorMessage(string Message);
        TSessionData SessionData { get; }
    }

}
