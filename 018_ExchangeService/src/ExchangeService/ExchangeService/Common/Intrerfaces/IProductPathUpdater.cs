/*
 * Declares reading and writing a path, with the configuration directory as a property.
 */
namespace Campus.Learning.Exchange.Common.Intrerfaces
{
    public interface IProductPathUpdater
    {
        string GetPath();
        void SetPath(string path);
        string ConfigPath { get; set; }        
    }
}
