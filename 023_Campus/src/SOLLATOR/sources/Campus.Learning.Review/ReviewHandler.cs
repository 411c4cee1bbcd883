/*
 * Serves HTTP requests for a creative-work review screen and returns files, redirects or JSON,
 * depending on the "action" query value and a study session identified by "session_id". The find
 * action builds the list of works for the session and stores it twice: in study session state
 * slots and in the ASP.NET session under a key derived from the session id. The list holds the
 * student's own works plus reference files picked at random and registered in the Work table. The
 * creative_work, resource and initialize actions read that ASP.NET session list and address works
 * by their index in it, so find (or initializeself) must run first in the same ASP.NET session.
 * The update and updateself actions serialize a posted rating to JSON, store it in a study session
 * state slot and save the session.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Web;
using System.Web.SessionState;
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.DataManage;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.Utils.Settings;
using Campus.Catalog.Converter.Common.Data;
using Campus.Catalog.Converter.Common.PipeLine;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.Learning.Common.TableLoaders;
using Campus.Learning.Web.Controls;


namespace Campus.Learning.Review
{
	/// <summary>
	/// Обработчик запросов на получение данных результатов тестирования в формате JSON
	/// </summary>
	public class ReviewHandler : IHttpHandler, IRequiresSessionState
	{
		/// <summary>
		/// Actions are matched with == on the raw query value, which is an ordinal, case-sensitive
		/// comparison, so "Find" does not match and the request falls through to status 400.
		/// </summary>
		private static readonly string CREATIVE_WORK_ACTION = "creative_work";
		private static readonly string CREATIVE_WORK_RESOURCE_ACTION = "resource";
		private static readonly string FIND_ACTION = "find";
		private static readonly string INITIALIZE_ACTION = "initialize";
		private static readonly string INITIALIZE_SELF_ACTION = "initializeself";
		private static readonly string UPDATE_ACTION = "update";
		private static readonly string UPDATE_SELF_ACTION = "updateself";
        
		/// <summary>
		/// Query-string keys: the study session GUID, the action name, and the position whose
		/// meaning depends on the action.
		/// </summary>
		private static readonly string SESSIONID_KEY = "session_id";
		private static readonly string ACTION_KEY = "action";
		/// <summary>
		/// For creative_work, resource and update, "pos" is 1-based in the range 1..MAX_WORK_COUNT.
		/// For updateself it is an absolute state slot number.
		/// </summary>
		private static readonly string POSITION_KEY = "pos";


		/// <summary>
		/// Интерфейс обработчика запросов
		/// </summary>
		public IController Controller { get { return (IController)HttpContext.Current.Application["Controller"]; } }

		/// <summary>
		/// БД результатов
		/// </summary>
		private IDataBase ProgressRegister { get { return Controller.Services.GetService<IDbManager>()["dbProgressRegister"]; } }

		/// <summary>
		/// БД Progress Doc
		/// </summary>
		private IDataBase ProgressDoc { get { return Controller.Services.GetService<IDbManager>()["dbProgressDoc"]; } }

		/// <summary>
		/// БД Рецензирования
		/// </summary>
		private IDataBase Reviewing { get { return Controller.Services.GetService<IDbManager>()["dbReviewing"]; } }

		/// <summary>
		/// Экзмпляр возможно повторного использования данного экземпляра обработчика
		/// </summary>
		public bool IsReusable { get { return false; } }


		/// <summary>
		/// Метод обработки запросов
		/// </summary>
		/// <param name="context">Контекст доступа к запросу и ответу</param>
		public void ProcessRequest(HttpContext context)
		{
			// Every action needs the study session, so identification runs before the action is
			// read.
			Guid id;
			// The Guid constructor throws when the value is missing (null) or malformed. Both
			// cases are caught here and answered with 403.
			try
			{
				// считываем идентификатор сессии комбата - если не удается, то выходим с ошибкой протокола HTTP
				id = new Guid(context.Request.QueryString[SESSIONID_KEY]);
			}
			catch
			{
				Trace.TraceError("запрос к хэндлеру без указания идентификатора сессии комбата");
				context.Response.StatusCode = 403;
				return;
			}


            // считываем сессию комбата - если сессия отсутствует, то выходим с ошибкой протокола HTTP
            IStudySession studySession = Controller.Services.GetService<IStudySessionLoader>().GetStudySession(id);
            // A well-formed id with no stored session is also rejected with 403 before any action
            // runs.
            if (studySession == null)
            {
                Trace.TraceError("запрос к хэндлеру с несуществующей сессией комбата {0}", id);
                context.Response.StatusCode = 403;
                return;
            }

			// формируем ключ для хранения идентификаторов творческих работ
			string wkey = ReviewControl.GetWorkIdKey(studySession.StudySessionID);
            
            
            // читаем действие из строки запроса и выполняем его
            string action = context.Request.QueryString[ACTION_KEY];


            // Sends the work at a 1-based position of the list that find stored in the ASP.NET
            // session.
            if (action == CREATIVE_WORK_ACTION)
            {
                // запрос на выгрузку файла с творческой работой
                #region загрузка файла творческой работы

				// получаем позицию творческой работы, если не получается, - выходим с кодом ошибки
				int pos;
				// A missing or non-numeric "pos" fails TryParse and gets 403.
				if (!int.TryParse(context.Request.QueryString[POSITION_KEY], out pos))
				{
					Trace.TraceError("в запросе для получения творческой работы неуказан номер позиции");
					context.Response.StatusCode = 403;
					
					// завершаем
					return;
				}

				// The upper bound is MAX_WORK_COUNT, not the stored list's length. A valid pos
				// beyond the list length throws IndexOutOfRangeException inside the try below,
				// which ends in 404. For example, pos 1 maps to index 0.
				if (pos <= 0 || pos > ReviewControl.MAX_WORK_COUNT)
				{
					Trace.TraceError("в запросе для получения творческой работы указан неверный номер позиции");
					context.Response.StatusCode = 403;

					// завершаем
					return;
				}


                // A null session list, from find never having run, makes the indexing below throw,
                // and the catch turns that into 404.
                try
                {
					// получаем массив заранее подготовленных эталонов и экземпляров нарушений
					Guid[] empty = (Guid[])HttpContext.Current.Session[wkey];

					// получаем идентификатор творческой работы
					Guid cwid = empty[pos - 1];

					// отсортированный список всех творческих работ типа нарушение из сессии комбата
					var workDelict = (Reviewing.ExecuteTable(string.Format("select WorkID, Url from dbReviewing..Work (nolock) where WorkID in ({0}) and IsEtalonDelict = 1 ", string.Format("'{0}'", cwid)))
						.Select().Select(row => new { WorkId = (Guid)row["WorkID"], Url = (string)row["Url"] })).OrderBy(x => x.WorkId.ToString());
					// Both queries filter on the single cwid, so each dictionary ends up with zero
					// or one entry. Together they decide whether cwid is a registered reference
					// file flagged IsEtalonDelict or IsEtalonValid, or a student work.
					var dcWorkDelicts = workDelict.ToDictionary(x => x.WorkId, x => x);

					// отсортированный список всех работ типа эталон из сессии комбата
					var workEtalon = (Reviewing.ExecuteTable(string.Format("select WorkID, Url from dbReviewing..Work (nolock) where WorkID in ({0}) and IsEtalonValid = 1 ", string.Format("'{0}'", cwid)))
						.Select().Select(row => new { WorkId = (Guid)row["WorkID"], Url = (string)row["Url"] })).OrderBy(x => x.WorkId.ToString());
					// A violation-flagged file is checked first. A student work is loaded through
					// CreativeWorkLoader instead of reading a path.
					var dcWorkEtalons = workEtalon.ToDictionary(x => x.WorkId, x => x);

					// объявляем расположение бинарных данных ответа
					byte[] data;

                	// если текущий идентификатор творческой работы есть в списке эталонов нарушений
                    if (dcWorkDelicts.ContainsKey(cwid))
                    {
						
						// заполняем бинарные данные
						data = File.ReadAllBytes(dcWorkDelicts[cwid].Url);
                		
						

                    }
						// если текущий идентификатор творческой работы есть в списке эталонов
                    else if (dcWorkEtalons.ContainsKey(cwid))
                    {
						
						// заполняем бинарные данные
						data = File.ReadAllBytes(dcWorkEtalons[cwid].Url);
						

                    }
					// в противном случае
                    else
                    {
                        // заполняем бинарные данные
                        data = new CreativeWorkLoader(Controller, cwid).Load();
                    }

                    // задаём правильный тип контента и сообщаем о том что передаём его как вложение
                    context.Response.ContentType = "application/msword";
                    // Every source is sent with the same MIME type and the attachment name
                    // work.doc, whatever the file's real extension.
                    context.Response.AppendHeader("Content-Disposition", "attachment; filename=work.doc");
                    
                    // отсылаем сам файл
                    context.Response.BinaryWrite(data);
                    // Flush pushes headers and body to the client. Nothing else is written for
                    // this action.
                    context.Response.Flush();
                }
                catch (Exception e)
                {
                    // Any failure, including a missing session list, a bad index, a missing file
                    // or a loader error, is reported as 404 and only the message is traced.
                    Trace.TraceError("ошибка загрузки творческой работы для рецензии: {0}", e.Message);

                    // отсылаем заполненные данные и код ошибки сервера
                    context.Response.StatusCode = 404;
                }
	

                #endregion
            }
            else if (action == CREATIVE_WORK_RESOURCE_ACTION)
			{
				// запрос на выгрузку учебного материал для творческой работы

				#region загрузка учебного материал для творческой работы

				// получаем позицию творческой работы, если не получается, - выходим с кодом ошибки
				int pos;
				// Same position validation as creative_work, with the same 403 answers.
				if (!int.TryParse(context.Request.QueryString[POSITION_KEY], out pos))
				{
					Trace.TraceError("в запросе для получения учебного материала для творческой работы неуказан номер позиции");
					context.Response.StatusCode = 403;

					// завершаем
					return;
				}

				// The bound is MAX_WORK_COUNT again. Positions past the stored list's length fail
				// inside the try and end in 404.
				if (pos <= 0 || pos > ReviewControl.MAX_WORK_COUNT)
				{
					Trace.TraceError("в запросе для получения учебного материала для творческой работы указан неверный номер позиции");
					context.Response.StatusCode = 403;

					// завершаем
					return;
				}


				// If the procedure returns no rows, or the row yields neither a document nor a
				// link, nothing is written and the client gets an empty 200 response.
				try
				{

						// This is the same ASP.NET session list that find stored. If find never
						// ran it is null, and the indexing fails to 404.
						Guid[] empty = (Guid[])HttpContext.Current.Session[wkey];

						// получаем идентификатор творческой работы
						Guid cwid = empty[pos - 1];

						// Only the first row of the procedure result is used. Its TPID column
						// takes precedence over UrlLink.
						DataTable table = ProgressDoc.ExecuteTable(string.Format("pr_Get_CreativeWorkResource '{0}' ", cwid));
						if (table.Rows.Count > 0)
						{
							DataRow row = table.Rows[0];

							// объявляем расположение бинарных данных ответа
							byte[] data = null;

							if (!row.IsNull("TPID"))
							{
								// TPID is unboxed straight to int, so the column must hold an int.
								int tpid = (int) row["TPID"];
								// The loader is looked up using a table from the controller cast
								// to TController. A controller of any other type throws
								// InvalidCastException, which ends in 404.
								TTrainingProductLoader loader =
									(TTrainingProductLoader)
									Controller.Services.GetService<IDataLoadersManager>()[
										((TController) Controller).dsProgressRegister.TrainingProduct];
								var trainingProduct = loader.GetItem(tpid) as ITrainingProduct;

								// An unknown TPID raises an exception, which the catch turns into
								// 404.
								if (trainingProduct == null)
								{
									throw new Exception("Продукт не найден. " + tpid);
								}

								// Output folder is the system temp path, then the configured
								// TempDirectoryName, then the TPID. For example, a temp path
								// "C:\Temp", a name "prod" and TPID 42 give C:\Temp\prod\42.
								string path = Path.Combine(
									Path.GetTempPath(),
									Controller.Services.GetService<IConfigSettings>()
										.GetStringItem("GlobalSettings", "TempDirectoryName"));

								path = Path.Combine(path, trainingProduct.TPID.ToString());
								
								// The pipeline is chosen by product kind. When the factory has
								// none for that kind, the loader registered under -1 is used.
								IPipeLine pipeline = null;

								pipeline = Controller.Services.GetService<IAbstractFactory>().GetProductLoader(trainingProduct.TPKindID);
								if (pipeline == null)
								{
									pipeline = Controller.Services.GetService<IAbstractFactory>().GetProductLoader(-1);
								}

								IPipeLine pl = pipeline;
								ITrainingProduct p = trainingProduct;
								// These properties tell the pipeline where to put its output and
								// pass the session's personal-lesson value.
								var properties = new Dictionary<string, object>()
								{
									{"Prefix", "internal"},
									{"ProductResultPath", path},
									{"personalLesson", studySession.PersonalLesson},
								};

								// The pipeline result's ToString() is used as a directory path,
								// searched below, and also stored back as the product's Content.
								string content = pl.GetProduct(p, null, properties).ToString();
								trainingProduct.Content = content;

								// The pattern "*.doc*" matches both .doc and .docx. The first
								// match is sent, named work.doc.
								if (Directory.GetFiles(content, "*.doc*").Length > 0)
								{
									data =
										File.ReadAllBytes(
											Directory.GetFiles(content, "*.doc*").First());
									// задаём правильный тип контента и сообщаем о том что передаём его как вложение
									context.Response.ContentType = "application/msword";
									context.Response.AppendHeader("Content-Disposition", "attachment; filename=work.doc");

									// отсылаем сам файл
									context.Response.BinaryWrite(data);
									context.Response.Flush();
									return;
								}
								else if (Directory.GetFiles(content, "*.pdf*").Length > 0)
								{
									// PDF is only tried when no Word file exists. If neither
									// exists, the branch ends without writing anything.
									data = File.ReadAllBytes(Directory.GetFiles(content, "*.pdf*").First());
									// задаём правильный тип контента и сообщаем о том что передаём его как вложение
									context.Response.ContentType = "application/pdf";
									context.Response.AppendHeader("Content-Disposition", "attachment; filename=work.pdf");

									// отсылаем сам файл
									context.Response.BinaryWrite(data);
									context.Response.Flush();
									return;
								}
								
								
							}
							else if (!row.IsNull("UrlLink"))
							{
								// Redirect with endResponse=false sets the 302 and Location header
								// without aborting the thread, so the explicit return is what
								// stops further processing.
								context.Response.Redirect(row["UrlLink"].ToString(), false);
								return;

							}
							
							

						}

				}
				catch (Exception e)
				{
					// Every failure in this action is traced and answered with 404.
					Trace.TraceError("ошибка загрузки учебного материала для творческой работы для рецензии: {0}", e.Message);
					// отсылаем заполненные данные и код ошибки сервера
					context.Response.StatusCode = 404;
				}
                

				#endregion
			}
			else if (action == FIND_ACTION)
			{
				#region поиск творческой работы
				// Every path of find answers 200 with a JSON object of "ready", "fault" and
				// "message". Client-side state comes from those flags, not from the HTTP status.
				context.Response.ContentType = "application/json";

				// fault stays false when the list already exists, so repeated find calls answer
				// ready:true without rebuilding or reshuffling.
				try
				{
					bool fault = false;
					string message = "";

					// The list is built once per ASP.NET session. A list already placed here by
					// initializeself also suppresses building.
					if (HttpContext.Current.Session[wkey] == null)
					{
						DataTable table = null;

						var settings = Controller.Services.GetService<IConfigSettings>();
						// Both folder settings must be non-empty and point to existing
						// directories, otherwise fault is set with a configuration message.
						var wrkDelictPath = settings.GetStringItem("GlobalSettings", "DelictWorkPath");
						var wrkEtalonPath = settings.GetStringItem("GlobalSettings", "EtalonWorkPath");

						if (!string.IsNullOrEmpty(wrkDelictPath) && Directory.Exists(wrkDelictPath) &&
						    !string.IsNullOrEmpty(wrkEtalonPath) && Directory.Exists(wrkEtalonPath))
						{
							DirectoryInfo delictRootPath = new DirectoryInfo(wrkDelictPath);
							// The subfolder is the first whose name contains the lesson subkind in
							// brackets. For example, subkind 7 matches a folder named "Works [7]".
							DirectoryInfo delictPath =
								delictRootPath.GetDirectories().FirstOrDefault(x => x.Name.Contains(string.Format("[{0}]", studySession.LessonSubKindID)));


							DirectoryInfo etalonRootPath = new DirectoryInfo(wrkEtalonPath);
							DirectoryInfo etalonPath =
								etalonRootPath.GetDirectories().FirstOrDefault(x => x.Name.Contains(string.Format("[{0}]", studySession.LessonSubKindID)));

							// Both subfolders must be found. If either is missing, the lesson
							// cannot proceed and a fault message is returned.
							if (delictPath != null && delictPath.Exists && etalonPath != null && etalonPath.Exists)
							{
								// объявляем список полученных идентификаторов
								List<Guid> empty = new List<Guid>();

								
								// The student's own works for this contract and lesson, sorted by
								// their string form.
								table = ProgressRegister.ExecuteTable(string.Format("exec spGetCreativeWorkForReview @StudyContractID = {0}, @LessonID = {1} ", studySession.StudyContractID, studySession.LessonID));
								if (table != null && table.Rows.Count > 0)
								{
								
									empty = (table.Select().Select(row => (Guid)row["CreativeWorkID"])).OrderBy(x => x.ToString()).ToList();
									
								}

								// More reference files are drawn when the student has fewer works.
								// With 0, 1 or 2 student works the list totals 5 (0+3+2, 1+2+2,
								// 2+2+1). With 3 or more, one of each is added. Take returns fewer
								// when a folder holds fewer files.
								int delictWorkCount = 1;
								int etalonWorkCount = 1;

								if (empty.Count == 0)
								{
									delictWorkCount = 3;
									etalonWorkCount = 2;
								}
								else if (empty.Count == 1)
								{
									delictWorkCount = 2;
									etalonWorkCount = 2;
								}
								else if (empty.Count == 2)
								{
									delictWorkCount = 2;
									etalonWorkCount = 1;
								}
								else
								{
									delictWorkCount = 1;
									etalonWorkCount = 1;
								}

								// Ordering by fresh GUIDs shuffles the files, so Take picks a
								// random sample without repeats.
								var workByDelict = delictPath.GetFiles().OrderBy(x => Guid.NewGuid()).Take(delictWorkCount);
								var workByEtalon = etalonPath.GetFiles().OrderBy(x => Guid.NewGuid()).Take(etalonWorkCount);


								foreach (var delictFileInfo in workByDelict)
								{
									// Doubling single quotes keeps a path containing an apostrophe
									// from ending the N'...' literal in the batch below.
									var path = delictFileInfo.FullName.Replace("'", "''");
									// The batch reuses the Work row that has the same Url and an
									// all-zero MarkID, or inserts one flagged IsEtalonDelict. The
									// same file therefore keeps one WorkID across sessions, and
									// the batch selects that id as its scalar result.
									string query = string.Format(@"
declare @WorkID uniqueidentifier,
        @Url nvarchar(1024) = N'{0}',
        @MarkID uniqueidentifier = '{1}'

select top 1 @WorkID = WorkID from Work (nolock) where Url = @Url and MarkID = @MarkID
if @WorkID is null
begin
    set @WorkID = newid();
    insert Work (WorkID,Url,MarkID,IsEtalonDelict) values (@WorkID,@Url,@MarkID,1);
end

select @WorkID;

", path, Guid.Empty);
									// The scalar is unboxed to Guid. A null or non-GUID result
									// throws, and the outer catch answers ready:false.
									empty.Add((Guid)Reviewing.ExecuteScalar(query));

								}

								// Same registration as above, but new rows are flagged
								// IsEtalonValid instead.
								foreach (var etalonFileInfo in workByEtalon)
								{
									var path = etalonFileInfo.FullName.Replace("'", "''");

									string query = string.Format(@"
declare @WorkID uniqueidentifier,
        @Url nvarchar(1024) = N'{0}',
        @MarkID uniqueidentifier = '{1}'

select top 1 @WorkID = WorkID from Work (nolock) where Url = @Url and MarkID = @MarkID
if @WorkID is null
begin
    set @WorkID = newid();
    insert Work (WorkID,Url,MarkID,IsEtalonValid) values (@WorkID,@Url,@MarkID,1);
end

select @WorkID;

", path, Guid.Empty);
									empty.Add((Guid)Reviewing.ExecuteScalar(query));

								}

								// отсортировать массив творческих работ, чтобы их порядок для данной сессии рецензии не изменился
								empty = empty.OrderBy(x => x.ToString()).ToList();

								// After sorting, each id goes to consecutive state slots starting
								// at WORKID_START_POSITION. The post-increment in the lambda
								// advances pos per id, so five ids fill the start slot through
								// start+4.
								int pos = ReviewControl.WORKID_START_POSITION;
								empty.ForEach(cwid =>
								{
									studySession.SetState(pos++, cwid.ToByteArray());
								});
								

								// сохраняем состояние сессии
								Controller.Services.GetService<IStudySessionLoader>().SaveSession(studySession);

								// сохраняем массив идентификаторов для тем вопросов
								HttpContext.Current.Session[wkey] = empty.ToArray();
							}
							else
							{
								// The subkind folder is missing in at least one root. The message
								// explains that the lesson cannot be taken.
								fault = true;
								message = "Некорректные настройки в web.config. Отсутствует директория для данного подвида занятий. Прохождение занятия невозможно.";
							}
						}
						else
						{
							// At least one configured root folder is empty or missing.
							fault = true;
							message = "Некорректные настройки в web.config. Прохождение занятия невозможно.";
						}


					}

					// A fault means the list was not built. The client is told the lesson can't
					// proceed, with a default text used when message is empty.
					if (fault)
					{
						// ready:false with fault:true marks a configuration problem, as opposed to
						// the exception case below.
						context.Response.Write("{ \"ready\": false, \"fault\": true, \"message\": \"" + (string.IsNullOrEmpty(message) ? "Для данного занятия не найдены творческие работы. Прохождение занятия невозможно." : message) + "\" }");
					}
					else
					{
						context.Response.Write("{ \"ready\": true, \"fault\": false, \"message\": \"\" }");
					}
				}
				catch (Exception e)
				{
					// An exception answers ready:false with fault:false and a generic message. The
					// status stays 200, and only the exception message is traced.
					context.Response.Write("{ \"ready\": false, \"fault\": false, \"message\": \"ошибка поиска творческой работы для рецензии\" }");
					Trace.TraceError("ошибка поиска творческой работы для рецензии: {0}", e.Message);
				}

				// Flushes whichever JSON body was written.
				context.Response.Flush();
				#endregion
			}
            else if (action == INITIALIZE_ACTION)
            {
                // запрос на загрузку информации для инициализации интерфейса рецензирования

                /// в результате вернётся структура JSON вида:
                /// 
                ///  {
                ///      "theme": [ "тема работы 1", "тема работы 2" ],
                ///      "data" : [ { A1 }, { A2 } ],
                ///      "range" : [ { B1 }, { B2 } ]
                ///  }
                /// где A{n} - состояние рейтинга, B{n} - список допустимых диапазонов рейтинга до текущей позиции рейтинга

                #region предварительная подготовка интерфейса в браузере

                context.Response.ContentType = "application/json";

				// Any exception in building the answer, such as a missing session list, a missing
				// theme or a bad contract id, ends in status 500 with no body.
				try
				{
					// формируем и выполняем действие
					Func<object, string> getJSON = obj =>
					{
						// Serializes any object with DataContractJsonSerializer for its runtime
						// type and returns UTF-8 text. Arrays become JSON arrays.
						byte[] json = null;
						using (MemoryStream m = new MemoryStream())
						{
							DataContractJsonSerializer s = new DataContractJsonSerializer(obj.GetType());
							s.WriteObject(m, obj);
							json = m.ToArray();
						}
						return Encoding.UTF8.GetString(json);
					};


					
					// A null list (find never ran) throws here and ends in 500. The list is
					// re-sorted by string form, so index i matches find's order and its state
					// slots.
					Guid[] empty = (Guid[]) HttpContext.Current.Session[wkey];
					empty =
						empty.OrderBy(x => x.ToString()).ToArray();
					// Builds a comma list of quoted ids for the IN clauses. For example, two ids
					// give "'id1','id2'".
					string emputString = string.Join(",",
						empty.Select(cwid => string.Format("'{0}'", cwid)).ToArray());

					
					// отсортированный список всех творческих работ типа нарушение из сессии комбата
					var workDelict = (Reviewing.ExecuteTable(string.Format("select WorkID, Url from dbReviewing..Work (nolock) where WorkID in ({0}) and IsEtalonDelict = 1 ", emputString))
						.Select().Select(row => new {WorkId = (Guid) row["WorkID"], Url = (string) row["Url"]})).OrderBy(x => x.WorkId.ToString());
					// These dictionaries hold the list's reference works, split by flag.
					// ToDictionary would throw on duplicate WorkIDs.
					var dcWorkDelicts = workDelict.ToDictionary(x => x.WorkId, x => x);

					// отсортированный список всех работ типа эталон из сессии комбата
					var workEtalon = (Reviewing.ExecuteTable(string.Format("select WorkID, Url from dbReviewing..Work (nolock) where WorkID in ({0}) and IsEtalonValid = 1 ", emputString))
						.Select().Select(row => new { WorkId = (Guid)row["WorkID"], Url = (string)row["Url"] })).OrderBy(x => x.WorkId.ToString());
					var dcWorkEtalons = workEtalon.ToDictionary(x => x.WorkId, x => x);


					// формируем список тем и дисциплин работ комбата
					var works = ProgressDoc.ExecuteTable(string.Format("select CreativeWorkID, TermTopicID from vwWorkParams where CreativeWorkID in ({0})", emputString))
						.Select().Select(row => new { WorkId = (Guid)row["CreativeWorkID"], TermTopicId = (int)row["TermTopicID"] })
						.Where(x => !dcWorkDelicts.ContainsKey(x.WorkId) && !dcWorkEtalons.ContainsKey(x.WorkId))
						.OrderBy(x => x.WorkId.ToString());
					// Student works (those not in either reference dictionary) get their theme by
					// one fa_TermTopic query each, collected into a dictionary keyed by work id.
					var workThemes = works.Select(th =>
					{
						string theme = (string)ProgressRegister.ExecuteScalar(string.Format("select Name from fa_TermTopic where TermTopicID = {0}", th.TermTopicId));
						return new { WorkId = th.WorkId, Theme = theme };
					})
					.Aggregate(new Dictionary<Guid, string>(), (sum, n) =>
					{
						sum.Add(n.WorkId, n.Theme);
						return sum;
					});

					// Disciplines also come from one query per student work.
					var workDiscips = works.Select(th =>
					{
						string discip = (string) ProgressDoc.ExecuteScalar(string.Format("select DiscipName from vwCreativeWorkParams where CreativeWorkID = '{0}'", th.WorkId));
						return new { WorkId = th.WorkId, Discip = discip };
					})
					.Aggregate(new Dictionary<Guid, string>(), (sum, n) =>
					{
						sum.Add(n.WorkId, n.Discip);
						return sum;
					});
					
					// включаем в список тем творческие работы типа нарушение и эталон
					foreach (var k in dcWorkDelicts)
					{
						// вычисляем имя темы вопроса
						FileInfo sourceFile = new FileInfo(k.Value.Url);
						// A reference work's theme is its file name without extension, and its
						// discipline is empty. For example, "D:\works\Essay 3.doc" yields "Essay
						// 3".
						string fileName = Path.GetFileNameWithoutExtension(sourceFile.FullName);

						// Add cannot collide here, because student works were filtered to exclude
						// both reference sets.
						workThemes.Add(k.Key, fileName);
						workDiscips.Add(k.Key, "");
					}

					foreach (var k in dcWorkEtalons)
					{
						// вычисляем имя темы вопроса
						FileInfo sourceFile = new FileInfo(k.Value.Url);
						string fileName = Path.GetFileNameWithoutExtension(sourceFile.FullName);

						workThemes.Add(k.Key, fileName);
						workDiscips.Add(k.Key, "");
					}

					// указываем массив тем вопросов
					string[] themes = empty.Select(cwid =>
						{
							// Themes follow the sorted list order. A student work with no
							// vwWorkParams row has no theme and aborts the whole answer with 500.
							string theme;
							if (!workThemes.TryGetValue(cwid, out theme))
								throw new TracedException(string.Format("для творческой работы с идентификатором \"{0}\" невозможно найти тему работы", cwid));
							
							return theme;
						}).ToArray();


					// формируем массив дисциплин
					string[] discips = empty.Select(cwid =>
					{
						// The same rule applies to disciplines: a missing entry aborts the answer.
						string discip;
						if (!workDiscips.TryGetValue(cwid, out discip))
							throw new TracedException(string.Format("для творческой работы с идентификатором \"{0}\" невозможно найти дисциплину", cwid));

						return discip;
					}).ToArray();



					// списки рейтинга по позициям
					int[] resources = new int[empty.Length];

					// если это самостоятельная работа, то получим инфо о доступности учебного материала
					var isSelf = studySession.LessonSubKindID == 150;
					// Only for lesson subkind 150, each position gets 1 when the resource
					// procedure returns a row and 0 otherwise. For other subkinds the array stays
					// all zeros.
					if (isSelf)
					{
						resources = empty.Select(cwid =>
							{
								var table = ProgressDoc.ExecuteTable(string.Format("pr_Get_CreativeWorkResource '{0}' ", cwid));
								return (table.Rows.Count > 0) ? 1 : 0;
							}).ToArray();
					}

                    // вычисляем список позиций разметок до указанной
					Func<int, IEnumerable<int>> numbers = null;
					// Builds the sequence 0..i-1 by recursion. For example, numbers(3) is
					// numbers(2) followed by 2, which gives 0,1,2. Recursion depth equals the list
					// length.
					numbers = (i => {
						                if (i > 0) {
											return new List<int>(numbers(i - 1)).Concat(new int[] { i - 1 });
						                }
										else return new int[0];
									});
	

                    // формируем информацию для каждой позиции рейтинга
					Rating[] data = numbers(empty.Length).Select(i =>
						{
							// Position i reads slot RATING_START_POSITION + i. An empty slot
							// yields a default Rating, so unrated positions still appear in
							// "data".
							Rating rt = new Rating();

							byte[] bytes = studySession.GetState(ReviewControl.RATING_START_POSITION + i);
							if (bytes.Length > 0)
							{
                                // читаем данные из позиции состояния
								using (MemoryStream ms = new MemoryStream())
								{
									// The stream is rewound after writing so ReadObject starts
									// from the first byte.
									ms.Write(bytes, 0, bytes.Length);
									ms.Position = 0;

									DataContractJsonSerializer js = new DataContractJsonSerializer(typeof(Rating));
									rt = (Rating) js.ReadObject(ms);
								}
							}

							return rt;
						}).ToArray();

					var evaluator = new Evaluator(Controller);
					string defaultRangeJson = "";

					// delictCount counts student works, despite its name. When there is at least
					// one, the first student work's ranges become a default range shared by
					// reference works.
					int delictCount = empty.Count(x => !dcWorkDelicts.ContainsKey(x) && !dcWorkEtalons.ContainsKey(x));
					if (delictCount > 0)
					{
						var minMax =
							evaluator.GetWorkRanges(empty.First(x => !dcWorkDelicts.ContainsKey(x) && !dcWorkEtalons.ContainsKey(x)), -1, false, false, false);
						defaultRangeJson = getJSON(minMax.Select(r => new MarkRange()
						{
							MinValue = r.Value.Minimum,
							MaxValue = r.Value.Maximum,
							Mark = r.Key
						}).ToArray());
					}

                    // формируем список диапазонов оценок для каждой позиции
					string range = string.Join(",", empty.Select(cwid =>
						{
							// Reference works reuse the default range when one exists. Otherwise
							// they are evaluated against the contract id with a flag set matching
							// their kind. Student works are always evaluated with -1 and all flags
							// false.
							Dictionary<int, Range<int>> minMax = null;
							if (dcWorkDelicts.ContainsKey(cwid))
							{
								if (!string.IsNullOrEmpty(defaultRangeJson))
									return defaultRangeJson;

								// int.Parse throws when StudyContractID is not numeric, which ends
								// in 500.
								minMax = evaluator.GetWorkRanges(cwid, int.Parse(studySession.StudyContractID), false, true, false);
							}
							else if (dcWorkEtalons.ContainsKey(cwid))
							{
								if (!string.IsNullOrEmpty(defaultRangeJson))
									return defaultRangeJson;

								minMax = evaluator.GetWorkRanges(cwid, int.Parse(studySession.StudyContractID), false, false, true);
							}
							else
							{
								minMax = evaluator.GetWorkRanges(cwid, -1, false, false, false);
							}

							// Each position yields a JSON array of MarkRange objects. These are
							// joined with commas and wrapped in brackets in the answer, so "range"
							// is an array of arrays.
							return getJSON(minMax.Select(r => new MarkRange()
								{
									MinValue = r.Value.Minimum,
									MaxValue = r.Value.Maximum,
									Mark = r.Key
								}).ToArray());
						}).ToArray());

					

                    // формируем ответ для браузера
					string answer = "{ " + string.Format("\"theme\": {0}, \"data\": {1}, \"range\": [{2}], \"discip\": {3}, \"resource\": {4}", getJSON(themes), getJSON(data), range, getJSON(discips), getJSON(resources)) + " }";

					// записываем ответ в браузер
					context.Response.Write(answer);
				}
				catch (Exception e)
				{
					// The error is traced and the client gets 500 with no JSON body.
					Trace.TraceError("при инициализации рецензирования произошла ошибка" + e.Message);
					context.Response.StatusCode = 500;
				}
	
                // Flushes the answer or the error status.
                context.Response.Flush();
                #endregion
            }
            else if (action == INITIALIZE_SELF_ACTION)
            {
                // запрос на загрузку информации для инициализации интерфейса рецензирования самим комбатом

                /// в результате вернётся структура JSON вида:
                /// 
                ///  {
                ///      "theme": [ "тема работы 1", "тема работы 2" ],
                ///      "data" : [ { A1 }, { A2 } ],
                ///      "range" : [ { B1 }, { B2 } ]
                ///  }
                /// где A{n} - состояние рейтинга, B{n} - список допустимых диапазонов рейтинга до текущей позиции рейтинга

                #region предварительная подготовка интерфейса в браузере

                context.Response.ContentType = "application/json";

				// Failures in building the answer end in 500, as in initialize.
				try
				{
					// Same serializer helper as in initialize.
					var getJSON = new Func<object, string>(obj =>
					{
						// формируем и выполняем действие
						byte[] json = null;
						using (MemoryStream m = new MemoryStream())
						{
							DataContractJsonSerializer s = new DataContractJsonSerializer(obj.GetType());
							s.WriteObject(m, obj);
							json = m.ToArray();
						}

						return Encoding.UTF8.GetString(json);
					});

					// With no stored list, the review covers a single item whose id is the study
					// session id itself. Storing that array under wkey also makes a later find in
					// this ASP.NET session skip building its list.
					Guid[] empty = new Guid[] { studySession.StudySessionID };

					if (HttpContext.Current.Session[wkey] != null)
					{
						// An existing list is sorted the same way as in find and initialize.
						empty = (Guid[]) HttpContext.Current.Session[wkey];
						empty =
							empty.OrderBy(x => x.ToString()).ToArray();
					}
					else
					{
						HttpContext.Current.Session[wkey] = empty;
					}

					// указываем массив тем вопросов
					string[] themes = new string[] { "" };
					
					// формируем массив дисциплин - пустышка
					string[] discips = new string[] { "" };

                    // вычисляем список позиций разметок до указанной
	                Func<int, IEnumerable<int>> numbers = null;
					// Same 0..i-1 sequence builder as in initialize.
					numbers = (i => {
						                if (i > 0) {
											return new List<int>(numbers(i - 1)).Concat(new int[] { i - 1 });
						                }
										else return new int[0];
					                });
	
                    // формируем информацию для каждой позиции рейтинга
					Rating[] data = numbers(empty.Length).Select(i =>
						{
							// Ratings come from slots starting at RATING_SELF_START_POSITION,
							// separate from the slots initialize reads.
							Rating rt = new Rating();

							// As in initialize, an empty slot gives a default Rating.
							byte[] bytes = studySession.GetState(ReviewControl.RATING_SELF_START_POSITION + i);
							if (bytes.Length > 0)
							{
                                // читаем данные из позиции состояния
								using (MemoryStream ms = new MemoryStream())
								{
									ms.Write(bytes, 0, bytes.Length);
									ms.Position = 0;

									DataContractJsonSerializer js = new DataContractJsonSerializer(typeof(Rating));
									rt = (Rating) js.ReadObject(ms);
								}
							}

							return rt;
						}).ToArray();

					// Only the first GetWorkRanges flag is true here. The contract id must parse
					// as int or the request ends in 500.
					var evaluator = new Evaluator(Controller);
					string range = string.Join(",", empty.Select(cwid =>
						{
							// Each list entry produces one JSON array of ranges, joined like in
							// initialize.
							Dictionary<int, Range<int>> minMax = evaluator.GetWorkRanges(cwid, int.Parse(studySession.StudyContractID), true, false, false);
							return getJSON(minMax.Select(r => new MarkRange()
								{
									MinValue = r.Value.Minimum,
									MaxValue = r.Value.Maximum,
									Mark = r.Key
								}).ToArray());
						}).ToArray());

					// формируем ответ для браузера
					string answer = "{ " + string.Format("\"theme\": {0}, \"data\": {1}, \"range\": [{2}], \"discip\": {3}", getJSON(themes), getJSON(data), range, getJSON(discips)) + " }";

					// записываем ответ в браузер
					context.Response.Write(answer);
				}
				catch (Exception e)
				{
					// Traces the error and answers 500.
					Trace.TraceError("при инициализации рецензирования произошла ошибка" + e.Message);
					context.Response.StatusCode = 500;
				}
	
                // Flushes the answer or the error status.
                context.Response.Flush();
                #endregion
            }
            else if (action == UPDATE_ACTION)
            {
                // запрос об обновлении данных полей рецензирования

				#region обновление данных полей рецензирования

				// получаем позицию разметки
				int pos;
				// Same position validation as the read actions. A missing or non-numeric value
				// gets 403.
				if (!int.TryParse(context.Request.QueryString[POSITION_KEY], out pos))
				{
					Trace.TraceError("в запросе для получения творческой работы неуказан номер позиции");
					context.Response.StatusCode = 403;

					// завершаем
					return;
				}

				// Here pos is used as the state slot number itself, with no offset added.
				if (pos <= 0 || pos > ReviewControl.MAX_WORK_COUNT)
				{
					Trace.TraceError("в запросе для получения творческой работы указан неверный номер позиции");
					context.Response.StatusCode = 403;

					// завершаем
					return;
				}

				// читаем данные рейтинга
				Rating data = Rating.From(HttpContext.Current.Request.Form);
				// The posted form fields are turned into a Rating and stored as UTF-8 JSON, the
				// form initialize deserializes.
				byte[] json = null;

				// On success no body is written and the status stays 200. Exceptions here are not
				// caught by this handler.
				using (MemoryStream m = new MemoryStream())
				{
					DataContractJsonSerializer s = new DataContractJsonSerializer(typeof(Rating));
					s.WriteObject(m, data);
					json = m.ToArray();
				}

				// сохраняем данные рейтинга
				studySession.SetState(pos, json);

				// записываем данные сессии в БД
				Controller.Services.GetService<IStudySessionLoader>().SaveSession(studySession);

				#endregion
            }
            else if (action == UPDATE_SELF_ACTION)
            {
                // запрос об обновлении данных полей рецензирования комбатом

				#region обновление данных полей рецензирования комбатом

				// получаем позицию разметки
				int pos;
				// A missing or non-numeric value gets 403.
				if (!int.TryParse(context.Request.QueryString[POSITION_KEY], out pos))
				{
					Trace.TraceError("в запросе для получения творческой работы неуказан номер позиции");
					context.Response.StatusCode = 403;

					// завершаем
					return;
				}

				// pos is an absolute slot. It must lie in RATING_SELF_START_POSITION ..
				// RATING_SELF_START_POSITION + MAX_WORK_COUNT - 1. For example, a start of 100
				// with a count of 10 would allow 100..109.
				if (pos < ReviewControl.RATING_SELF_START_POSITION || pos > ReviewControl.RATING_SELF_START_POSITION + ReviewControl.MAX_WORK_COUNT - 1)
				{
					Trace.TraceError("в запросе для получения творческой работы указан неверный номер позиции");
					context.Response.StatusCode = 403;

					// завершаем
					return;
				}

				// читаем данные рейтинга
				Rating data = Rating.From(HttpContext.Current.Request.Form);
				// The rating is serialized the same way as in update and stored at slot pos.
				byte[] json = null;

				// Same as update, no body is written on success.
				using (MemoryStream m = new MemoryStream())
				{
					DataContractJsonSerializer s = new DataContractJsonSerializer(typeof(Rating));
					s.WriteObject(m, data);
					json = m.ToArray();
				}

				// сохраняем данные рейтинга
				studySession.SetState(pos, json);

				// записываем данные сессии в БД
				Controller.Services.GetService<IStudySessionLoader>().SaveSession(studySession);

				#endregion
            }
            else
            {
                // неверное действие - возвращаем ошибку протокола HTTP
                context.Response.StatusCode = 400;
            }
		}

		/// <summary>
		/// Shape of one mark range in the JSON "range" arrays, filled from an evaluator dictionary
		/// entry: the key becomes the mark, and the range supplies the bounds.
		/// </summary>
		[DataContract]
		public class MarkRange
		{
			/// <summary>
			/// Lower bound of the range, serialized as "minValue".
			/// </summary>
			[DataMember(Name = "minValue")]
			public int MinValue { get; set; }

			/// <summary>
			/// Upper bound of the range, serialized as "maxValue".
			/// </summary>
			[DataMember(Name = "maxValue")]
			public int MaxValue { get; set; }

			/// <summary>
			/// The dictionary key the range belongs to, serialized as "mark".
			/// </summary>
			[DataMember(Name = "mark")]
			public int Mark { get; set; }
		}

	}
}
