/*
 * Shows a speech question's stored HTML text and, through GetAdditionalData, either saves an
 * uploaded WAV recording for the node or returns that recording as bytes. Prepare and
 * SetUserAnswer do nothing, and all three scoring methods return zero, so the node's only lasting
 * effect is being marked answered. Both audio actions build the same file path from the configured
 * base directory and the node's MenuNodeID.
 */
using System;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.Utils.Settings;
using System.IO;
using System.Web;

namespace Campus.Learning.UniversalPlayer.Nodes.DummyQuestion
{
    public class TSpeechQuestionController : TBaseQuestionController, IAdditionalDataController
    {
        
        public TSpeechQuestionController(IMenuItem menuItem, Campus.Learning.UniversalPlayer.Bussines.TUniversalDataProvider dataProvider, 
            Campus.Learning.UniversalPlayer.Data.NorlavexUniversal dsUniversal, Campus.Catalog.Converter.Scorm.Data.NorlavexScormData dsScormData, HTMLProcessor htmlProcessor, IUniversalPlayer player)
            : base(menuItem, dataProvider, dsUniversal, dsScormData, htmlProcessor, player)
        {
        }
        public override void Prepare()
        {
            
        }

        public override object GetNodeData()
        {
            // Rows.Find searches by the TextData table's primary key, so a node with no text row
            // yields an empty string instead of an error.
            System.Data.DataRow row = _dsScormData.Tables["TextData"].Rows.Find(_menuItem.NodeID);
            if(row == null)
                return "";
            return _htmlProcessor((string)row["HTMLText"], 0, false);
        }
        public override void SetUserAnswer(object userAnswer)
        {
      
        }
        public override decimal GetMaxResult()
        {
            return 0;
        }
        public override decimal GetUserResult()
        {
            return 0;
        }
        public override decimal CheckQuestion(object userAnswer)
        {
            return 0;
        }

        #region IAdditionalDataController Members

        public object GetAdditionalData(string additionalDataId)
        {
            // The base directory must already exist, and this is checked before either audio
            // action, so a wrong setting fails every request.
            string baseDir = _player.Controller.Services.GetService<IConfigSettings>().GetStringItem("GlobalSettings", "SpeechWavBasePath");
            if (!Directory.Exists(baseDir))
                throw new DirectoryNotFoundException("путь из настройки SpeechWavBasePath  не найден");

            string wavFile;
            if (additionalDataId == "postAudio")
            {
                if(HttpContext.Current.Request.Files.Count == 0)
                    throw new Exception("Не передан файл звука.");
                // Files are spread by the first two and next two digits of the ID, e.g. MenuNodeID
                // 123456 gives baseDir/12/34/123456.wav; an ID shorter than four characters makes
                // Substring throw.
                wavFile = Path.Combine(baseDir,
                        _menuItem.MenuNodeID.ToString().Substring(0, 2), _menuItem.MenuNodeID.ToString().Substring(2, 2), _menuItem.MenuNodeID + ".wav");

                if (!Directory.Exists(Path.GetDirectoryName(wavFile)))
                    Directory.CreateDirectory(Path.GetDirectoryName(wavFile));
                // Only the first uploaded file is stored, always at this same path for the node.
                HttpContext.Current.Request.Files[0].SaveAs(wavFile);
                

                string userAnswer = HttpContext.Current.Request.Form["audio"];

                // The node is marked answered, then the MenuNode table is written back through the
                // data provider so the flag persists.
                MenuItem.IsAnswered = true;
                _dataProvider.Update(_dsUniversal.MenuNode);
                return "";

            }
            else if (additionalDataId == "getAudio")
            {
                wavFile = Path.Combine(baseDir,
                    _menuItem.MenuNodeID.ToString().Substring(0, 2), _menuItem.MenuNodeID.ToString().Substring(2, 2), _menuItem.MenuNodeID + ".wav");
                // Reads the path used by postAudio; if nothing was posted yet, ReadAllBytes
                // throws.
                return File.ReadAllBytes(wavFile);
            }
            // Any other id returns null.
            return null;

        }

        #endregion
    }
}
