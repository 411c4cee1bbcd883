/*
 * Converts a course XML file into a Word .doc. The conversion applies an XSLT template, saves the
 * result as HTML and has a shared Word automation service reopen and save it. Initialize must run
 * before GetData, because it sets the template path. GetData adds Description and TPCode
 * attributes to the course root, sets TemplateVersion to "2.1" in the pipeline arguments, and
 * returns the temporary directory that holds the .doc file.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Xsl;
using System.IO.Compression;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.Utils;
using Campus.Catalog.Converter.Common;
using Campus.Catalog.Converter.Common.Data;

namespace Campus.Catalog.Converter.Scorm
{
    /// <summary>
    /// Класс для конвертирования Word-файлов с логическими схемами дисциплин
    /// к их стандартному виду
    /// </summary>
    public class TLogicSchemaConverter : AbstractProductConverter
    {
        private string xslTempalateFile;

        /// <summary>
        /// Инициализация Конвертора
        /// </summary>
        public override void Initialize(string InitializeString)
        {
            // InitializeString is taken relative to the application base path; if it is already
            // rooted, Path.Combine returns it unchanged.
            xslTempalateFile = Path.Combine(Controller.ApplicationBasePath, InitializeString);
        }

        /// <summary>
        /// Реализация чтения с последующей конвертацией
        /// </summary>
        public  override object GetData(ITrainingProduct TrainingProduct,  object InData,
 System.Collections.Generic.Dictionary<string, object> PipeLineArguments)
        {
            ParamMissedException.CheckParam(InData, "InData");
            // InData must be a string path. This cast sits outside the try block, so a wrong type
            // fails with an unwrapped InvalidCastException.
            string XslFile = (string)InData;
            if (!File.Exists(XslFile))
                throw new TracedException(rsErrors.FileNotFound, XslFile);

            // A null argument dictionary is allowed and skipped. An existing TemplateVersion entry
            // is overwritten rather than added, which avoids a duplicate-key exception.
            if (PipeLineArguments != null)
            {
                if (PipeLineArguments.ContainsKey("TemplateVersion"))
                    PipeLineArguments["TemplateVersion"] = "2.1";
                else
                    PipeLineArguments.Add("TemplateVersion", "2.1");
            }

            try
            {
                // грузим содержание
                XmlDocument dd = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the input are not
                // fetched.
                dd.XmlResolver = null;
                dd.Load(XslFile);
                // The root element must be named course with no namespace, or the conversion
                // fails.
                XmlNode courseNode = dd.SelectSingleNode("/course");
                if (courseNode == null)
                    throw new TracedException(rsErrors.CourceNodeNotFound, XslFile);

                String sProductDescription = String.Format("Автоматически конвертированный файл логической схемы из '{0}', дата конвертации: {1}", XslFile, DateTime.Now);
                 //заполняем описание
                XmlAttribute xIDAttribute = dd.CreateAttribute("Description");
                xIDAttribute.Value = sProductDescription;
                courseNode.Attributes.Append(xIDAttribute);
                xIDAttribute = dd.CreateAttribute("TPCode");
                xIDAttribute.Value = TrainingProduct.TPCode;
                courseNode.Attributes.Append(xIDAttribute);

                // The Word service is created on first use and reused by later calls through
                // Controller.Services.
                if (!Controller.Services.ContainsService(typeof(TWordApplication)))
                    Controller.Services.RegisterService(typeof(TWordApplication), new TWordApplication());

                TWordApplication tWordApplication = Controller.Services.GetService<TWordApplication>();
                tWordApplication.CheckCurrentThread();
                // делаем преобразования
                XmlDocument dd2 = Transform(xslTempalateFile, dd);

                String tempDir = CreateTempDir();
                string FullFilenameHtml = Path.Combine(tempDir, "product.html");
                // The output takes the input's file stem, so "plan.xml" becomes "plan.doc" next to
                // product.html.
                string FullFilenameDoc = Path.Combine(tempDir, Path.GetFileNameWithoutExtension(XslFile) + ".doc");
                // грузим в темп
                dd2.Save(FullFilenameHtml);
                // convert 
                TWordDoсument doc = tWordApplication.OpenDocument(FullFilenameHtml);
                doc.SaveAs(FullFilenameDoc);
                doc.Close(false);
                // Only the intermediate HTML is removed; the directory and .doc stay for the
                // caller.
                File.Delete(FullFilenameHtml);

                return tempDir;
            }
            catch (System.Exception ex)
            {
                // Every failure in the block is wrapped here, including the TracedException thrown
                // for a missing course node.
                throw new TracedException(rsErrors.LogicSchemaConvertError, ex);
            }           
        }

        private XmlDocument Transform (string xslFileName, XmlDocument doc)
        {
            XslCompiledTransform xct = new XslCompiledTransform();
            xct.Load(xslFileName); 
 
            System.IO.StringReader sr = new System.IO.StringReader(doc.OuterXml); 
            XmlTextReader xtr = new XmlTextReader(sr);
            // Перменные для сохранения результата
            System.IO.StringWriter writer = new System.IO.StringWriter();
            XmlTextWriter xtw = new XmlTextWriter(writer);
            // Трансформируем
            xct.Transform(xtr, xtw);
            XmlDocument docResult = new XmlDocument();
            // The transform output is parsed back into an XmlDocument, so the template must
            // produce well-formed XML, or Load throws.
            sr = new System.IO.StringReader(writer.ToString());
            XmlTextReader xtrResult = new XmlTextReader(sr);
            docResult.Load(xtrResult);
            return docResult;
         }       
    }
}
