/*
 * Defines the converter-side contracts: converter steps and a manager that chains them, a cleaner
 * that collects paths for later removal, format validation results, file hashing, IDiscipTheme
 * lookups, archive password generation and the product kind record.
 */
using System.Collections.Generic;
using Campus.BaseEngine.Interfaces;
using Campus.Catalog.Converter.Common.Data;
using Campus.Catalog.Converter.Common.PipeLineCommands;

namespace Campus.Catalog.Converter.Common
{
    public enum EValidateResultType
    {
        Warning,
        Error
    }

    /// <summary>
    /// A converter step is configured once through Initialize and then turns the content at
    /// InputPath into OutPutPath; TProductConverterManager hands each step the previous step's
    /// output path.
    /// </summary>
    public interface IProductConverter
    {
        void Initialize(string InitializeString);
        void ConvertProduct(string InputPath, string OutPutPath);
        IController Controller { get; set; }

    }

    /// <summary>
    /// The FTP loaders and the zip and unzip steps register temporary files or directories here
    /// with AddPath, and TFTPUpLoader passes an uploaded local file to DeletePath.
    /// </summary>
    public interface IFilesCleaner
    {
        void AddPath(string path);
        void ClearAll();
        void DeletePath(string s);
    }

    public interface IProductConverterManager
    {
        void AddPipeLineConverter(IProductConverter ProductConverter);
        void ConvertProduct(string InputPath, string OutPutPath);
    }

    public interface IValidateResult
    {
        EValidateResultType type { get; }
        string ValidationText { get; }
        string ValidationSource { get; }
    }

    public interface IProductFormatValidator
    {
        void Vadidate(string InputPath);
        bool HasWarnings { get; }
        bool HasErrors { get; }
        IValidateResult[] ValidationResults { get; }
    }

    public interface IFilesSigner
    {
        Dictionary<string, byte[]> GenerateHash(string DirectoryName);
        bool CheckHash(string fileName, byte[] hash);
    }

    public interface IDiscipThemeCoordinator
    {
        int GetDiscipThemeID(string themeName, ITrainingProduct TrainingProduct);
        string GetCurDiscipName(ITrainingProduct TrainingProduct);
        string GetCurDiscipCode(ITrainingProduct TrainingProduct);
    }

    /// <summary>
    /// TZipConverter and TUnzipConverter both call Generate with the product and the pipeline's
    /// Prefix argument, so the same product and prefix must give the same password for an archive
    /// to be opened again.
    /// </summary>
    public interface IPasswordGenerator
    {
        string Generate(ITrainingProduct TrainingProduct, string Prefix);
    }

    public interface ITPKind
    {
        string Code { get; set; }
        string FName { get; set; }
        int LessonSubkindID { get; set; }
        string Name { get; set; }
        int TPKindID { get; set; }
    }
}
