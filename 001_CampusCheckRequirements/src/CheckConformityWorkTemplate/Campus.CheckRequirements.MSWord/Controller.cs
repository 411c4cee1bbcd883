/*
 * Checks a student's uploaded work document against a stored work template and builds a one-page
 * report of the results. The package overload of Check verifies the file and the kind of work,
 * then hands the document bytes to the main Check. The main Check parses the document into a tree
 * of parts and resolves the work template ID, either from an existing creative-work row or from
 * the template version written in the document. It then fills a WorkTemplateDS from several SQL
 * queries and runs every requirement through a validator. The static TValidatorsHolder picks each
 * validator by a (part kind, parameter) pair and caches it for every later call. Each result is
 * recorded as a message, and the messages feed the report and, on failure, a comment report.
 */
using System;
using System.Diagnostics;
using System.Data.SqlClient;
using System.Collections;
using System.IO;
using RD=System.Data;
using System.Reflection;
using System.Configuration;
using System.Linq;
using System.Xml;
using System.Linq.Expressions;
using System.Collections.Generic;

using Campus.CheckRequirements.Common;
using Campus.CheckRequirements.Common.DataSets;
using Campus.CheckRequirements.MSWord;

 namespace Campus.CheckRequirements
{
	[Obsolete("Класс устарел, вместо него необходимо использовать CheckRequirementsController")]
	public class Controller
	{
		/// <summary>
		/// Part kind value for the whole document. GetChildren returns the given part itself for
		/// this kind. ValidateAndSave also passes it as the starting number 1 when it collects
		/// parts for requirements checked once per parent.
		/// </summary>
		private const int PartKind_Document = 1;
		/// <summary>
		/// Single validator cache shared by all calls to this class. It is filled lazily by Get and
		/// keyed by TPair.
		/// </summary>
		private static TValidatorsHolder ValidatorsHolder = new TValidatorsHolder();

		/// <summary>
		/// Result of a check: the report texts, the template used, a status and an optional XML
		/// document. Check sets only HTML and WorkTemplateID, so Status keeps its default of
		/// Succeeded.
		/// </summary>
		public struct TResult
		{
			public string[] HTML;
			public int WorkTemplateID;
			public ResultStatus Status;
			public XmlDocument Document;

			public TResult(string[] HTML, int WorkTemplateID, ResultStatus status = ResultStatus.Succeeded, XmlDocument doc = null)
			{
				this.HTML = HTML;
				this.WorkTemplateID = WorkTemplateID;
				Status = status;
				Document = doc;
			}
		}

        /// <summary>
        /// Pairs the common check result with the raw document bytes and the document file name
        /// taken from the submitted package.
        /// </summary>
        public struct TResultSFF
        {
            public TResult ResultCommon;
            public Byte[] WorkFileInByte;
            public String WorkName;

            public TResultSFF(TResult ResultCommon, Byte[] WorkFileInByte, String WorkName)
            {
                this.ResultCommon = ResultCommon;
                this.WorkFileInByte = WorkFileInByte;
                this.WorkName = WorkName;
            }
        }
		/// <summary>
		/// Opens the package with Integrity.Check, passing an empty second argument. The TPKind
		/// stored for the package's template must equal the caller's TPKindID before the main check
		/// runs.
		/// </summary>
		public static TResultSFF Check(string ConnectionString, Guid CurrMarkID, int TPKindID, string FileNameSFF)
		{
      Integrity.Result Result = Integrity.Check(FileNameSFF, string.Empty);
      // GetTPKindID returns 40 whenever its query fails, and that 40 is compared like any other
      // kind.
      if (TPKindID != GetTPKindID(ConnectionString, Result.Description.WorkTemlateID)) 
        throw new InvalidIntegrityException("Виды УПР оценки и присланной работы не совпадают");

      //Extention	Объект Path.GetExtension(String) Функция, возвращающая расширение файла
      return new TResultSFF(Check(ConnectionString, CurrMarkID, TPKindID, Result.Description.CheckDate, Result.Document, Path.GetExtension(Result.Description.DocumentFileName)), Result.Document, Result.Description.DocumentFileName); 
		}

