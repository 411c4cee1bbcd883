/*
 * Contract that turns HTML into image info within a maximum width and height at a zoom, and maps
 * an MD5 string to a file name.
 */
namespace Campus.Learning.UniversalPlayer.HtmlToImage
{
    public interface IHtmlToImageConverter
    {
        ImageInfo ConvertHtmlToImage(string html, int maxWidth, int maxHeight, int id, float zoom, string imageFilePath = null);
        string GetFileName(string md5);
    }
}
