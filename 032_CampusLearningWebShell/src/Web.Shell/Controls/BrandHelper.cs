/*
 * Exposes a brand flag whose getter always returns false.
 */
namespace Campus.Learning.Web.Shell.Controls
{
    public class BrandHelper
    {
        public static bool UseSYDALORBrand
        {
            get { return false; }
        }
    }
}