		/// <summary>
		/// Main check, which runs in order: DB version gate, input check, document parse, template
		/// resolution, dataset fill, validation of each requirement, report. Problems surface as
		/// exceptions rather than as a status value.
		/// </summary>
		public static TResult Check(string ConnectionString, Guid CurrMarkID, int TPKindID, DateTime CurrDate, byte[] Document, string Extention)
		{
			// The version text stored in the database must contain this assembly's version string
			// (see IsDllVersionAvailable).
			if (!IsDllVersionAvailable(ConnectionString))
				throw new Exception("В БД данной версии не допускается исполнение ПО текущей версии");

			#region Проеверки на корректность входящих данных
			// A null or zero-length document is rejected before any parsing.
			if (Document == null || Document.Length == 0)
				throw new ApplicationException("Неверное значение параметра с содержимым творческой работы");
			#endregion

			// Read before anything changes. It decides at the end whether a structure that fails
			// the template throws or is simply returned.
			bool IsExistsWorkTemplateID = IsExistsCreativeWork(ConnectionString, CurrMarkID);

			using (TDocProvider DocProvider = new TDocProvider())
			{
				// The provider and the part tree are disposed when these using blocks end, so
				// validation and reporting must finish inside them.
				using (IDocPart RootDocPart = DocProvider.GetDocPartTree(Document, Extention))
				{
					// A root with no child parts is treated as an empty document.
					if (RootDocPart.GetChildren().Length == 0)
						throw new Exception("В документе не обнаружены структурные части, вероятно, он пуст.");

					// A template already tied to this mark's creative work takes precedence. A
					// result of 0 (no row) means the template is derived from the document
					// instead.
					int WorkTemplateID = GetCreativeWorkWorkTemplateID(ConnectionString, CurrMarkID);
          if (WorkTemplateID == 0)
          {
            // The version is read out of the document through the TemplateVersion validator; a
            // missing or non-numeric value throws InvalidVersionTemplateException.
            int TemplateVersion = GetTemplateVersion(RootDocPart);

            // If the document's version is neither the latest ready version nor still within its
            // grace date, the exception carries both versions. The message wording is "дипломной"
            // for TPKind 161 or 162 and "курсовой" for every other kind.
            if (!IsWorkTemplateActual(ConnectionString, RootDocPart, TPKindID, CurrDate, TemplateVersion))
              {
              int ActualVersion = GetWorkTemplateActualVersion(ConnectionString, TPKindID);
              throw new ObsoleteVersionTemplateException(TemplateVersion, ActualVersion,
                  String.Format("Для оформления {0} работы доступна версия № ", new[] { 161, 162 }.Contains(TPKindID) ? "дипломной" : "курсовой") 
                       + ActualVersion + " документа");
            }

            // Yields 0 when no template row exists for this kind and version, which the next check
            // turns into an exception.
            WorkTemplateID = GetWorkTemplateID(ConnectionString, TPKindID, TemplateVersion);
          }

					#region Фильтра для тестов без наличия шаблонов
					// Zero here means neither the creative work nor the document's version led to
					// a template.
					if (WorkTemplateID==0)
					   throw new WrongBaseInfoException("В словаре шаблонов творческих работ отсутствует необходимая информация." + Environment.NewLine + "Нет возможности сформировать рецензию-рейтинг.");
					#endregion
					#region Отображение выбраных параметров сообщения
					// Looks up the lesson subkind name for the mark. The mark ID is searched in
					// both CurrMark and ModMark, and {0} is replaced by CurrMarkID.
					string MessageQuery = @"select lsk.FName 
from 
(
  select CurrMarkID, LessonID
  from dbProgress..CurrMark
  union all
  select ModMarkID, LessonID
  from dbProgress..ModMark
) cm 
inner join dbExtraction..Lesson l on l.LessonID=cm.LessonID 
inner join dbDictionary..edu_LessonSubkind lsk on lsk.LessonSubkindID=l.LessonSubkindID 
where cm.CurrMarkID = '{0}'";
					#endregion
					using (WorkTemplateDS DS = new WorkTemplateDS())
					{
						try
						{
							// BeginInit and EndInit bracket all fills. The finally block still
							// accepts changes and ends init if a fill throws, and the exception
							// then propagates out of Check.
							DS.BeginInit();
							#region Инициализация DataSet
							DS.Clear();
							// FillDataSet runs first because it loads the parts, parameter kinds
							// and requirements that the validation loop below reads.
							FillDataSet(ConnectionString, DS, WorkTemplateID);
							FullService.FillSpecialInfo(DS, (string) ExecuteScalar(ConnectionString, string.Format(MessageQuery, CurrMarkID)));
							// Throws ExtraInfosMissedException when the mark has no matching
							// student or course row. The reports need the first ExtraInfo row.
							FillExtraInfo(ConnectionString, DS, CurrMarkID);
							#endregion
						}
						finally
						{
							DS.AcceptChanges();
							DS.EndInit();
						}

						// Builds a FontID-to-FontName map and hands it to TFontParameter.Init
						// before any requirement is validated. A duplicate FontID would make
						// SortedList.Add throw.
						SortedList SortedFonts = new SortedList();
						foreach (WorkTemplateDS.Font _Font in DS.Fonts.Select())
							SortedFonts.Add(_Font.FontID, _Font.FontName);
						TFontParameter.Init(SortedFonts);

						#region Проверка структуры
						// Requirements run in DocRequirementPosition order, and each appends its
						// messages to DS.Messages. Positions were given as 4, 5, 6 and so on in
						// FillDataSet, following the SQL order.
						foreach (WorkTemplateDS.Requirement _Requirement in DS.Requirements.Select("", "DocRequirementPosition"))
							ValidateAndSave(DS, RootDocPart, _Requirement);
						#endregion

						#region Формирование отчёта
						// The report is built only after every requirement has added its messages.
						string ReportPath = CreateReport(DS, DocProvider, RootDocPart);
						#endregion

						// Only when no creative work existed before this call does any invalid
						// message abort the check, with both the report and the comment report
						// attached. With an existing creative work, a failing document still
						// returns normally.
						if (!IsExistsWorkTemplateID)
							if (DS.Messages.Select("Valid=false").Length > 0)
							{
								string className = "курсовой";
								if (new[] { 161, 162 }.Contains(TPKindID)) className = "дипломной";
								throw new NotCorrespondDocumentException(String.Format("Структура {0} работы не соответствует шаблону",className),
                  new[] {ReportPath, CreateCommentReport(DS)});
							}

						return new TResult(new[] {ReportPath}, WorkTemplateID);
					}
				}
			}
		}

