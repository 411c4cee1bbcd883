/*
 * Loads the lookup tables and the newest ready version of each template kind from the database
 * into one FullDS snapshot, which SerialDS can write to a file and read back. CreateWorkTemplate
 * then takes one kind's template out of that snapshot into a separate WorkTemplateDS. It copies
 * the lookups, parts and requirements, renumbers the requirement positions, and adds rows with
 * negative IDs through FillSpecialInfo. Every helper that picks a kind's template uses the first
 * template row linked to that kind in the snapshot.
 */
namespace Campus.CheckRequirements.Common {
	using System;
	using System.Data;
	using System.Data.SqlClient;
	using Campus.CheckRequirements.Common.DataSets;
	
	/// <summary>
	/// Offer services for create and modificate full WorkTemplate (exclude Documents)
	/// </summary>
	public sealed class FullService {
        /// <summary>
        /// Needs an already open connection, and the readers must run in this order, each disposed
        /// before the next command executes. Columns read with a direct cast throw
        /// InvalidCastException on a database NULL; only ParentDocPartID is checked for DBNull.
        /// </summary>
        public static System.Data.DataSet Create(SqlConnection Connection)
        {
            FullDS DS = new FullDS();

            FullDS.CreateDS CreateDS = DS.CreateDSs.NewCreateDS();
            // The single CreateDS row stamps the snapshot with local time, and GetDateCreate reads
            // it back.
            CreateDS.DateCreate = System.DateTime.Now;
            DS.CreateDSs.AddCreateDS(CreateDS);

            // The nolock hint reads without shared locks, so rows still uncommitted in other
            // transactions can be loaded.
            SqlCommand Cmd = new SqlCommand("select FontID, FontName from dbProgressDoc..lst_Font (nolock)", Connection);

            using (SqlDataReader Res = Cmd.ExecuteReader())
            {
                while (Res.Read())
                {
                    FullDS.Font Font = DS.Fonts.NewFont();
                    Font.FontID = (int)Res["FontID"];
                    Font.FontName = (string)Res["FontName"];
                    DS.Fonts.AddFont(Font);
                }
            }


            Cmd = new SqlCommand("select DataTypeID, DataTypeName from dbProgressDoc..lst_DataType (nolock)", Connection);

            using (SqlDataReader Res = Cmd.ExecuteReader())
            {
                while (Res.Read())
                {
                    FullDS.DataType DataType = DS.DataTypes.NewDataType();
                    DataType.DataTypeID = (int)Res["DataTypeID"];
                    DataType.DataTypeName = (string)Res["DataTypeName"];
                    DS.DataTypes.AddDataType(DataType);
                }
            }

            Cmd = new SqlCommand("select DocParametreKindID, DocParametreKindName, DataTypeID, OnceInParent from dbProgressDoc..lst_DocParametreKind (nolock)", Connection);

            using (SqlDataReader Res = Cmd.ExecuteReader())
            {
                while (Res.Read())
                {
                    FullDS.DocParametreKind ParametreKind = DS.DocParametreKinds.NewDocParametreKind();
                    ParametreKind.DocParametreKindID = (int)Res["DocParametreKindID"];
                    ParametreKind.DocParametreKindName = (string)Res["DocParametreKindName"];
                    ParametreKind.DataTypeID = (int)Res["DataTypeID"];
                    ParametreKind.OnceInParent = (bool)Res["OnceInParent"];
                    DS.DocParametreKinds.AddDocParametreKind(ParametreKind);
                }
            }


            Cmd = new SqlCommand("select DocpartKindID, DocpartKindName from dbProgressDoc..lst_DocpartKind (nolock)", Connection);

            using (SqlDataReader Res = Cmd.ExecuteReader())
            {
                while (Res.Read())
                {
                    FullDS.DocpartKind Kind = DS.DocpartKinds.NewDocpartKind();
                    Kind.DocpartKindID = (int)Res["DocpartKindID"];
                    Kind.DocpartKindName = (string)Res["DocpartKindName"];
                    DS.DocpartKinds.AddDocpartKind(Kind);
                }
            }


            // One batch with four result sets. @ret gets, for each kind, the template rows at the
            // highest Version among rows with Ready = 1. For example, ready versions 1 and 2 plus
            // an unready version 3 select version 2. If two rows share that version, both are
            // kept. The selects then return the kinds that have such a template, joined to their
            // lesson subkind name; those templates; their parts, ordered by DocPartID; and the
            // parts' requirements.
            Cmd = new SqlCommand(
                "declare @ret table ( WorkTemplateID int primary key) "+
                    "insert @ret "+
                        "select "+
                            "wt.WorkTemplateID "+
                        "from dbProgressDoc..WorkTemplate wt (nolock) "+
                        "join (select TPKindID, max([Version]) as [Version] from dbProgressDoc..WorkTemplate (nolock) where Ready = 1 group by TPKindID ) rt "+
                        "on rt.TPKindID = wt.TPKindID and rt.[Version] = wt.[Version] "+
                    "select tpk.TPKindID,tpk.[Name], lsk.FName as LSKName  from dbDictionary..ctg_TPKind tpk (nolock) join dbDictionary..edu_LessonSubkind lsk (nolock) "+
                    "  on lsk.LessonSubkindID=tpk.LessonSubkindID "+
                     "where tpk.TPKindID in (select wt.TPKindID from dbProgressDoc..WorkTemplate wt (nolock) join @ret r on r.WorkTemplateID = wt.WorkTemplateID ) "+
                    "select WorkTemplateID,TPKindID,[Version],Template from dbProgressDoc..WorkTemplate (nolock) where WorkTemplateID in (select WorkTemplateID from @ret) "+
                    "select DocPartID,WorkTemplateID,ParentDocPartID,DocpartKindID,[Number] from dbProgressDoc..DocPart (nolock) where WorkTemplateID in (select WorkTemplateID from @ret) order by DocPartID "+
                    "select DocRequirementID,DocPartID,DocParametreKindID,[Value],DocRequirementName,DocRequirementPosition,IsVisible from dbProgressDoc..DocRequirement (nolock) where DocPartID in (select d.DocPartID from dbProgressDoc..DocPart d (nolock) join @ret r on r.WorkTemplateID = d.WorkTemplateID )" 
                    ,Connection);

            using (SqlDataReader Res = Cmd.ExecuteReader())
            {
                while (Res.Read())
                {
                    FullDS.TPKind TPKind = DS.TPKinds.NewTPKind();
                    TPKind.TPKindID = (int)Res["TPkindID"];
                    TPKind.Name = (string)Res["Name"];
					TPKind.LSKName = (string)Res["LSKName"];
                    DS.TPKinds.AddTPKind(TPKind);
                }

                // NextResult moves to the next select of the batch, so the loops must stay in the
                // same order as the selects above.
                Res.NextResult();

                while (Res.Read())
                {
                    FullDS.WorkTemplate WorkTemplate = DS.WorkTemplates.NewWorkTemplate();
                    WorkTemplate.WorkTemplateID = (int)Res["WorkTemplateID"];
                    WorkTemplate.TPKindID = (int)Res["TPKindID"];
                    WorkTemplate.Version = (int)Res["Version"];
                    WorkTemplate.Template = (byte[])Res["Template"];
                    DS.WorkTemplates.AddWorkTemplate(WorkTemplate);
                }


                Res.NextResult();

                while (Res.Read())
                {
                    FullDS.DocPart Part = DS.DocParts.NewDocPart();

                    Part.DocPartID = (int)Res["DocPartID"];
                    Part.WorkTemplateID = (int)Res["WorkTemplateID"];
                    // A part with no parent stores DBNull, so the typed row must be marked null
                    // explicitly rather than cast.
                    if (Res["ParentDocPartID"] != System.DBNull.Value)
                    {
                        Part.ParentDocPartID = (int)Res["ParentDocPartID"];
                    }
                    else
                    {
                        Part.SetParentDocPartIDNull();
                    }
                    Part.DocpartKindID = (int)Res["DocpartKindID"];
                    Part.Number = (int)Res["Number"];
                    DS.DocParts.AddDocPart(Part);
                }

                Res.NextResult();

                while (Res.Read())
                {
                    FullDS.DocRequirement Requirement = DS.DocRequirements.NewDocRequirement();
                    Requirement.DocRequirementID = (int)Res["DocRequirementID"];
                    Requirement.DocPartID = (int)Res["DocPartID"];
                    Requirement.DocParametreKindID = (int)Res["DocParametreKindID"];
                    Requirement.Value = (string)Res["Value"];
                    Requirement.DocRequirementName = (string)Res["DocRequirementName"];
                    Requirement.DocRequirementPosition = (int)Res["DocRequirementPosition"];
                    Requirement.IsVisible = (bool)Res["IsVisible"];
                    DS.DocRequirements.AddDocRequirement(Requirement);
                }
            }

            return DS;
        }

