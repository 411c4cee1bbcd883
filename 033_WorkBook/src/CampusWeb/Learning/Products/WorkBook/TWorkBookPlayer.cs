using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.Utils;
using System.Data;
using Campus.BaseEngine.Utils.Settings;
using Campus.Catalog.Converter.Common;
using System.IO;
using Campus.Learning.Common.TableLoaders;
using Campus.Catalog.Converter.Scorm.Data;

namespace Campus.Learning.WorkBook
{
    public class TWorkBookPlayer : ILearningProductPlayer
    {       
        public IController Controller { get; private set; }
        public TWorkBookPlayer(IStudySession studySession, IController controller)
        {
            if (controller == null) { throw new ArgumentNullException("controller"); }
            if (studySession == null) { throw new ArgumentNullException("studySession"); }
            Controller = controller;    
            StudySession = studySession;    
        }
        private string GetContentPath()
        {
            if (StudySession.StudyContract.IsVUZPartner)
            {
                string path = Path.Combine(StudySession.TrainingProduct.Content.ToString(), "FileOwner_2");
                if (Directory.Exists(path))
                    return path;
            }
            return StudySession.TrainingProduct.Content.ToString();
        }

        private NorlavexScormData _dsStorage;
        private NorlavexScormData dsScormData
        {
            get
            {
                if (_dsStorage == null)
                {
                    _dsStorage = new NorlavexScormData();
                    string fileDataset = Path.Combine(GetContentPath(), "dsStorage.xml");
                    if (!File.Exists(fileDataset))
                        throw new TracedException("Файл '{0}' не найден, вероятно настройка распаковщика данных осталась старой.", fileDataset);
                    _dsStorage.Merge(new NorlavexAccessories());
                    _dsStorage.Merge(new NorlavexAdditionalFiles());
                    _dsStorage.Merge(new NorlavexCombinedTask());
                    _dsStorage.Merge(new NorlavexForm());
                    _dsStorage.Merge(new NorlavexLogicSchema());
                    _dsStorage.Merge(new NorlavexManyFromMany());
                    _dsStorage.Merge(new NorlavexMatchList());
                    _dsStorage.Merge(new NorlavexText());
                    _dsStorage.Merge(new NorlavexTextPair());
                    _dsStorage.Merge(new Campus.Catalog.Converter.SlideLection.Data.NorlavexSlide());
                    foreach (DataTable table in _dsStorage.Tables) if (table.TableName == "AdditionalFile" && table.PrimaryKey.Length == 0) table.PrimaryKey = new DataColumn[] { table.Columns[0] };
                    _dsStorage.ReadXml(fileDataset, XmlReadMode.InferSchema);
                }
                return _dsStorage;
            }
        }

        public IStudySession StudySession { get; private set; }       

        public void Start()
        {
            StudySession.StudySessionStatus = EStudySessionStatus.StartedNow;             
            Controller.Services.GetService<IStudySessionLoader>().SaveSession(StudySession);          
        }
        public void Finish()
        {
            StudySession.ProcComplete = 100;
            LearningFinish();           
        }
                
        public object GetAdditionalData(string AdditionalDataID)
        {
            string file = Path.Combine(GetContentPath(), Regex.Replace(AdditionalDataID.Replace(":", ""), @"(^[^_0-9a-zа-я]*)|(:)|(\.\.)", "", RegexOptions.IgnoreCase));
            if (File.Exists(file))
            {                
                FileInfo fi = new FileInfo(file);
                MemoryStream ms = null;
                PageTrimmer pt = new PageTrimmer();
                var setting = (Controller.Services.GetService<IConfigSettings>().GetStringItem("GlobalSettings", "TrimPages")
                          .Equals("true", StringComparison.InvariantCultureIgnoreCase));
                string[] typelist = Controller.Services.GetService<IConfigSettings>().GetStringItem("GlobalSettings", "TrimExceptTPKindIDs").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                
                List<int> lstND = typelist.Select(x => Int32.Parse(x)).ToList();
                if (setting && fi.Extension.Equals(".doc", StringComparison.InvariantCultureIgnoreCase) && !lstND.Contains(this.StudySession.TrainingProduct.TPKindID))
                {                
                    ms = pt.TrimWordPages(fi.FullName);
                }
                else if (setting && fi.Extension.Equals(".pdf", StringComparison.InvariantCultureIgnoreCase) && !lstND.Contains(this.StudySession.TrainingProduct.TPKindID))
                {
                    ms = pt.TrimPdfPages(fi.FullName);
                }
                else
                    ms = new MemoryStream(File.ReadAllBytes(fi.FullName));
                return new TWebResource { Content = ms.ToArray(), FileName = AdditionalDataID };
            }
            throw new TracedException("Материал рабочего учебника '{0}' не найден.", AdditionalDataID);    
        }
        public void CheckSession()
        {       
        }

        public event EventHandler<FinishSessionArgs> OnLearningFinished;        
        
        public WorkBookModel GetData()
        {
            NorlavexScormData ds = dsScormData;
            WorkBookModel document = new WorkBookModel();
            document.Documents=ds.Node.AsQueryable().Where(n => n.NodeTypeRow.TypeName == "Бинарные данные")
                .Select(n=>new WorkBookDocument
                {
                    Caption=n.Caption,
                    FileName=(string)ds.Tables["AdditionalFile"].Rows.Find(n.NodeID)["FileName"]
                }).ToArray();
            document.Caption = this.StudySession.TrainingProduct.TPKind.Name;
            return document;
        }
        protected void LearningFinish()
        {
            if (OnLearningFinished != null)
                OnLearningFinished(this, null);
        }
        public string GetPassword()
        {
          return  Controller.Services.GetService<IPasswordGenerator>().Generate(StudySession.TrainingProduct,"internal");
           
        }
    }

 
}