		private static bool IsDllVersionAvailable(string ConnectionString)
		{
			try
			{
				string CurrDBVersion = GetDBVersion(ConnectionString);
				return CurrDBVersion.IndexOf(GetAssembleVersion())>=0;
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Version string that IsDllVersionAvailable looks for inside the database's
		/// CheckRequirements value.
		/// </summary>
		public static string GetAssembleVersion()
		{
			return "1.0.0.9";
		}

		/// <summary>
		/// Reads the CheckRequirements value from dbInfo. If no row exists, ExecuteScalar returns
		/// null and ToString throws. The error is traced as a warning and thrown again.
		/// </summary>
		private static string GetDBVersion(string ConnectionString)
		{
			string SQL = @"select [Value] from dbProgressDoc..dbInfo (nolock) where [Key] = 'CheckRequirements'";

			try
			{
				return ExecuteScalar(ConnectionString, SQL).ToString();
			}
			catch (Exception Exc)
			{
				System.Diagnostics.Trace.WriteLine(Exc.Message, "Warning");
				throw Exc;
			}
		}

		/// <summary>
		/// Finds the TPKind of a creative work through its mark. Any failure, including no row,
		/// falls back to 40.
		/// </summary>
		private static int GetTPKindID(string ConnectionString, Guid CreativeWorkID)
		{
			try
			{
				return (int) ExecuteScalar(ConnectionString, @"select tpk.TPKindID from dbProgressDoc..CreativeWork cw (nolock) join dbProgressDoc..vwTPKind tpk (nolock) on tpk.CurrMarkID=cw.CurrMarkID where cw.CreativeWorkID='" + CreativeWorkID + "'");
			}
			catch { }

			return 40;
		}

		/// <summary>
		/// Finds the TPKind stored on a work template. Any failure, including no row, falls back to
		/// 40.
		/// </summary>
		private static int GetTPKindID(string ConnectionString, int WorkTemplateID)
		{
			try
			{
				return (int)ExecuteScalar(ConnectionString, @"select TPKindID from dbProgressDoc..WorkTemplate (nolock) where WorkTemplateID=" + WorkTemplateID);
			}
			catch
			{ }

			return 40;
		}

		/// <summary>
		/// True when at least one template exists for the kind. Any query failure gives false.
		/// </summary>
		private static bool IsExistsWorkTemplate(string ConnectionString, int TPKindID)
		{
      string sql = @"select count(*) from dbProgressDoc..WorkTemplate (nolock)" +
        "where TPKindID=" + TPKindID;

			try
			{
				return (int)ExecuteScalar(ConnectionString, sql) > 0;
			}
			catch { }
			return false;
		}

		/// <summary>
		/// A document version equal to the latest ready version is accepted at once. Otherwise the
		/// row for TemplateVersion + 1 supplies ActionDateOfPreviousVersion, and the older version
		/// passes only while that date is on or after CurrDate. Example: document version 3 with
		/// actual version 4 reads version 4's date. A missing row or a NULL date gives null through
		/// "as DateTime?", and the method returns false.
		/// </summary>
		private static bool IsWorkTemplateActual(string ConnectionString, IDocPart RootDocPart, int TPKindID, DateTime CurrDate, int TemplateVersion)
		{
			if (GetWorkTemplateActualVersion(ConnectionString, TPKindID) == TemplateVersion)
				return true;

			DateTime? Date = ExecuteScalar(ConnectionString, "select ActionDateOfPreviousVersion from dbProgressDoc..WorkTemplate (nolock) where TPKindID=" + TPKindID.ToString(System.Globalization.CultureInfo.InvariantCulture) + " and Version=" + (TemplateVersion + 1).ToString(System.Globalization.CultureInfo.InvariantCulture)) as DateTime?;
			if (!Date.HasValue) return false;

			return Date.Value >= CurrDate;
		}

		/// <summary>
		/// Highest version among ready templates of the kind. With no ready row, Max returns NULL,
		/// and the int cast of DBNull throws InvalidCastException.
		/// </summary>
		private static int GetWorkTemplateActualVersion(string ConnectionString, int TPKindID)
		{
      string sql = @"select Max(Version) from dbProgressDoc..WorkTemplate (nolock)" +
          " where TPKindID=" + TPKindID + " and Ready = 1";
      int WorkTemplateID = (int)ExecuteScalar(ConnectionString, sql);
      return WorkTemplateID;
		}

		/// <summary>
		/// Turns every parse failure into InvalidVersionTemplateException. A null validator result
		/// makes int.Parse throw ArgumentNullException; text that is not a number or is too large
		/// throws FormatException or OverflowException.
		/// </summary>
		private static int GetTemplateVersion(IDocPart RootDocPart)
		{
			try
			{
				return int.Parse(Validate(RootDocPart, (int)RequirementParameterKindID.TemplateVersion, string.Empty).Result);
			}
			catch (ArgumentNullException) { throw new InvalidVersionTemplateException("Отсутствует информация о версии шаблона"); }
			catch (FormatException) { throw new InvalidVersionTemplateException("Версия шаблона докумена имеет недопустимое значение"); }
			catch (OverflowException) { throw new InvalidVersionTemplateException("Версия шаблона докумена имеет недопустимое значение"); }
		}

		/// <summary>
		/// When no row matches, ExecuteScalar returns null. Unboxing that null throws
		/// NullReferenceException, which is caught here and mapped to 0.
		/// </summary>
		private static int GetWorkTemplateID(string ConnectionString, int TPKindID, int Version)
		{
			try
			{
        string sql = @"select WorkTemplateID
from dbProgressDoc..WorkTemplate (nolock)
where TPKindID=" + TPKindID + " and Version=" + Version;
				int WorkTemplateID = (int)ExecuteScalar(ConnectionString, sql);
				return WorkTemplateID;
			}
			catch (NullReferenceException) { return 0; }
		}

		/// <summary>
		/// True when at least one creative work row refers to the mark.
		/// </summary>
		private static bool IsExistsCreativeWork(string ConnectionString, Guid CurrMarkID)
		{
      string sql = @"select count(*) from dbProgressDoc..CreativeWork (nolock)
        where CurrMarkID='" + CurrMarkID + "'";
      bool exists = (int)ExecuteScalar(ConnectionString, sql)>0;
			return exists;
		}

		/// <summary>
		/// Returns 0 both when no row exists and when unboxing a null result fails.
		/// </summary>
		private static int GetCreativeWorkWorkTemplateID(string ConnectionString, Guid CurrMarkID)
		{
			try
			{
				string sql = @"select WorkTemplateID from dbProgressDoc..CreativeWork (nolock)
          where CurrMarkID='" + CurrMarkID + "'";
				object Result = ExecuteScalar(ConnectionString, sql);

				if (Result == null) return 0;

				return (int)Result;
			}
			catch(NullReferenceException) { return 0; }
		}

		/// <summary>
		/// Opens a fresh connection for every call and disposes it afterwards. The result is the
		/// first column of the first row, or null when the query returns no rows.
		/// </summary>
		private static object ExecuteScalar(string ConnectionString, string SQL)
		{
			using (SqlConnection Connection = new SqlConnection(ConnectionString))
			{
				Connection.Open();
				using (SqlCommand Command = new SqlCommand(SQL, Connection))
					return Command.ExecuteScalar();
			}
		}

		/// <summary>
		/// Wraps text in single quotes and doubles any quote inside, so O'Neil becomes 'O''Neil'.
		/// </summary>
		private static string QuotedStr(string Value)
		{
			return "'" + Value.Replace("'", "''") + "'";
		}

		/// <summary>
		/// One batch returns six result sets, which are read strictly in the order they appear in
		/// the SQL. The order matters because parameter kinds look up data types already loaded,
		/// and requirements look up parts and parameter kinds already loaded. A query added or
		/// moved in the SQL needs the same change in the reading code.
		/// </summary>
		private static void FillDataSet(string ConnectionString, WorkTemplateDS DS, int WorkTemplateID)
		{
			string SQL = @"select DataTypeID, DataTypeName from dbProgressDoc..lst_DataType (nolock) 
        select FontID, FontName from dbProgressDoc..lst_Font (nolock) 
        select DocParametreKindID, DocParametreKindName, DataTypeID, OnceInParent from dbProgressDoc..lst_DocParametreKind (nolock) 
        select DocpartKindID, DocpartKindName from dbProgressDoc..lst_DocpartKind (nolock) 
        select DocPartID, ParentDocPartID, DocpartKindID, Number from dbProgressDoc..DocPart (nolock) 
        where WorkTemplateID=" + WorkTemplateID +
        @" select DocRequirementID, DocPartID, DocParametreKindID, Value, DocRequirementName, IsVisible 
        from dbProgressDoc..DocRequirement (nolock) 
        where DocPartID in (select DocPartID from dbProgressDoc..DocPart (nolock) where WorkTemplateID=" + WorkTemplateID +
        ") order by DocRequirementPosition";

			using (SqlConnection Connection = new SqlConnection(ConnectionString))
			{
				Connection.Open();
				using (SqlCommand Command = new SqlCommand(SQL, Connection))
				using (SqlDataReader Reader = Command.ExecuteReader())
				{
					while (Reader.Read())
						DS.DataTypes.AddDataType((int)Reader["DataTypeID"], (string)Reader["DataTypeName"]);
					Reader.NextResult();

					while (Reader.Read())
						DS.Fonts.AddFont((int)Reader["FontID"], (string)Reader["FontName"]);
					Reader.NextResult();

					while (Reader.Read())
						DS.ParameterKinds.AddParameterKind(
							(int)Reader["DocParametreKindID"],
							(string)Reader["DocParametreKindName"],
							DS.DataTypes.FindByDataTypeID((int)Reader["DataTypeID"]),
							(bool)Reader["OnceInParent"]
							);
					Reader.NextResult();

					while (Reader.Read())
						DS.PartKinds.AddPartKind((int)Reader["DocpartKindID"], (string)Reader["DocpartKindName"]);
					Reader.NextResult();

					// A NULL parent marks a top-level part. It is stored through
					// SetParentDocPartIDNull because a typed int column cannot hold DBNull.
					WorkTemplateDS.Part Part;
					object ParentDocPartID;
					while (Reader.Read())
					{
						Part = DS.Parts.NewPart();
						Part.DocPartID = (int)Reader["DocPartID"];
						ParentDocPartID = Reader["ParentDocPartID"];
						if (ParentDocPartID == DBNull.Value)
							Part.SetParentDocPartIDNull();
						else
							Part.ParentDocPartID = (int)ParentDocPartID;
						Part.DocpartKindID = (int)Reader["DocpartKindID"];
						Part.Number = (int)Reader["Number"];
						DS.Parts.AddPart(Part);
					}
					Reader.NextResult();

                    // Positions are assigned by pre-increment, so the first requirement read gets
                    // 4, then 5, and so on, following ORDER BY DocRequirementPosition.
                    int RequirementPosition = 3;
					while (Reader.Read())
						DS.Requirements.AddRequirement(
							(int)Reader["DocRequirementID"],
							DS.Parts.FindByDocPartID((int)Reader["DocPartID"]),
							DS.ParameterKinds.FindByDocParametreKindID((int)Reader["DocParametreKindID"]),
							(string)Reader["Value"],
							(string)Reader["DocRequirementName"],
							++RequirementPosition,
							(bool)Reader["IsVisible"]
						);
					Reader.NextResult();
				}
			}
		}

		/// <summary>
		/// Loads one student and course row for the mark, found in either CurrMark with its topic
		/// or ModMark with its topic. The row must exist, or an exception is thrown after reading.
		/// </summary>
		private static void FillExtraInfo(string ConnectionString, WorkTemplateDS DS, Guid CurrMarkID)
		{
			string SQL = @"select sc.StudyContractID, 
  md.Name as ModDiscip, 
  cm.Theme, sc.SurName+' '+sc.Name+' ' +sc.SecName as Student, 
  f.Name as Filial, 
  sc.StudyGroup, 
  sc.ContractNumber, 
  p.Technolog, 
  isnull(cast(cm1.MarkKindID as varchar(2)),'') as APMarkKindID,
  isnull(cast(cm2.MarkKindID as varchar(2)),'') as TAMarkKindID,
  lsk.FName as LessonSubkind 
from 
(select cur.CurrMarkID,cur.StudyContractID,cur.LessonID,cur.ProtocolID,tts.Theme
 from dbProgress..CurrMark cur (nolock) 
 join dbProgress..TermTopicStudent tts (nolock) on tts.CurrMarkID = cur.CurrMarkID 
 where cur.CurrMarkID = '{0}'
 union
 select mod.ModMarkID as CurrMarkID,mod.StudyContractID,mod.LessonID,mod.ProtocolID,ttm.Theme
 from dbProgress..ModMark mod (nolock) 
 join dbProgress..TermTopicModMark ttm (nolock) on ttm.ModMarkID = mod.ModMarkID 
 where mod.ModMarkID = '{0}') cm
join dbExtraction..Lesson l (nolock) on l.LessonID = cm.LessonID join dbDictionary..edu_LessonSubkind lsk (nolock) on 
	lsk.LessonSubkindID = l.LessonSubkindID 
join dbExtraction..DistribModule dm (nolock) on dm.DistribModuleID = l.DistribModuleID 
join dbDictionary..edu_Module m (nolock) on m.ModuleID = dm.ModuleID 
join dbDictionary..edu_ModDiscipVersion mdv (nolock) on mdv.ModDiscipVersionID = m.ModDiscipVersionID 
join dbDictionary..edu_ModDiscip md (nolock) on md.ModDiscipID = mdv.ModDiscipID 
join dbProgressDoc..vwStudyContract sc (nolock) on sc.StudyContractID = cm.StudyContractID 
join dbDictionary..ec_Filial f (nolock) on f.FilialID = sc.FilialID 
join dbProgress..Protocol p (nolock) on p.ProtocolID = cm.ProtocolID 
left outer join dbProgressDoc..CreativeWork cw on cm.CurrMarkID = cw.CurrMarkID
left outer join dbProgressDoc..CriteriaMark cm1 on cw.CreativeWorkID = cm1.CreativeWorkID and cm1.CriteriaID = 1 
left outer join dbProgressDoc..CriteriaMark cm2 on cw.CreativeWorkID = cm2.CreativeWorkID and cm2.CriteriaID = 2";

			using (SqlConnection Conneciton = new SqlConnection(ConnectionString))
			{
				Conneciton.Open();
				using (SqlCommand Command = new SqlCommand(string.Format(SQL, CurrMarkID), Conneciton))
				using (SqlDataReader Reader = Command.ExecuteReader())
				{
                    while (Reader.Read())
					{
						// ToString turns NULL columns into empty strings, so every ExtraInfo field
						// is non-null.
						DS.ExtraInfos.AddExtraInfo(Reader["ModDiscip"].ToString(), Reader["Theme"].ToString(), Reader["Student"].ToString(),
							Reader["Filial"].ToString(), Reader["StudyGroup"].ToString(), Reader["ContractNumber"].ToString(), Reader["Technolog"].ToString(), Reader["LessonSubkind"].ToString());
					}
				}

				if (DS.ExtraInfos.Rows.Count == 0)
					throw new ExtraInfosMissedException("ExtraInfos not found");
			}
		}

		/// <summary>
		/// Fills two tables in one round trip: the marks for each criterion of the template's
		/// criteria set, and a single total row. In the total, mark kind 10 counts as 0, and the
		/// final mark falls back to kind 10 when no rule range contains the sum.
		/// </summary>
		private static void FillRating(string connectionString, WorkTemplateDS ds, int workTemplateID, Guid currMarkID)
		{
			string SQL = @"select cm.CriteriaID, crt.Number, cr.CriteriaName, cm.MarkKindID, crd.Comment  
from dbProgressDoc.dbo.WorkTemplate rt (nolock)
inner join dbProgressDoc.dbo.OrderCriteriaTemplate crt (nolock) on rt.SetNumberID = crt.SetNumberID
inner join dbProgressDoc.dbo.lst_Criteria cr (nolock) on crt.CriteriaID = cr.CriteriaID
inner join dbProgressDoc.dbo.CriteriaMark cm (nolock) on crt.CriteriaID = cm.CriteriaID 
inner join dbProgressDoc.dbo.CreativeWork cw (nolock) on cm.CreativeWorkID = cw.CreativeWorkID
left outer join dbProgressDoc.dbo.lst_CriteriaDefinition crd on cm.CriteriaID = crd.CriteriaID and cm.MarkKindID = crd.MarkKindID
where rt.WorkTemplateID = {0} and cw.CurrMarkID = '{1}'
order by crt.Number

select top 1 tm.MarkKindSum, isnull( r.MarkKindID, 10) as TotalMarkKindID, mk.FName as MarkName, mk.IsBad
from
(
  select sum( isnull( nullif( cm.MarkKindID, 10), 0)) as MarkKindSum
  from dbProgressDoc.dbo.WorkTemplate rt (nolock)
  inner join dbProgressDoc.dbo.OrderCriteriaTemplate crt (nolock) on rt.SetNumberID = crt.SetNumberID
  inner join dbProgressDoc.dbo.CriteriaMark cm (nolock) on crt.CriteriaID = cm.CriteriaID 
  inner join dbProgressDoc.dbo.CreativeWork cw (nolock) on cm.CreativeWorkID = cw.CreativeWorkID
  where rt.WorkTemplateID = {0} and cw.CurrMarkID = '{1}'
) tm
left outer join dbProgressDoc.dbo.lst_Rule r (nolock) on tm.MarkKindSum between r.MinValue and r.MaxValue
left outer join dbDictionary.dbo.prg_MarkKind mk (nolock) on isnull( r.MarkKindID, 10) = mk.MarkKindID 
";

			using (SqlConnection Connection = new SqlConnection(connectionString))
			{
				// Fill opens and closes the connection itself. The table mappings give the first
				// and second result sets the names Rating and Mark.
				SqlDataAdapter adapter = new SqlDataAdapter(String.Format(SQL, workTemplateID, currMarkID), Connection);
				adapter.TableMappings.Add("Table", "Rating");//Таблица со списком критериев для формирования рецензии
				adapter.TableMappings.Add("Table1", "Mark");//Таблица с итоговым результатом для формирования рецензии
				adapter.Fill(ds);
			}
		}
		/// <summary>
		/// Picks the validator for the part's own kind and the parameter, then lets it check the
		/// part against the expected value.
		/// </summary>
		private static TRequirementResult Validate(IDocPart DocPart, int Parameter, string ParameterValue)
		{
			IRequirement Requirement = ValidatorsHolder.Get(DocPart.GetKind(), Parameter);

            TRequirementResult Result = Requirement.Validate(DocPart, Parameter, ParameterValue);
            return Result;
		}

		/// <summary>
		/// The lookup uses the actual part's kind, while Kind, the template part's kind, is passed
		/// on to the validator. This overload serves requirements checked once per parent part.
		/// </summary>
		private static TRequirementResult Validate(IDocPart DocPart, int Kind, int Parameter, string ParameterValue)
		{
			IRequirement Requirement = ValidatorsHolder.Get(DocPart.GetKind(), Parameter);
			return Requirement.Validate(DocPart, Kind, Parameter, ParameterValue);
		}

		/// <summary>
		/// Validates one template requirement against every document part it applies to and records
		/// a message for each. A requirement may match zero, one or many document parts.
		/// </summary>
		private static IList<TRequirementResult> ValidateAndSave(WorkTemplateDS DS, IDocPart RootDocPart, WorkTemplateDS.Requirement Requirement)
		{
			List<TRequirementResult> Result = new List<TRequirementResult>();

            IDocPart[] Children = null;
            #region Если требование проверяется 1 раз
            if (Requirement.ParameterKind.OnceInParent)
            {
                // Once-per-parent requirements look up the parent part's kind in the template.
                // They then validate every document part of that kind numbered 1 or more, or just
                // the root when the parent kind is the document.
                Children = GetChildren(RootDocPart, DS.Parts.FindByDocPartID(Requirement.Part.ParentDocPartID).DocpartKindID, PartKind_Document, true);
                foreach (IDocPart DocPart in Children)
                {

                    TRequirementResult RequirementResult = Validate(DocPart, Requirement.Part.DocpartKindID, Requirement.ParameterKind.DocParametreKindID, Requirement.Value);
                    AddMessage(DS, Requirement, RequirementResult);
                    // If a validator reports an error without naming nodes, the whole part's XML
                    // node is attached, with its descriptions joined by ";". The cast assumes the
                    // provider built TDocPart instances.
                    if (RequirementResult.Error && RequirementResult.InvalidNodes == null)
                    {
                        RequirementResult.InvalidNodes = new System.Tuple<XmlNode, string>[] 
							  {
								  new System.Tuple<XmlNode,string>( ((TDocPart)DocPart).Node, string.Join(";",RequirementResult.Description))
							  };
                    }
                    Result.Add(RequirementResult);

                }
            }
            #endregion
            else
            #region Если требование проверяется для нескольких блоков текста
            {
                // Converts the template number into a position among template parts of the same
                // kind. Example: parts numbered 5, 6 and 7 give part 6 the position 6 - 5 + 1 = 2.
                int Number = Requirement.Part.Number - GetFirstNumber(DS, Requirement.Part.PartKind) + 1;
                // For the last sibling, every document part numbered at or above the position is
                // matched, so extra sections in the document are checked against the last template
                // part.
                bool IsLastPart = IsLast(Requirement.Part);
                Children = GetChildren(RootDocPart,
                    Requirement.Part.DocpartKindID,
                    Number, IsLastPart);

                foreach (IDocPart DocPart in Children)
                {
                    TRequirementResult RequirementResult = Validate(DocPart, Requirement.ParameterKind.DocParametreKindID, Requirement.Value);
                    AddMessage(DS, Requirement, RequirementResult);
                    if (RequirementResult.Error && RequirementResult.InvalidNodes == null)
                    {
                        RequirementResult.InvalidNodes = new System.Tuple<XmlNode, string>[] 
							  {
								  new System.Tuple<XmlNode,string>( ((TDocPart)DocPart).Node, string.Join(";",RequirementResult.Description))
							  };
                    }
                    Result.Add(RequirementResult);

                }
            }
            #endregion

            return Result;
		}

		/// <summary>
		/// A message is stored only when the requirement is visible or has failed. Its Number is
		/// the current row count (0, 1, 2, ...), and the descriptions are linked to it.
		/// </summary>
		private static void AddMessage(WorkTemplateDS DS, WorkTemplateDS.Requirement Requirement, TRequirementResult RequirementResult)
		{
			if (Requirement.IsVisible || RequirementResult.Error)
			{
				WorkTemplateDS.Message Message = DS.Messages.AddMessage(DS.Messages.Count, Requirement.DocRequirementName, RequirementResult.Result, !RequirementResult.Error);
				if (RequirementResult.Description != null && RequirementResult.Description.Length > 0)
					foreach (string Desc in RequirementResult.Description)
						DS.Descriptions.AddDescription(Message, Desc);
			}
		}

		/// <summary>
		/// A part with no parent counts as last. Otherwise it is last when its Number is at least
		/// the count of its siblings, so with three siblings numbered 1 to 3, part 3 gives 3 &gt;=
		/// 3, true. This assumes sibling numbers start at 1.
		/// </summary>
		private static bool IsLast(WorkTemplateDS.Part Part)
		{
			if (Part.IsParentDocPartIDNull()) return true;
			return Part.Number >= Part.Table.Select("ParentDocPartID=" + Part.ParentDocPartID).Length;
		}

		/// <summary>
		/// For the document kind, only the given part is returned and Number is ignored. Any other
		/// kind is searched through all descendants, matching numbers exactly or at or above
		/// Number.
		/// </summary>
		private static IDocPart[] GetChildren(IDocPart DocPart, int Kind, int Number, bool IsAvailableMore)
		{
			if (Kind == PartKind_Document)
				return new IDocPart[] { DocPart };
			
            IDocPart[] Children = GetAllChildren(DocPart, Kind, Number,
				IsAvailableMore ? (IsAvailable)IsEqualOrMore : (IsAvailable)IsEqual
			);

			return Children;
		}

		#region IsAvailable
		/// <summary>
		/// Called with the child's number first and the wanted number second.
		/// </summary>
		private delegate bool IsAvailable(int One, int Two);
		private static bool IsEqual(int One, int Two)
		{
			return One == Two;
		}

		private static bool IsEqualOrMore(int One, int Two)
		{
			return One >= Two;
		}
		#endregion

		/// <summary>
		/// Searches only the direct children of the given kind, unlike GetAllChildren, which
		/// searches the whole subtree.
		/// </summary>
		private static IDocPart[] GetChildren(IDocPart DocPart, int Kind, int Number, IsAvailable is_available)
		{
			ArrayList Children = new ArrayList();
			foreach (IDocPart Child in DocPart.GetChildren(Kind))
			{
				if (is_available(Child.GetNumber(), Number))
					Children.Add(Child);
			}

			return Children.ToArray(typeof(IDocPart)) as IDocPart[];
		}

		/// <summary>
		/// Depth-first search of the whole subtree, not including the starting part. At each node,
		/// the matching direct children are listed first, then each child's own matches follow in
		/// child order.
		/// </summary>
		private static IDocPart[] GetAllChildren(IDocPart DocPart, int Kind, int Number, IsAvailable is_available)
		{
		    Func<IDocPart, IEnumerable<IDocPart>> findChildren = null;
            findChildren = delegate(IDocPart docPart) {
                var part_children = new List<IDocPart>();
                var children = docPart.GetChildren();
                var found = children.Where(ch => (ch.GetKind() == Kind) && is_available(ch.GetNumber(), Number));

                part_children.AddRange(found);

                Array.ForEach(children,ch=>part_children.AddRange(findChildren(ch)));
                return part_children;
            };

            return findChildren(DocPart).ToArray();
		}

		/// <summary>
		/// Smallest Number among the template parts of this kind. A kind with no parts gives
		/// int.MaxValue.
		/// </summary>
		private static int GetFirstNumber(WorkTemplateDS DS, WorkTemplateDS.PartKind PartKind)
		{
			int Result = int.MaxValue;
			foreach (WorkTemplateDS.Part Part in PartKind.GetParts())
				Result = Math.Min(Result, Part.Number);
			return Result;
		}

		/// <summary>
		/// Reads ReportTemplate.Xml from the assembly's folder and fills its placeholders from the
		/// first ExtraInfo row, each value prefixed with a space. It adds one row per message with
		/// "да" or "нет" for validity. Any failure is wrapped in a general exception.
		/// </summary>
		private static string CreateHTMLReport(WorkTemplateDS DS, TDocProvider DocProvider, IDocPart RootDocPart)
		{
			string reportPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\ReportTemplate.Xml";
			string ReportTemplate = string.Empty;

			try
			{
				StreamReader Reader = File.OpenText(reportPath);
				ReportTemplate = Reader.ReadToEnd();
				Reader.Close();

				WorkTemplateDS.ExtraInfo ei = DS.ExtraInfos.Select()[0] as WorkTemplateDS.ExtraInfo;
				TReport.TStaticParams sp = new TReport.TStaticParams();
				sp.Add("{Discip}", " " + ei.ModDiscip);
				sp.Add("{Theme}", " " + ei.Theme);
				sp.Add("{Student}", " " + ei.Student);
				sp.Add("{Filial}", " " + ei.Filial);
				sp.Add("{StudyGroup}", " " + ei.StudyGroup);
				sp.Add("{ContractNumber}", " " + ei.ContractNumber);
				sp.Add("{Technolog}", " " + ei.Technolog);

				TReport.TDynamicParams dp = new TReport.TDynamicParams();
				foreach (WorkTemplateDS.Message Message in DS.Messages.Select())
					dp.Add(Message.Number, new TReport.TDynamicRow(Message.Name, Message.Value, Message.Valid ? "да" : "нет"));

				TReport report = new TReport(ReportTemplate, sp, dp);
				return report.Text;
			}
			catch (Exception Exc)
			{
				throw new Exception("Ошибка составления отчёта", Exc);
			}
		}

		/// <summary>
		/// Builds the one-page report from the dataset alone. Failures are wrapped in
		/// CreateReportException so callers can tell them apart.
		/// </summary>
		private static string CreateReport(WorkTemplateDS ds, TDocProvider docProvider, IDocPart rootDocPart)
		{
			try
			{
				var report = new OnePageReport(ds);
				return report.ToString();
			}
			catch (Exception exc)
			{
				throw new CreateReportException("Ошибка составления отчёта", exc);
			}
		}

		/// <summary>
		/// Same report as the overload above, but failures are wrapped in a plain Exception.
		/// </summary>
		private static string CreateReport(WorkTemplateDS ds, TDocProvider docProvider, IDocPart rootDocPart, string repPath)
		{
			try
			{
				var report = new OnePageReport(ds);
				return report.ToString();
			}
			catch (Exception exc)
			{
				throw new Exception("Ошибка составления отчёта", exc);
			}
		}

		/// <summary>
		/// Lists only the messages that have descriptions, each with all its descriptions. The
		/// header comes from the first ExtraInfo row, and the template text comes from the rsData
		/// resource.
		/// </summary>
		private static string CreateCommentReport(WorkTemplateDS DS)
		{
		    string ReportTemplate = string.Empty;

			try
			{
				ReportTemplate = rsData.CommentTemplate;

				WorkTemplateDS.ExtraInfo ei = DS.ExtraInfos.Select()[0] as WorkTemplateDS.ExtraInfo;

				TReport.TStaticParams sp = new TReport.TStaticParams();
				sp.Add("{Discip}", " " + ei.ModDiscip);
				sp.Add("{Theme}", " " + ei.Theme);
				sp.Add("{Student}", " " + ei.Student);
				sp.Add("{Filial}", " " + ei.Filial);
				sp.Add("{StudyGroup}", " " + ei.StudyGroup);
				sp.Add("{ContractNumber}", " " + ei.ContractNumber);

				TReport.TDynamicParams dp = new TReport.TDynamicParams();
				foreach (WorkTemplateDS.Message Message in DS.Messages.Select())
				{
					ArrayList Descriptions = new ArrayList();
					foreach (WorkTemplateDS.Description Desc in DS.Descriptions.Select("Number=" + Message.Number))
						Descriptions.Add(Desc.Value);
					if (Descriptions.Count > 0)
						dp.Add(Message.Number, new TReport.TDynamicRow(Message.Name, Message.Value, Descriptions.ToArray(typeof(string)) as string[]));
				}

				TReport report = new TReport(ReportTemplate, sp, dp);
				return report.Text;
			}
			catch (Exception Exc)
			{
				throw new Exception("Ошибка составления отчёта", Exc);
			}
		}

		/// <summary>
		/// Comma-joined kinds of the root's direct children, for example "2,3,5".
		/// </summary>
		private static string GetTree(IDocPart Root)
		{
			ArrayList Children = new ArrayList();
			foreach (IDocPart Child in Root.GetChildren())
				Children.Add(Child.GetKind().ToString());

			return string.Join(",", Children.ToArray(typeof(string)) as string[]);
		}

		/// <summary>
		/// Walks down from DocPart along a path of template part IDs, matching kind and number at
		/// each step. It returns null as soon as one step has no match, and returns the starting
		/// part for an empty path.
		/// </summary>
		private static IDocPart FindDocPart(IDocPart DocPart, WorkTemplateDS DS, ArrayList Tree)
		{
			foreach (int PartID in Tree)
			{
				WorkTemplateDS.Part Part = DS.Parts.FindByDocPartID(PartID);
				IDocPart Child = FindDocPart(DocPart, Part.DocpartKindID, Part.Number);
				if (Child == null) return null;
				DocPart = Child;
			}

			return DocPart;
		}

		private static IDocPart FindDocPart(IDocPart DocPart, int Kind, int Number)
		{
			foreach (IDocPart Child in DocPart.GetChildren(Kind))
				if (Child.GetNumber() == Number) return Child;
			return null;
		}

		#region ValidatorsHolder
		/// <summary>
		/// Maps each (part kind, parameter) pair to a validator instance. Entries are created on
		/// first use and kept for the life of the process.
		/// </summary>
		private class TValidatorsHolder : Hashtable
		{
			private void Add(TPair Pair, IRequirement Requirement)
			{
				lock (this)
				{
					if (ContainsKey(Pair))
						this[Pair] = Requirement;
					else
						base.Add(Pair, Requirement);
				}
			}

			/// <summary>
			/// Always returns a validator. Configuration is loaded on the first call. Without a
			/// cached entry, a descriptor is searched and its type is created from the MSWord
			/// assembly. If no descriptor is found or the type cannot be created, a
			/// TRequirementEmpty is cached for that pair, so later calls do not retry.
			/// </summary>
			public IRequirement Get(int DocPart, int Parameter)
			{
				TPair pair = new TPair(DocPart, Parameter);

				InitValidatorSection();

				try
				{
					if (!ContainsKey(pair))
					{
						TValidatorDescriptor desc = Find(pair);
						if (desc != null)
						{
							IRequirement Requirement = (IRequirement)Activator.CreateInstance(Type.GetType(desc.ProviderType + ", Campus.CheckRequirements.MSWord"));
							Add(pair, Requirement);
						}
						else
							throw new InvalidOperationException();
					}
				}
				catch
				{
					Trace.WriteLine("DocPart: " + DocPart + "; Parameter: " + Parameter + " - Загружен обработчик по умолчанию");
					Add(pair, new TRequirementEmpty());
				}

				return this[pair] as IRequirement;
			}

			/// <summary>
			/// An exact match on both texts wins. Failing that, the first descriptor for the
			/// parameter whose DocPart text is not an integer applies to any part kind.
			/// </summary>
			private TValidatorDescriptor Find(TPair pair)
			{
				TValidatorDescriptor desc = null;

				foreach (TValidatorDescriptor d in validator_section.Validator)
					if (d.DocPart == pair.DocPart.ToString() && d.Parameter == pair.Parameter.ToString())
					{
						desc = d;
						break;
					}

				if (desc == null)
					foreach (TValidatorDescriptor d in validator_section.Validator)
						if (d.Parameter == pair.Parameter.ToString())
						{
							try { int.Parse(d.DocPart); }
							catch { desc = d; break; }
						}

				return desc;
			}

			#region ValidatorSection
			private ValidatorSection validator_section;

			/// <summary>
			/// Runs its body only while no section is loaded. It reads "ValidatorSection" from
			/// configuration, falls back to the built-in list, then registers the special
			/// validators over any cached entries.
			/// </summary>
			private void InitValidatorSection()
			{
				if (validator_section == null)
				{
					validator_section = ConfigurationSettings.GetConfig("ValidatorSection") as ValidatorSection;
					if (validator_section == null)
						InitValidatorSectionFromCode();

					InitSpecialValidators();
				}
			}

			/// <summary>
			/// Does nothing once a section exists. Because LoadValidators calls it directly,
			/// calling LoadValidators before the first Get means the configuration file is never
			/// read.
			/// </summary>
			internal void InitValidatorSectionFromCode()
			{
				if (validator_section == null)
				{
					validator_section = new ValidatorSection();
					// Each descriptor holds the part kind text, the parameter text and the
					// validator type name. Find compares them as strings, and several part kinds
					// share TRequirementTableRows for parameter 10.
					validator_section.Validator = new TValidatorDescriptor[]
					{
					  new TValidatorDescriptor("1","-1","Campus.CheckRequirements.MSWord.TRequirementTemplateVersion"),
					  new TValidatorDescriptor("1","-2","Campus.CheckRequirements.MSWord.TRequirementDocumentTPKind"),
					  new TValidatorDescriptor("1","-3","Campus.CheckRequirements.MSWord.TRequirementDocumentFormat"),
					  new TValidatorDescriptor("1","-4","Campus.CheckRequirements.MSWord.TRequirementDocumentStructure"),
					  new TValidatorDescriptor("1","-5","Campus.CheckRequirements.MSWord.TRequirementNumHLinks"),
					  new TValidatorDescriptor("1","1","Campus.CheckRequirements.MSWord.TRequirementFont"),
					  new TValidatorDescriptor("1","2","Campus.CheckRequirements.MSWord.TRequirementFontSize"),
					  new TValidatorDescriptor("1","3","Campus.CheckRequirements.MSWord.TRequirementLineSpacing"),
					  new TValidatorDescriptor("1","4","Campus.CheckRequirements.MSWord.TRequirementMarTop"),
					  new TValidatorDescriptor("1","5","Campus.CheckRequirements.MSWord.TRequirementMarBottom"),
					  new TValidatorDescriptor("1","6","Campus.CheckRequirements.MSWord.TRequirementMarLeft"),
					  new TValidatorDescriptor("1","7","Campus.CheckRequirements.MSWord.TRequirementMarRight"),
					  new TValidatorDescriptor("1","8","Campus.CheckRequirements.MSWord.TRequirementParagraph"),
					  new TValidatorDescriptor("1","9","Campus.CheckRequirements.MSWord.TRequirementPageCount"),
					  new TValidatorDescriptor("7","10","Campus.CheckRequirements.MSWord.TRequirementGlossaryNumPoints"),
					  new TValidatorDescriptor("8","10","Campus.CheckRequirements.MSWord.TRequirementTableRows"),
					  new TValidatorDescriptor("9","10","Campus.CheckRequirements.MSWord.TRequirementAppendixNumPoints"),
					  new TValidatorDescriptor("1","11","Campus.CheckRequirements.MSWord.TRequirementDocumentNumChildren"),
					  new TValidatorDescriptor("5","11","Campus.CheckRequirements.MSWord.TRequirementNumChapters"),
					  new TValidatorDescriptor("4","9","Campus.CheckRequirements.MSWord.TRequirementSubPageCount"),
					  new TValidatorDescriptor("5","9","Campus.CheckRequirements.MSWord.TRequirementSubPageCount"),
					  new TValidatorDescriptor("6","9","Campus.CheckRequirements.MSWord.TRequirementSubPageCount"),
					  new TValidatorDescriptor("1","-6","Campus.CheckRequirements.MSWord.TRequirementDocPartStyle"),
					  new TValidatorDescriptor("5","-7","Campus.CheckRequirements.MSWord.TRequirementHeadsHarmony"),
					  new TValidatorDescriptor("16","10","Campus.CheckRequirements.MSWord.TRequirementInetResources"),
					  new TValidatorDescriptor(((int)RequirementDocPartKind.Table).ToString(),"10","Campus.CheckRequirements.MSWord.TRequirementTableRows"),
					  new TValidatorDescriptor(((int)RequirementDocPartKind.Table2).ToString(),"10","Campus.CheckRequirements.MSWord.TRequirementTableRows"),
					  new TValidatorDescriptor(((int)RequirementDocPartKind.Table3).ToString(),"10","Campus.CheckRequirements.MSWord.TRequirementTableRows"),
					  new TValidatorDescriptor(((int)RequirementDocPartKind.Table4).ToString(),"10","Campus.CheckRequirements.MSWord.TRequirementTableRows"),
					  new TValidatorDescriptor(((int)RequirementDocPartKind.Table5).ToString(),"10","Campus.CheckRequirements.MSWord.TRequirementTableRows"),
					  new TValidatorDescriptor(((int)RequirementDocPartKind.Table6).ToString(),"10","Campus.CheckRequirements.MSWord.TRequirementTableRows"),
					  new TValidatorDescriptor(((int)RequirementDocPartKind.Table7).ToString(),"10","Campus.CheckRequirements.MSWord.TRequirementTableRows"),
					  new TValidatorDescriptor(((int)RequirementDocPartKind.Table8).ToString(),"10","Campus.CheckRequirements.MSWord.TRequirementTableRows"),
					  new TValidatorDescriptor(((int)RequirementDocPartKind.Table9).ToString(),"10","Campus.CheckRequirements.MSWord.TRequirementTableRows"),
					  new TValidatorDescriptor(((int)RequirementDocPartKind.Table10).ToString(),"10","Campus.CheckRequirements.MSWord.TRequirementTableRows"),
					  new TValidatorDescriptor(((int)RequirementDocPartKind.Table11).ToString(),"10","Campus.CheckRequirements.MSWord.TRequirementTableRows"),
					  new TValidatorDescriptor(((int)RequirementDocPartKind.Table12).ToString(),"10","Campus.CheckRequirements.MSWord.TRequirementTableRows"),
					  new TValidatorDescriptor(((int)RequirementDocPartKind.Table13).ToString(),"10","Campus.CheckRequirements.MSWord.TRequirementTableRows"),
					  new TValidatorDescriptor(((int)RequirementDocPartKind.Table14).ToString(),"10","Campus.CheckRequirements.MSWord.TRequirementTableRows"),
					  new TValidatorDescriptor(((int)RequirementDocPartKind.Table15).ToString(),"10","Campus.CheckRequirements.MSWord.TRequirementTableRows")
					};

					// Registers the named tuning values, given as text, that the validators read.
					ValidatorAttributeSection.Set(
						new TValidatorAttributeDescriptor("PageCount_TimeWait", "4000"),
						new TValidatorAttributeDescriptor("Font_MaxCount", "1000000"),
						new TValidatorAttributeDescriptor("Font_MaxPercent", "10"),
						new TValidatorAttributeDescriptor("FontSize_MaxCount", "1000000"),
						new TValidatorAttributeDescriptor("FontSize_MaxPercent", "15"),
						new TValidatorAttributeDescriptor("Space_MaxDifference", "5"),
						new TValidatorAttributeDescriptor("LineSpacing_MaxDifference", "5"),
						new TValidatorAttributeDescriptor("LineSpacing_MaxCount", "1000000"),
						new TValidatorAttributeDescriptor("LineSpacing_MaxPercent", "15"),
						new TValidatorAttributeDescriptor("Paragraph_MaxDifference", "5"),
						new TValidatorAttributeDescriptor("Paragraph_MaxCount", "5000"),
						new TValidatorAttributeDescriptor("Paragraph_MaxPercent", "25.0"),
						new TValidatorAttributeDescriptor("SymbolPerPage", "2100"),
						new TValidatorAttributeDescriptor("DifferenceLimit", "5")
					);

					// The special validators are registered here as well as in
					// InitValidatorSection. Because Add overwrites, a second registration only
					// replaces the same entries.
					InitSpecialValidators();
				}

			}

			/// <summary>
			/// Registers the template-version and structure validators for the document kind
			/// directly, so they do not depend on the descriptor list. GetTemplateVersion relies on
			/// the first of these.
			/// </summary>
			private void InitSpecialValidators()
			{
				Add(new TPair((int)RequirementDocPartKind.Document,(int)RequirementParameterKindID.TemplateVersion), new TRequirementTemplateVersion());
				Add(new TPair((int)RequirementDocPartKind.Document, (int)RequirementParameterKindID.DocumentStructureSimetry), new TRequirementDocumentStructure());
			}
			#endregion
		}
		#endregion

		/// <summary>
		/// Hashtable key. The default struct equality compares both fields, so two pairs with the
		/// same kind and parameter find the same entry.
		/// </summary>
		private struct TPair
		{
			public int doc_part;
			public int parameter;

			public int DocPart
			{
				get { return doc_part; }
			}

			public int Parameter
			{
				get { return parameter; }
			}

			public TPair(int doc_part, int parameter)
			{
				this.doc_part = doc_part;
				this.parameter = parameter;
			}
		}

		/// <summary>
		/// Outcome codes carried by TResult. Check leaves the value at Succeeded, and failures are
		/// raised as the matching exceptions instead.
		/// </summary>
		public enum ResultStatus
		{
			Succeeded,
			InvalidVersionTemplate,
			ObsoleteVersionTemplate,
			NotCorrespondDocument
		}

		/// <summary>
		/// Loads the built-in validator list and tuning values without consulting configuration,
		/// provided no section has been loaded yet.
		/// </summary>
		public static void LoadValidators()
		{
			ValidatorsHolder.InitValidatorSectionFromCode();
		}
	}
}