        /// <summary>
        /// Counterpart of Save: fills the given FullDS from the file through SerialDS.DeSerialize.
        /// </summary>
        public static void Create(FullDS DS, string FileName)
        {
            SerialDS.DeSerialize(DS, FileName, "");
        }

        public static void Save(System.Data.DataSet DS, string FileName)
        {
            SerialDS.Serialize(DS, FileName);
        }

        /// <summary>
        /// Same as the two-argument Save, but passes the path of a 7z executable on to
        /// SerialDS.Serialize.
        /// </summary>
        public static void Save(System.Data.DataSet DS, string FileName, string Zip7zExePath)
        {
            SerialDS.Serialize(DS, FileName, Zip7zExePath);
        }


        /// <summary>
        /// A kind missing from the snapshot gives a null row and then a NullReferenceException. A
        /// kind with no template row throws IndexOutOfRangeException. If a kind has several
        /// templates, only the first is used.
        /// </summary>
        public static int GetWorkTemplateID(FullDS DS, int TPKindID)
        {
            FullDS.TPKind TPKind = DS.TPKinds.FindByTPKindID(TPKindID);
            FullDS.WorkTemplate WorkTemplate = TPKind.GetWorkTemplates()[0];
            return WorkTemplate.WorkTemplateID;
        }

