/*
 * Runs a final-exam lesson on the universal player with an exam-specific question mixer and
 * checker. It also takes an assessor's grade for the menu node whose type is "асессирование". The
 * grade arrives in the posted "mark" form field as Base64 AES-CBC encrypted JSON. Start and
 * AsessingRedirectURK both try to read it: they decrypt it with a key and IV from the
 * GlobalSettings section, check it against the current session and lesson, and store it on that
 * node. Finish scores the lesson and closes the session, and on a failing score sends the weak
 * themes to a planning-events procedure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.DataAccess.Common;
using Campus.BaseEngine.Interfaces;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.Learning.Common.Evaluators;
using Campus.Learning.UniversalPlayer;
using static Campus.Learning.UniversalPlayer.Data.NorlavexUniversal;
using Campus.Learning.UniversalPlayer.TestChecker;
using Campus.Learning.UniversalPlayer.TestMixers;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.EE
{
	/// <summary>
	/// Плеер итоговой аттестации.
	/// </summary>
	public class ExamWorkPlayer : TUniversalPlayer, ISelfDisAllowWorker
	{
		public ExamWorkPlayer(IStudySession StudySession, IController Controller)
			: base(StudySession, Controller)
		{
		}

        public bool SelfRecordComplete { get; set; }

        /// <summary>
        /// Used by AsessingRedirectURK as the start of the redirect, with "&amp;returnPath=..."
        /// appended directly, so it is expected to already carry a query string.
        /// </summary>
        public string SelfRecordRedirectUrl { get; set; }

			
		/// <summary>
		/// Объект, формирующий вопросы для тестирования.
		/// </summary>
		/// <returns>объект, формирующий вопросы для тестирования.</returns>
		protected override ITestMixer CreateMixer()
		{
			return new ExamTestMixer();
		}
	
		public override void Start()
		{
			base.Start();
			// Runs on every start. The guard inside does nothing when no mark was posted or when
			// the node already has a result, so a restart keeps a stored grade.
			TryExtractAsessingMark();
		}

		/// <summary>
		/// Пробует вытащить оценку для первого шага экзамена
		/// </summary>
		void TryExtractAsessingMark()
		{
            // проверка  передавался ли mark
            if (HttpContext.Current.Request.Form["mark"] != null && GetAsNode().IsNodeResultNull())
            {
                string markString = HttpContext.Current.Request.Form["mark"];

                // Starts empty so the error message below can include whatever text was decrypted,
                // even if deserialization fails.
                string json = "";
                //расшифровываем оценку
                try
                {
                    Hashtable ht =
                        Controller.Services.GetService<Campus.BaseEngine.Utils.Settings.IConfigSettings>().GetSection
                            <Hashtable>("GlobalSettings");
                    // A missing setting makes GetBytes receive null and throw, and that is
                    // reported through the wrapper below. The key must be 16, 24 or 32 bytes and
                    // the IV 16 bytes for the default 128-bit block.
                    byte[] key = Encoding.UTF8.GetBytes(ht["exam_cryptKey"] as string);
                    byte[] IV = Encoding.UTF8.GetBytes(ht["exam_cryptVector"] as string);
                    json = DecryptIt(markString, key, IV);
                }
                catch (Exception e)
                {
                    throw new Exception("При получении оценки за асессирование произошла ошибка. ", e);
                }

                try
                {
                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    AsessingMark mark = serializer.Deserialize<AsessingMark>(json);

                    // Both identity checks throw inside the try, so the catch below re-wraps them
                    // with the JSON text attached.
                    if (mark.StudySessionID != StudySession.StudySessionID)
                    {
                        throw new Exception("Переданные данные оценки асессирования не соответствуют занятию");
                    }

                    if (mark.TPLessonID != StudySession.PersonalLesson.TPLessonID)
                    {
                        throw new Exception("Переданные данные оценки асессирования не соответствуют занятию");
                    }

                    MenuNodeRow selfNode = GetAsNode();
                    selfNode.NodeResult = mark.Mark;
                    selfNode.IsAnswered = true;
                    // The grade is saved before a possible Finish. Finish reloads the table from
                    // the database, so the saved value is what the checker sees.
                    _dataProvider.Update(_dsUniversal.MenuNode);

                    //Если асессор не пропустил экзамена, то завершаем
                    if (mark.Mark == 0)
                    {
                        Finish();
                    }
                }
                catch (Exception e)
                {
                    throw new Exception("Ошибка при распаковке json: " + json, e);
                }
            }
		}

        /// <summary>
        /// Base64-decodes and AES-CBC decrypts with zero padding, so the plaintext may end in NUL
        /// characters. The regex cuts everything after the last '}', for example "{...}\0\0\0"
        /// becomes "{...}". Text without any '}' is returned unchanged.
        /// </summary>
        public static string DecryptIt(string s, byte[] key, byte[] IV)
        {
            string retVal;
            var rij = new RijndaelManaged();
            rij.Mode = CipherMode.CBC;
            rij.Padding = PaddingMode.Zeros;
            using (var msDecrypt = new MemoryStream(Convert.FromBase64String(s)))
            {
                using (var decryptor = rij.CreateDecryptor(key, IV))
                {
                    using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (var srDecrypt = new StreamReader(csDecrypt))
                        {
                            retVal = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }
            rij.Clear();
            return System.Text.RegularExpressions.Regex.Replace(retVal, @"}[^\}]*$", "}");
        }

	    /// <summary>
	    /// Uses the same mode and padding as DecryptIt, so its output decrypts there with the same
	    /// key and IV.
	    /// </summary>
	    public static string EncryptIt(string s, byte[] key, byte[] IV)
	    {
	        String encryptedString;
            RijndaelManaged RMCrypto = new RijndaelManaged();
            RMCrypto.Mode = CipherMode.CBC;
            RMCrypto.Padding = PaddingMode.Zeros;

	        using (MemoryStream memoryStream = new MemoryStream()) {
	            using (ICryptoTransform enc = RMCrypto.CreateEncryptor(key, IV)) {

                    using (CryptoStream csDecrypt = new CryptoStream(memoryStream, enc, CryptoStreamMode.Write))
                    {

                        using (StreamWriter stWrite = new StreamWriter(csDecrypt))
                        {

                            stWrite.Write(s);

                        }
                    }

                    // Read after the CryptoStream is disposed, which flushes the final padded
                    // block into the memory stream.
                    encryptedString = System.Convert.ToBase64String(memoryStream.ToArray());

	                 
	            }
	        }
	        RMCrypto.Clear();
	        return encryptedString;

	    }

        public override IMenuItem[] GetMenuData()
		{
			var allData = _dsUniversal.MenuNode;
			// Shows the children of the first root item rather than the root itself. This throws
			// if there are no roots.
			return allData.RootMenuItems[0].Children;
		}

		
		protected override ITestChecker CreateChecker()
		{
			return new ExamChecker();
		}
		
		/// <summary>
		/// Завершает проигрывание урока, подводит итоги.
		/// </summary>
		public override void Finish()
		{
            // The table is reloaded first so the check uses stored results, including an
            // assessment grade saved by another request.
            this._dataProvider.LoadData((System.Data.DataTable)this._dsUniversal.MenuNode);
            TTestCheckResult btchRes = this.TestChecker.Check(this);
            this._dataProvider.Update((System.Data.DataTable)this._dsUniversal.MenuNode);
            // ProcComplete must be set before GeneratePlanningEvent, which compares it with the
            // pass threshold.
            this.StudySession.ProcComplete = btchRes.ProcComplite;
            this.StudySession.Finish();
			GeneratePlanningEvent();
            this.LearningFinish(new FinishSessionArgs()
            {
                SkipRedirect = this.skipRedirect
            });
            this._onResultReady(btchRes);
		}

		/// <summary>
		/// Генерирует события плана обучения
		/// </summary>
		void GeneratePlanningEvent()
		{
			try
			{
				var minGoodPercent = Controller.Services.GetService<IMarkEvaluator>().GetMinGoodPercent(StudySession);
				
				if(StudySession.ProcComplete >= minGoodPercent)
					return ;

				// Group nodes are left out, so only scored items count toward theme averages.
				var nodes = _dsUniversal.MenuNode.Where(i => i.NodeType != "группа");
				
				// Each menu node is matched to its storage node by NodeID, parsed as a Guid, and
				// then to that node's parent, which acts as the theme. Per theme, missing results
				// count as 0. For example, results 0.5, none and 1 average to 1.5 / 3 = 0.5.
				var themeResults =
					(from node in nodes
					 join source in _dsStorage.Node on node.NodeID equals new Guid(source.NodeID)
					 into ss
					 from sss in ss
					 join root in _dsStorage.Node on sss.ParentNodeID equals root.NodeID
					 select new{node, root})
					 .GroupBy(i => i.root.NodeID)
					 .Select(groupNodes => new
					 {
						 result =
							 groupNodes.Sum(i => i.node.IsNodeResultNull() ? 0 : i.node.NodeResult)/groupNodes.Count(),
						 caption = groupNodes.FirstOrDefault().root.Caption
					 })
					 .ToList();
				
				// The average is multiplied by 100 before comparing with the percent threshold. An
				// average of 0.5 gives 50, which is listed as weak when the threshold is 60.
				var badThemesResults = themeResults.Where(i => i.result*100 < minGoodPercent);
				
				var badThemes = new List<string>();
				
				foreach(var theme in badThemesResults)
				{
					// Captions become HTML list items and are passed to the procedure joined by
					// newlines.
					badThemes.Add("<li>" + theme.caption + "</li>");
				}
				
				
				var dbManager = Controller.Services.GetService<IDbManager>();
				dbManager["dbPlanningEvents"].
				ExecuteNonQuery("exec pr_GenerateExamNotPassedEvent @StudyContractID, @PersonalLessonID, @Themes",
							new TParamInfo("@StudyContractID", StudySession.StudyContractID),
							new TParamInfo("@PersonalLessonID", StudySession.PersonalLesson.PersonalLessonID),
							new TParamInfo("@Themes", String.Join("\n", badThemes.ToArray())));
				
			}
			catch (Exception ex)
			{
				
				// Every failure here, including service lookup and the database call, surfaces as
				// this single exception from Finish.
				throw new Exception("При генерации уведомления о несдаче экзамена произошла ошибка.", ex);
			}
		}
		
		public string AsessingRedirectURK()
		{
			
			// Reading the mark first lets a grade posted with this request stop the redirect
			// below.
			TryExtractAsessingMark();
			
			
			var selfNode = GetAsNode();
			if (selfNode.IsNodeResultNull())
			{
				UriBuilder finishUri = new UriBuilder(System.Web.HttpContext.Current.Request.Url);
				// Forces https and drops the explicit port, so the return path uses the default
				// https port.
				finishUri.Scheme = Uri.UriSchemeHttps;
				finishUri.Port = -1; // this removes the port.
				
				return this.SelfRecordRedirectUrl + "&returnPath=" + HttpUtility.UrlEncode(finishUri.ToString());
			}
			
			// An empty string means the assessment already has a result and no redirect is needed.
			return "";
		}
		
		internal MenuNodeRow GetAsNode()
		{
			// First throws if the lesson has no node of this type, and every caller relies on one
			// existing.
			return _dsUniversal.MenuNode.AsEnumerable().First(i => i.NodeType == "асессирование");
		}

        protected override void FillAdditionalResultInfo(StringBuilder sb)
        {
            // The assessment result is printed as a whole-number percentage.
            sb.AppendLine("<tr><td>Практико-ориентированная часть экзамена</td><td>" + GetAsNode().NodeResult + "%</td></tr>");

            var minGoodPercent = Controller.Services.GetService<IMarkEvaluator>().GetMinGoodPercent(StudySession);

            if (StudySession.ProcComplete < minGoodPercent)
            {
                // The student's name is escaped for a JavaScript string because it is placed
                // inside an inline alert.
                sb.AppendLine("<script>alert('Уважаемый (ая) " + HttpUtility.JavaScriptStringEncode(StudySession.StudyContract.FullName) + @"\n Сообщаем, что Вы получили оценку ""неуд.""."
                              + " Поэтому необходимо повторно пройти занятие. ');</script>");
            }

         }
	}

	/// <summary>
	/// The JSON shape expected inside the encrypted mark. The session and lesson IDs must match the
	/// current session, and Mark is stored as the node result.
	/// </summary>
	public class AsessingMark
	{
        public Guid StudySessionID;
	    public int Mark { get; set; }
		public int TPLessonID{ get; set; }
	}
}
