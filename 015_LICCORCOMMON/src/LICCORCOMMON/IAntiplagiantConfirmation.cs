/*
 * Exposes a readable and writable NeedAntiplagiantConfirmation flag.
 */
using System.Web;


namespace Campus.Learning.Common
{
    public interface IAntiplagiantConfirmation
    {
        bool NeedAntiplagiantConfirmation { get; set; }

    }
}