        /// <summary>
        /// Same lookup and failure cases as GetWorkTemplateID, returning the Version instead of the
        /// ID.
        /// </summary>
        public static int GetWorkTemplateVersion(FullDS DS, int TPKindID)
        {
            FullDS.TPKind TPKind = DS.TPKinds.FindByTPKindID(TPKindID);
            FullDS.WorkTemplate WorkTemplate = TPKind.GetWorkTemplates()[0];
            return WorkTemplate.Version;
        }



		/// <summary>
		/// Every part kind, data type, parameter kind and font is copied whatever the chosen kind.
		/// Parts and requirements come from the chosen template only. Calling AcceptChanges at the
		/// end leaves every row, special ones included, in the Unchanged state, so the new dataset
		/// reports no pending changes.
		/// </summary>
		public static WorkTemplateDS CreateWorkTemplate(FullDS DS, int TPKindID)
		{
			WorkTemplateDS NewDS = new WorkTemplateDS();
            FullDS.TPKind TPKind = DS.TPKinds.FindByTPKindID(TPKindID);
			FullDS.WorkTemplate WorkTemplate = TPKind.GetWorkTemplates()[0];
            foreach (DataRow Row in DS.DocpartKinds.Select())
			{
				FullDS.DocpartKind OldKind=(FullDS.DocpartKind)Row;
				WorkTemplateDS.PartKind NewKind = NewDS.PartKinds.NewPartKind();
				NewKind.DocpartKindID=OldKind.DocpartKindID;
				NewKind.DocpartKindName=OldKind.DocpartKindName;
				NewDS.PartKinds.AddPartKind(NewKind);
			}

            foreach (DataRow Row in DS.DataTypes.Select())
			{
                FullDS.DataType OldType = (FullDS.DataType)Row;
                WorkTemplateDS.DataType NewType = NewDS.DataTypes.NewDataType();
				NewType.DataTypeID=OldType.DataTypeID;
				NewType.DataTypeName=OldType.DataTypeName;
				NewDS.DataTypes.AddDataType(NewType);
				// Parameter kinds are reached through each data type's child relation, so a kind
				// is copied only when it is linked to a data type row.
				foreach(FullDS.DocParametreKind OldKind in OldType.GetDocParametreKinds())
				{
                    WorkTemplateDS.ParameterKind NewKind = NewDS.ParameterKinds.NewParameterKind();
					NewKind.DocParametreKindID=OldKind.DocParametreKindID;
				    NewKind.DocParametreKindName=OldKind.DocParametreKindName;
					NewKind.DataTypeID=OldKind.DataTypeID;
					NewKind.OnceInParent=OldKind.OnceInParent;
                    NewDS.ParameterKinds.AddParameterKind(NewKind);
				}
			}

            foreach (DataRow row in DS.Fonts.Select())
            {
                FullDS.Font OldFont = (FullDS.Font)row;
                WorkTemplateDS.Font NewFont = NewDS.Fonts.NewFont();
                NewFont.FontID = OldFont.FontID;
                NewFont.FontName = OldFont.FontName;
                NewDS.Fonts.AddFont(NewFont);
            }

			// IDs are copied unchanged rather than reassigned, so the requirements keep pointing
			// at the copied parts by DocPartID.
			foreach (FullDS.DocPart OldPart in WorkTemplate.GetDocParts())
			{
				WorkTemplateDS.Part NewPart=NewDS.Parts.NewPart();
				NewPart.DocPartID= OldPart.DocPartID;
				// Reading ParentDocPartID from a typed row whose value is null would throw, so the
				// null state is tested first and copied as null.
				if (OldPart.IsParentDocPartIDNull()) NewPart.SetParentDocPartIDNull(); else NewPart.ParentDocPartID=OldPart.ParentDocPartID;
				NewPart.DocpartKindID=OldPart.DocpartKindID;
				NewPart.Number=OldPart.Number;
				NewDS.Parts.AddPart(NewPart);
				foreach (FullDS.DocRequirement OldRequirement in OldPart.GetDocRequirements())
				{
					WorkTemplateDS.Requirement NewRequirement=NewDS.Requirements.NewRequirement();
					NewRequirement.DocRequirementID = OldRequirement.DocRequirementID;
					NewRequirement.DocPartID = OldRequirement.DocPartID;
					NewRequirement.DocParametreKindID = OldRequirement.DocParametreKindID;
					NewRequirement.Value = OldRequirement.Value;
					NewRequirement.DocRequirementName = OldRequirement.DocRequirementName;
					NewRequirement.DocRequirementPosition = OldRequirement.DocRequirementPosition;
					NewRequirement.IsVisible = OldRequirement.IsVisible;
					NewDS.Requirements.AddRequirement(NewRequirement);
				}
			}
			// Renumbers the requirement positions one apart, starting at 4, while keeping their
			// order. Positions 10, 20 and 30 become 4, 5 and 6. This leaves positions 1 to 3 for
			// the requirements FillSpecialInfo adds there.
			int n=3;
            {
                System.Collections.Hashtable IDIndex = new System.Collections.Hashtable();
                // An empty filter selects every requirement, sorted by its old position. The
                // Hashtable maps each ID to its new position, and the second loop writes the
                // values back.
                foreach (DataRow Row in NewDS.Requirements.Select("", "DocRequirementPosition"))
                {
                    WorkTemplateDS.Requirement Requirement = (WorkTemplateDS.Requirement)Row;
                    IDIndex.Add(Requirement.DocRequirementID, ++n);
                }

                foreach (int ID in IDIndex.Keys)
                {
                    NewDS.Requirements.FindByDocRequirementID(ID).DocRequirementPosition = (int)IDIndex[ID];
                }
            }
			// Every ExtraInfo field starts as an empty string rather than null.
			WorkTemplateDS.ExtraInfo Info = NewDS.ExtraInfos.NewExtraInfo();
			Info.ModDiscip="";
			Info.Theme="";
			Info.Student="";
			Info.Filial = "";
			Info.StudyGroup = "";
			Info.ContractNumber = "";
			Info.Technolog="";
			Info.LessonSubkind="";
			NewDS.ExtraInfos.AddExtraInfo(Info);
		    // LSKName holds the lesson subkind name loaded with the kind in Create.
		    FillSpecialInfo(NewDS, TPKind.LSKName);
			NewDS.AcceptChanges();
			return NewDS;
		}

