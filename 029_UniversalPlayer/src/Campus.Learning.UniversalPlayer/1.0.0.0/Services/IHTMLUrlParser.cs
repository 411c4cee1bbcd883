/*
 * Contract that processes HTML text for a study session at a width, with image conversion on by
 * default, and gives the session's content path.
 */
using Campus.Learning.Common.Data;

namespace Campus.Learning.UniversalPlayer.Services
{
    public interface IHTMLUrlParser
    {
        string ProcessHTMLText(string inHTML, IStudySession session, int width, bool skipImageConvert = false);
        string GetContentPath(IStudySession session);
    }
}
