/*
 * Binds the LanguageSection configuration type to the shared base section handler.
 */
namespace Campus.Learning.Web.Shell.Code
{
    using Campus.BaseEngine.Utils.Settings;

    public class TLanguagesSectionHandler : TBaseSectionHandler<LanguageSection>
    {
    }
}