        /// <summary>
        /// Returns DateTime.MinValue for a null snapshot or one without a CreateDS row. Otherwise
        /// it returns the DateCreate of the first row.
        /// </summary>
        public static System.DateTime GetDateCreate(FullDS DS)
        {
            if (DS == null || DS.CreateDSs.Rows.Count == 0)
                return System.DateTime.MinValue;
            else
                return ((FullDS.CreateDS)DS.CreateDSs.Select()[0]).DateCreate;
        }


        /// <summary>
        /// Adds rows that exist only in the generated dataset, all with negative IDs: data type -1,
        /// parameter kinds -1 to -7, and requirements -1 to -6 and -101. A second call on the same
        /// dataset throws on the duplicate key of data type -1.
        /// </summary>
        public static void FillSpecialInfo(WorkTemplateDS DS, string LSKName)
        {
            if (LSKName == null)
                throw new System.ArgumentNullException("LSKName");

            DS.DataTypes.AddDataType(-1, "string");

            // Kinds -1 and -5 use data type 1 from the copied lookups. The others use the string
            // type -1 added just above.
            DS.ParameterKinds.AddParameterKind(-1, "TemplateVersion", DS.DataTypes.FindByDataTypeID(1), false);
            DS.ParameterKinds.AddParameterKind(-2, "DocumentTPKind", DS.DataTypes.FindByDataTypeID(-1), false);
            DS.ParameterKinds.AddParameterKind(-3, "DocumentFormat", DS.DataTypes.FindByDataTypeID(-1), false);
			DS.ParameterKinds.AddParameterKind(-4, "DocumentStructure", DS.DataTypes.FindByDataTypeID(-1), false);
            DS.ParameterKinds.AddParameterKind(-5, "HiperLinks", DS.DataTypes.FindByDataTypeID(1), false);
            DS.ParameterKinds.AddParameterKind(-6, "DocPartStyle", DS.DataTypes.FindByDataTypeID(-1), false);
            DS.ParameterKinds.AddParameterKind(-7, "HeadsHarmony", DS.DataTypes.FindByDataTypeID(-1), false);
            // Exactly one part of kind 1 must exist, because it owns the document-level
            // requirements added below. Zero or several such parts throw.
            if (DS.PartKinds.FindByDocpartKindID(1).GetParts().Length != 1)
				throw new System.Exception(
                    "Либо в БД отсутствует описание использованной в тв.работе" + System.Environment.NewLine + "версии шаблона (требования и части),"+ 
                System.Environment.NewLine + "либо не синхронизированы базы данных на сервере!"
                    );
			WorkTemplateDS.Part TextDocPart=DS.PartKinds.FindByDocpartKindID(1).GetParts()[0];
			// Requirements -1 to -3 take positions -1, 1 and 2. Only -1, the template version with
			// an empty value, is created invisible.
			DS.Requirements.AddRequirement(-1, TextDocPart, DS.ParameterKinds.FindByDocParametreKindID(-1), string.Empty, "Версия шаблона документа", -1, false);
            DS.Requirements.AddRequirement(-2, TextDocPart, DS.ParameterKinds.FindByDocParametreKindID(-2), LSKName, "Вид творческой работы", 1, true);
            DS.Requirements.AddRequirement(-3, TextDocPart, DS.ParameterKinds.FindByDocParametreKindID(-3), "MS Word", "Формат файла творческой работы", 2, true);

			System.Collections.ArrayList Names= new System.Collections.ArrayList(); 
			System.Collections.ArrayList Ids=new System.Collections.ArrayList(); 
			// Collects the kind names and kind IDs of the direct children of the kind-1 part,
			// ordered by Number. Requirement -4 stores them as "names|ids", for example "A,B|3,5"
			// for two children. With no children the value is just "|".
			foreach (DataRow Row in DS.Parts.Select("ParentDocPartID=" + TextDocPart.DocPartID,"Number"))
			{
				WorkTemplateDS.Part GetPart=(WorkTemplateDS.Part)Row;
				Names.Add(GetPart.PartKind.DocpartKindName);
				Ids.Add(GetPart.PartKind.DocpartKindID.ToString());
			}
            DS.Requirements.AddRequirement(-4, TextDocPart, DS.ParameterKinds.FindByDocParametreKindID(-4), string.Join(",", (string[])Names.ToArray(typeof(string))) + "|" + string.Join(",", (string[])Ids.ToArray(typeof(string))), "Последовательность приведения структурных частей работы", 3, true);
			// The position is the row count minus one at this moment. With 10 copied requirements
			// (positions 4 to 13) plus the four added above, Rows.Count is 14, so the position is
			// 13.
			DS.Requirements.AddRequirement(-5, TextDocPart, DS.ParameterKinds.FindByDocParametreKindID(-6), "MS Word", "Стиль структурных частей документа", DS.Requirements.Rows.Count-1, true);
			// At least one part of kind 5 must exist; the first one found owns requirement -6.
			if (DS.PartKinds.FindByDocpartKindID(5).GetParts().Length==0)
				throw new ApplicationException("Для данного шаблона не определена Основная часть документа");
			WorkTemplateDS.Part ChapterPart=DS.PartKinds.FindByDocpartKindID(5).GetParts()[0];
			// Placed the same way. In the example above, 15 rows give position 14.
			DS.Requirements.AddRequirement(-6, ChapterPart, DS.ParameterKinds.FindByDocParametreKindID(-7), "MS Word", "Соразмерность глав", DS.Requirements.Rows.Count-1, true);
			// Requirement -101 is invisible and sits at the fixed position 101. Its value "0;0"
			// has the min;max form that TMinMaxParameter reads.
			DS.Requirements.AddRequirement(-101, TextDocPart, DS.ParameterKinds.FindByDocParametreKindID(-5), "0;0", "Количество используемых в документе гиперссылок", 101, false);
        }
	}
}
