/*
 * Checks an uploaded document against a work template stored in SQL Server and returns an HTML
 * report. Check first confirms that the database accepts this assembly version. It then parses the
 * bytes into a tree of IDocPart nodes and, when no template id is supplied, works out the template
 * from the version written in the document. Next it loads the template's part kinds, parts and
 * requirements into a WorkTemplateDS and runs each requirement against the matching document
 * parts. TValidatorsHolder picks the validator for each check by part kind and parameter, creating
 * and caching it on first use from the application config or a built-in table. Every outcome
 * becomes a message row in the DataSet, and any invalid message turns the finished report into a
 * NotCorrespondDocumentException.
 */
using System;
using System.Reflection;
using System.Xml;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Collections;
using System.Configuration;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;

using Campus.CheckRequirements.Common;
using Campus.CheckRequirements.Common.DataSets;
using Campus.CheckRequirements.MSWord;


namespace Campus.CheckRequirements
{
    /// <summary>
    /// Each instance owns its own validator cache, so validators created during one Check are
    /// reused by later calls on the same controller. Check is the entry point that runs a full
    /// document check.
    /// </summary>
    public class CheckRequirementsController
	{
        #region Тэги
        /// <summary>
        /// Part kind treated as the whole document: GetChildren returns the given part itself for
        /// it. ValidateAndSave also passes it as the wanted number, so OnceInParent lookups match
        /// every part numbered 1 or more.
        /// </summary>
        const int PartKind_Document = 1;
        #endregion

        #region Типы
        /// <summary>
        /// Check itself only ever produces the default Succeeded; every failed check leaves through
        /// one of the exceptions thrown below instead.
        /// </summary>
        public enum ResultStatus { Succeeded, InvalidVersionTemplate, ObsoleteVersionTemplate, NotCorrespondDocument }
        /// <summary>
        /// Result of a successful check: the report HTML and the template id that was actually
        /// used, which Check may have resolved from the document.
        /// </summary>
        public struct TResult
        {
            public string[] HTML;
            public int WorkTemplateID;
            public ResultStatus Status;
            public XmlDocument Document;

            /// <summary>
            /// Status defaults to Succeeded and Document to null, so Check's two-argument call
            /// yields a plain success result.
            /// </summary>
            public TResult( string[] HTML, int WorkTemplateID, ResultStatus status = ResultStatus.Succeeded, XmlDocument doc = null )
            {
                this.HTML = HTML;
                this.WorkTemplateID = WorkTemplateID;

                this.Status = status;
                this.Document = doc;
            }
        }
        /// <summary>
        /// Bundles a check result with the original file bytes and its name, so both can be carried
        /// together.
        /// </summary>
        public struct TResultSFF
        {
            /// <summary>Общий результат проверки</summary>
            public TResult ResultCommon;
            /// <summary>Исходная работа в byte[]</summary>
            public byte[] WorkFileInByte;
            /// <summary>Имя работы</summary>
            public string WorkName;

            public TResultSFF( TResult ResultCommon, byte[] WorkFileInByte, string WorkName )
            {
                this.ResultCommon = ResultCommon;
                this.WorkFileInByte = WorkFileInByte;
                this.WorkName = WorkName;
            }
        }
        /// <summary>
        /// Cache key for TValidatorsHolder. As a struct it gets field-based Equals and GetHashCode
        /// from ValueType, so two pairs built from the same numbers find the same Hashtable entry.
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

            public TPair( int doc_part, int parameter )
            {
                this.doc_part = doc_part;
                this.parameter = parameter;
            }
        }
        /// <summary>
        /// Predicate for choosing document parts by number: One is the candidate part's number and
        /// Two is the number wanted.
        /// </summary>
        private delegate bool IsAvailable( int One, int Two );
        #endregion

        #region Вспомогательные классы
        /// <summary>
        /// Hashtable from TPair to IRequirement, filled lazily. The validator descriptors are
        /// loaded on the first Get, or earlier through LoadValidators.
        /// </summary>
        private class TValidatorsHolder : Hashtable
        {
            /// <summary>
            /// Stays null until the first Get or LoadValidators; once set, neither the config nor
            /// the built-in table is read again.
            /// </summary>
            private ValidatorSection validator_section;

            /// <summary>
            /// Overwrites an existing entry instead of throwing on a duplicate key. This is what
            /// lets InitSpecialValidators run twice and lets a fallback replace a key that is
            /// already present.
            /// </summary>
            private void Add( TPair Pair, IRequirement Requirement )
            {
                lock ( this )
                {
                    if ( ContainsKey( Pair ) )
                        this[Pair] = Requirement;
                    else
                        base.Add( Pair, Requirement );
                }
            }
            /// <summary>
            /// Returns the cached validator for the pair, creating it on first request. Any failure
            /// is caught and caches TRequirementEmpty for that pair, so later requests reuse the
            /// empty handler without trying again. Failures include no descriptor found, a type
            /// name that Type.GetType cannot resolve, or an instance that is not an IRequirement.
            /// </summary>
            public IRequirement Get( int DocPart, int Parameter )
            {
                TPair pair = new TPair( DocPart, Parameter );

                InitValidatorSection();

                try
                {
                    if ( !ContainsKey( pair ) )
                    {
                        TValidatorDescriptor desc = Find( pair );
                        if ( desc != null )
                        {
                            // The assembly name is appended to the descriptor's type name. For
                            // example, TRequirementFont's entry becomes
                            // "Campus.CheckRequirements.MSWord.TRequirementFont,
                            // Campus.CheckRequirements.MSWord" before it is resolved.
                            IRequirement object_instance = (IRequirement) Activator.CreateInstance( Type.GetType( desc.ProviderType + ", Campus.CheckRequirements.MSWord" ) );
                            Add( pair, object_instance );
                        }
                        else
                            throw new InvalidOperationException();
                    }
                }
                catch
                {
                    // Logs which pair fell back to the default handler, since the check itself
                    // continues silently with it.
                    System.Diagnostics.Trace.WriteLine( "DocPart: " + DocPart.ToString() + "; Parameter: " + Parameter.ToString() + " - Загружен обработчик по умолчанию" );
                    Add( pair, new TRequirementEmpty() );
                }

                // At this point the pair is always present, either the created validator, a
                // special one, or TRequirementEmpty.
                return this[pair] as IRequirement;
            }
            /// <summary>
            /// Two passes, comparing strings built from the ints, so a descriptor written as "05"
            /// never matches 5. First an exact kind and parameter match is tried. Then it falls
            /// back to any descriptor with the same parameter whose DocPart is not an integer.
            /// Every entry in the built-in table has a numeric DocPart, so with that table only the
            /// first pass can succeed. Pair (5, 11) finds TRequirementNumChapters, while (3, 1)
            /// finds nothing and ends as TRequirementEmpty.
            /// </summary>
            private TValidatorDescriptor Find( TPair pair )
            {
                // Find by doc part and parameter
                foreach ( TValidatorDescriptor validator in validator_section.Validator )
                    if ( validator.DocPart == pair.DocPart.ToString() )
                        if ( validator.Parameter == pair.Parameter.ToString() )
                            return validator;

                // Find by parameter only
                foreach ( TValidatorDescriptor validator in validator_section.Validator )
                    if ( validator.Parameter == pair.Parameter.ToString() )
                        try
                        {
                            // Succeeds for numeric DocPart values, which are skipped here; only a
                            // DocPart that fails to parse counts as applying to every part kind.
                            int.Parse( validator.DocPart );
                        }
                        catch
                        {
                            return validator;
                        }

                return null;
            }
            /// <summary>
            /// Runs its body once. A "ValidatorSection" from the application config takes
            /// precedence, and the built-in table is used only when the config yields none. The
            /// special validators are added in both cases.
            /// </summary>
            private void InitValidatorSection()
            {
                if ( validator_section == null )
                {
                    // The "as" cast means a section of any other type is treated like a missing
                    // one.
                    validator_section = ConfigurationSettings.GetConfig( "ValidatorSection" ) as ValidatorSection;

                    if ( validator_section == null )
                        InitValidatorSectionFromCode();

                    // On the built-in path InitValidatorSectionFromCode has already added these.
                    // Add overwrites, so the second call only replaces the same two entries.
                    InitSpecialValidators();
                }
            }
            /// <summary>
            /// Does nothing when a section is already loaded, including one that came from the
            /// config. In that case the attribute values below are not set here either.
            /// </summary>
            internal void InitValidatorSectionFromCode()
            {
                if ( validator_section == null )
                {
                    validator_section = new ValidatorSection();

                    // Each descriptor is (part kind, parameter kind, validator type), all as
                    // strings. Negative parameters select checks on the document itself;
                    // GetTemplateVersion, for example, asks for parameter -1 on the root part. One
                    // validator type may serve several part kinds, as TRequirementTableRows does
                    // for parameter 10.
                    validator_section.Validator = new TValidatorDescriptor[]
                    {
                        new TValidatorDescriptor("1", "-1", "Campus.CheckRequirements.MSWord.TRequirementTemplateVersion"),
                        new TValidatorDescriptor("1", "-2", "Campus.CheckRequirements.MSWord.TRequirementDocumentTPKind"),
                        new TValidatorDescriptor("1", "-3", "Campus.CheckRequirements.MSWord.TRequirementDocumentFormat"),
                        new TValidatorDescriptor("1", "-4", "Campus.CheckRequirements.MSWord.TRequirementDocumentStructure"),
                        new TValidatorDescriptor("1", "-5", "Campus.CheckRequirements.MSWord.TRequirementNumHLinks"),
                        
                        new TValidatorDescriptor("1", "1", "Campus.CheckRequirements.MSWord.TRequirementFont"),
                        new TValidatorDescriptor("1", "2", "Campus.CheckRequirements.MSWord.TRequirementFontSize"),
                        new TValidatorDescriptor("1", "3", "Campus.CheckRequirements.MSWord.TRequirementLineSpacing"),
                        new TValidatorDescriptor("1", "4", "Campus.CheckRequirements.MSWord.TRequirementMarTop"),
                        new TValidatorDescriptor("1", "5", "Campus.CheckRequirements.MSWord.TRequirementMarBottom"),
                        new TValidatorDescriptor("1", "6", "Campus.CheckRequirements.MSWord.TRequirementMarLeft"),
                        new TValidatorDescriptor("1", "7", "Campus.CheckRequirements.MSWord.TRequirementMarRight"),
                        new TValidatorDescriptor("1", "8", "Campus.CheckRequirements.MSWord.TRequirementParagraph"),
                        new TValidatorDescriptor("1", "9", "Campus.CheckRequirements.MSWord.TRequirementPageCount"),

                        new TValidatorDescriptor("7", "10", "Campus.CheckRequirements.MSWord.TRequirementGlossaryNumPoints"),
                        new TValidatorDescriptor("8", "10", "Campus.CheckRequirements.MSWord.TRequirementTableRows"),
                        new TValidatorDescriptor("9", "10", "Campus.CheckRequirements.MSWord.TRequirementAppendixNumPoints"),

                        new TValidatorDescriptor("1", "11", "Campus.CheckRequirements.MSWord.TRequirementDocumentNumChildren"),

                        new TValidatorDescriptor("5", "11", "Campus.CheckRequirements.MSWord.TRequirementNumChapters"),

                        new TValidatorDescriptor("4", "9", "Campus.CheckRequirements.MSWord.TRequirementSubPageCount"),
                        new TValidatorDescriptor("5", "9", "Campus.CheckRequirements.MSWord.TRequirementSubPageCount"),
                        new TValidatorDescriptor("6", "9", "Campus.CheckRequirements.MSWord.TRequirementSubPageCount"),

                        new TValidatorDescriptor("1", "-6", "Campus.CheckRequirements.MSWord.TRequirementDocPartStyle"),

                        new TValidatorDescriptor("5", "-7", "Campus.CheckRequirements.MSWord.TRequirementHeadsHarmony"),

                        new TValidatorDescriptor("16", "10", "Campus.CheckRequirements.MSWord.TRequirementInetResources"),

                        new TValidatorDescriptor("17", "10", "Campus.CheckRequirements.MSWord.TRequirementTableRows"),
                        new TValidatorDescriptor("18", "10", "Campus.CheckRequirements.MSWord.TRequirementTableRows"),
                        new TValidatorDescriptor("19", "10", "Campus.CheckRequirements.MSWord.TRequirementTableRows"),
                        new TValidatorDescriptor("20", "10", "Campus.CheckRequirements.MSWord.TRequirementTableRows"),
                        new TValidatorDescriptor("21", "10", "Campus.CheckRequirements.MSWord.TRequirementTableRows"),
                        new TValidatorDescriptor("22", "10", "Campus.CheckRequirements.MSWord.TRequirementTableRows"),
                        new TValidatorDescriptor("23", "10", "Campus.CheckRequirements.MSWord.TRequirementTableRows"),
                        new TValidatorDescriptor("24", "10", "Campus.CheckRequirements.MSWord.TRequirementTableRows"),
                        new TValidatorDescriptor("25", "10", "Campus.CheckRequirements.MSWord.TRequirementTableRows"),
                        new TValidatorDescriptor("26", "10", "Campus.CheckRequirements.MSWord.TRequirementTableRows"),
                        new TValidatorDescriptor("27", "10", "Campus.CheckRequirements.MSWord.TRequirementTableRows")
                    };

                    #region Почему-то не конфигурируется переопределение аттрибутов
                    // Attribute values are passed to ValidatorAttributeSection as name/value
                    // string pairs, and in this file only on this built-in path.
                    ValidatorAttributeSection.Set( new TValidatorAttributeDescriptor[] 
                    {
                         new TValidatorAttributeDescriptor("PageCount_TimeWait", "4000")
                        ,new TValidatorAttributeDescriptor("Font_MaxCount", "1000000")
                        ,new TValidatorAttributeDescriptor("Font_MaxPercent", "10")
                        ,new TValidatorAttributeDescriptor("FontSize_MaxCount", "1000000")
                        ,new TValidatorAttributeDescriptor("FontSize_MaxPercent", "15")
                        ,new TValidatorAttributeDescriptor("Space_MaxDifference", "5")
                        ,new TValidatorAttributeDescriptor("LineSpacing_MaxDifference", "5")
                        ,new TValidatorAttributeDescriptor("LineSpacing_MaxCount", "1000000")
                        ,new TValidatorAttributeDescriptor("LineSpacing_MaxPercent", "15")
                        ,new TValidatorAttributeDescriptor("Paragraph_MaxDifference", "5")
                        ,new TValidatorAttributeDescriptor("Paragraph_MaxCount", "5000")
                        ,new TValidatorAttributeDescriptor("Paragraph_MaxPercent", "25.0")

                        ,new TValidatorAttributeDescriptor("SymbolPerPage","2100")

                        ,new TValidatorAttributeDescriptor("DifferenceLimit","5")
                    } ); 
                    #endregion

                    // Puts the directly constructed validators for (1, -1) and (1, -4) into the
                    // cache immediately, after the table has been assigned.
                    InitSpecialValidators();
                }
            }
            /// <summary>
            /// Because these pairs are cached before any Get, Get never runs Find or reflection for
            /// them, and a config descriptor for either pair is never used.
            /// </summary>
            private void InitSpecialValidators()
            {
                Add( new TPair( 1, -1 ), new TRequirementTemplateVersion() );
                Add( new TPair( 1, -4 ), new TRequirementDocumentStructure() );
            }
        }
        #endregion

        /// <summary>
        /// Lives as long as the controller, so the validators it creates are shared by all Check
        /// calls on this instance.
        /// </summary>
        TValidatorsHolder ValidatorsHolder = new TValidatorsHolder();

        /// <summary>
        /// Order matters: the extension is checked first, then the database version, which needs a
        /// database round trip, and only then the document bytes. An empty document therefore still
        /// costs one query. The EndsWith test is case-sensitive, so only a lowercase "sff" ending
        /// is rejected.
        /// </summary>
        public TResult Check( string ConnectionString, int TPKindID, DateTime CurrDate, byte[] Document, string LessonSubKind, string Extention, int WorkTemplateID, int LessonID, int StudyContractID, string Theme, string Technolog )
        {
            // Проверка sff-файла
            if ( Extention.EndsWith( "sff" ) )
                throw new Exception( "Работа с файлами sff не поддерживается, необходимо загрузить документ." );

            // Проверка доступности версии сборки в БД
            if ( !IsDllVersionAvailable( ConnectionString ) )
                throw new Exception( "В БД данной версии не допускается исполнение ПО текущей версии" );

            // Проверка содержимого подлежащего проверке документа
            if ( Document == null || Document.Length == 0 ) throw new ApplicationException( "Неверное значение параметра с содержимым творческой работы" );

            // Both the provider and the parsed tree are disposed when Check ends, on success or on
            // any exception, with the tree disposed before the provider.
            using ( TDocProvider DocProvider = new TDocProvider() )
            using ( IDocPart RootDocPart = DocProvider.GetDocPartTree( Document, Extention ) )
            {
                // A document with no top-level parts is rejected before any template lookup.
                if ( RootDocPart.GetChildren().Length == 0 )
                    throw new Exception( "В документе не обнаружены структурные части, вероятно, он пуст." );

                // Если WorkTemplateID не передан, то нужно попытаться его определить
                if ( WorkTemplateID == 0 )
                {
                    // The version comes from the validator registered for parameter -1, through
                    // GetTemplateVersion.
                    int DocWorkTemplateVersion = GetTemplateVersion( RootDocPart );// бросает исключение, если версия шаблона не задана

                    // For an outdated template, both the document's version and the current ready
                    // version are reported in the exception. The word in the message is
                    // "дипломной" when TPKindID is 161 or 162 and "творческой" otherwise.
                    if ( IsWorkTemplateActual( ConnectionString, RootDocPart, TPKindID, CurrDate, DocWorkTemplateVersion ) == false )
                    {
                        // бросает исключение, если отсутствует необходимая информация
                        int ActualVersion = GetWorkTemplateActualVersion( ConnectionString, TPKindID );

                        throw new ObsoleteVersionTemplateException( DocWorkTemplateVersion, ActualVersion, "Для оформления " + ( ( new[] { 161, 162 }.Contains( TPKindID ) ) ? "дипломной" : "творческой" ) + " работы доступна версия № " + ActualVersion.ToString() + " документа" );
                    }
                    else
                    {
                        // GetWorkTemplateID turns a missing row into 0, which the next check
                        // converts into WrongBaseInfoException.
                        WorkTemplateID = GetWorkTemplateID( ConnectionString, TPKindID, DocWorkTemplateVersion );// бросается исключение, если информация не обнаружена

                        if ( WorkTemplateID == 0 )
                            throw new WrongBaseInfoException( "В словаре шаблонов творческих работ отсутствует необходимая информация." + Environment.NewLine + "Нет возможности сформировать рецензию-рейтинг." );
                    }
                }

                // The DataSet is filled between BeginInit and EndInit. The finally block still
                // accepts changes and ends initialisation if a fill step throws, and the exception
                // then leaves Check.
                using ( WorkTemplateDS DS = new WorkTemplateDS() )
                {
                    try
                    {
                        DS.BeginInit();
                        DS.Clear();
                        FillDataSet( ConnectionString, DS, WorkTemplateID );
                        FullService.FillSpecialInfo( DS, LessonSubKind);
                        // FillExtraInfo throws when no row is found, so the report builders can
                        // rely on ExtraInfos holding at least row 0.
                        FillExtraInfo( ConnectionString, DS, LessonID, StudyContractID, Theme, Technolog );
                    }
                    finally
                    {
                        DS.AcceptChanges();
                        DS.EndInit();
                    }

                    // Font names keyed by FontID are handed to TFontParameter before any
                    // requirement is validated. A repeated FontID would make SortedList.Add throw.
                    SortedList Fonts = new SortedList();
                    foreach ( WorkTemplateDS.Font Font in DS.Fonts.Select() )
                        Fonts.Add( Font.FontID, Font.FontName );

                    TFontParameter.Init( Fonts );

                    // Requirements run in DocRequirementPosition order, which FillDataSet assigns
                    // from 4 upward in query order. Each call adds its messages to DS.Messages, so
                    // message numbers follow this order.
                    foreach ( WorkTemplateDS.Requirement Requirement in DS.Requirements.Select( "", "DocRequirementPosition" ) )
                        ValidateAndSave( DS, RootDocPart, Requirement );

                    // The report is built from every message before validity is checked, so a
                    // failing document gets the same report as a passing one.
                    string[] HTML = new string[] { CreateReport( DS, DocProvider, RootDocPart ) };

                    // Any message stored with Valid = false fails the whole document. The
                    // exception carries the main report and the comment report, which lists the
                    // descriptions.
                    if ( DS.Messages.Select( "Valid=false" ).Length > 0 )
                    {
                        string typeStr = ( new[] { 161, 162 }.Contains( TPKindID ) ) ? "дипломной" : "творческой";
                        throw new NotCorrespondDocumentException( "Структура " + typeStr + " работы не соответствует шаблону", new string[] { HTML[0], CreateCommentReport( DS ) } );
                    }

                    // Returns one HTML string and the template id used, which may have been
                    // resolved from the document above.
                    return new TResult( HTML, WorkTemplateID );
                }
            }
        }

        #region Вспомогательные методы

        private bool IsDllVersionAvailable( string ConnectionString )
        {
            try
            {
                string DBVersion = GetDBVersion( ConnectionString );

                return DBVersion.IndexOf( GetAssembleVersion() ) >= 0;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The version is a fixed string compared with the dbInfo row, not read from the assembly's
        /// metadata.
        /// </summary>
        public string GetAssembleVersion()
        {
            return "1.0.0.9";
        }

        /// <summary>
        /// Reads the value stored under the key 'CheckRequirements'. If no row exists,
        /// ExecuteScalar returns null and ToString throws. Every failure is written to the trace as
        /// a warning and rethrown.
        /// </summary>
        private string GetDBVersion( string ConnectionString )
        {
            string SQL = "select [Value] from dbProgressDoc..dbInfo (nolock) where [Key] = 'CheckRequirements'";

            try
            {
                return ExecuteScalar( ConnectionString, SQL ).ToString();
            }
            catch ( Exception e )
            {
                System.Diagnostics.Trace.WriteLine( e.Message, "Warning" );

                throw e;
            }
        }

        /// <summary>
        /// Looks up the kind through the creative work's CurrMarkID. Any failure, including a
        /// missing row whose null cannot be unboxed, returns 40.
        /// </summary>
        private int GetTPKindID( string ConnectionString, Guid CreativeWorkID )
        {
            string SQL = "select tpk.TPKindID from dbProgressDoc..CreativeWork cw (nolock) join dbProgressDoc..vwTPKind tpk (nolock) on tpk.CurrMarkID=cw.CurrMarkID where cw.CreativeWorkID='" + CreativeWorkID.ToString() + "'";

            try
            {
                return ( int ) ExecuteScalar( ConnectionString, SQL );
            }
            catch
            {
                return 40;
            }
        }

        /// <summary>
        /// Same lookup keyed by template id, with the same fallback of 40 on any failure.
        /// </summary>
        private int GetTPKindID( string ConnectionString, int WorkTemplateID )
        {
            string SQL = "select TPKindID from dbProgressDoc..WorkTemplate (nolock) where WorkTemplateID=" + WorkTemplateID.ToString();

            try
            {
                return ( int ) ExecuteScalar( ConnectionString, SQL );
            }
            catch
            {
                return 40;
            }
        }

        /// <summary>
        /// True when at least one template exists for the kind; any query or cast failure yields
        /// false.
        /// </summary>
        private bool IsExistsWorkTemplate( string ConnectionString, int TPKindID )
        {
            string SQL = "select count(*) from dbProgressDoc..WorkTemplate (nolock)where TPKindID=" + TPKindID.ToString();

            try
            {
                return ( ( int ) ExecuteScalar( ConnectionString, SQL ) ) > 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// A version is current when it equals the highest ready version. Otherwise it is still
        /// accepted while the next version's ActionDateOfPreviousVersion is on or after CurrDate.
        /// For example, with document version 3 and ready version 4, version 3 stays valid until
        /// that date on version 4 has passed. If version 4 has no row, the scalar is null, the
        /// lifted comparison is false and the template counts as outdated.
        /// </summary>
        private bool IsWorkTemplateActual( string ConnectionString, IDocPart RootDocPart, int TPKindID, DateTime CurrDate, int TemplateVersion )
        {
            // Максмальная версия является действующей
            if ( GetWorkTemplateActualVersion( ConnectionString, TPKindID ) == TemplateVersion )
                return true;

            // Дата утверждения следующей версии не наступила
            DateTime? ActionDateOfNextVersion = ( DateTime? ) ExecuteScalar( ConnectionString, "select ActionDateOfPreviousVersion from dbProgressDoc..WorkTemplate (nolock) where TPKindID=" + TPKindID.ToString() + " and Version=" + ( TemplateVersion + 1 ).ToString() );
            return ( ActionDateOfNextVersion >= CurrDate );
        }

        /// <summary>
        /// Only rows with Ready = 1 count. With no such row the aggregate returns NULL, and the
        /// cast throws instead of returning a version.
        /// </summary>
        private int GetWorkTemplateActualVersion( string ConnectionString, int TPKindID )
        {
            string SQL = "select Max(Version) from dbProgressDoc..WorkTemplate (nolock) where TPKindID=" + TPKindID.ToString() + " and Ready = 1";

            return ( int ) ExecuteScalar( ConnectionString, SQL );
        }

        /// <summary>
        /// Turns the validator's text result into an int. A result of "3" gives 3. A null result
        /// raises ArgumentNullException, "3a" raises FormatException and "99999999999" raises
        /// OverflowException, and each becomes InvalidVersionTemplateException. Any other exception
        /// passes through as is.
        /// </summary>
        private int GetTemplateVersion( IDocPart RootDocPart )
        {
            int Result;

            try
            {
                Result = int.Parse( Validate( RootDocPart, -1, String.Empty ).Result );
            }
            catch ( System.ArgumentNullException )
            {
                throw new InvalidVersionTemplateException( "Отсутствует информация о версии шаблона" );
            }
            catch ( System.FormatException )
            {
                throw new InvalidVersionTemplateException( "Версия шаблона докумена имеет недопустимое значение" );
            }
            catch ( System.OverflowException )
            {
                throw new InvalidVersionTemplateException( "Версия шаблона докумена имеет недопустимое значение" );
            }

            return Result;
        }

        /// <summary>
        /// When no template matches the kind and version, ExecuteScalar returns null and unboxing
        /// it throws NullReferenceException, which is mapped to 0 here.
        /// </summary>
        private int GetWorkTemplateID( string ConnectionString, int TPKindID, int Version )
        {
            string SQL = "select WorkTemplateID from dbProgressDoc..WorkTemplate (nolock) where TPKindID=" + TPKindID.ToString() + " and Version=" + Version.ToString();

            try
            {
                return ( int ) ExecuteScalar( ConnectionString, SQL );
            }
            catch ( System.NullReferenceException )
            {// не определен для TPKindID типовой шаблон с определенной версией, либо запрос к системному представлению возвратил пустое значение
                return 0;
            }
        }

        /// <summary>
        /// True when at least one creative work has this CurrMarkID.
        /// </summary>
        private bool IsExistsCreativeWork( string ConnectionString, Guid CurrMarkID )
        {
            string SQL = "select count(*) from dbProgressDoc..CreativeWork (nolock) where CurrMarkID='" + CurrMarkID.ToString() + "'";

            return ( ( int ) ExecuteScalar( ConnectionString, SQL ) ) > 0;
        }

        /// <summary>
        /// Unlike GetWorkTemplateID, a missing row is checked for explicitly and gives 0 without
        /// relying on the exception.
        /// </summary>
        private int GetCreativeWorkWorkTemplateID( string ConnectionString, Guid CurrMarkID )
        {
            string SQL = "select WorkTemplateID from dbProgressDoc..CreativeWork (nolock) where CurrMarkID='" + CurrMarkID.ToString() + "'";

            try
            {
                object o = ExecuteScalar( ConnectionString, SQL );
                return ( o == null ) ? 0 : ( int ) o;
            }
            catch ( System.NullReferenceException )
            {// не определен для TPKindID типовой шаблон с определенной версией, либо запрос к системному представлению возвратил пустое значение
                return 0;
            }
        }

        /// <summary>
        /// Opens a new connection for every call and closes it when done. The result is the first
        /// column of the first row, or null when the query returns no rows.
        /// </summary>
        private object ExecuteScalar( string ConnectionString, string SQL )
        {
            using ( SqlConnection Connection = new SqlConnection( ConnectionString ) )
            {
                Connection.Open();

                using ( SqlCommand Command = new SqlCommand( SQL, Connection ) )
                {
                    return Command.ExecuteScalar();
                }
            }
        }

        /// <summary>
        /// Wraps a value in single quotes and doubles any quote inside it, so it's becomes 'it''s'.
        /// </summary>
        private string QuotedStr( string Value )
        {
            return "'" + Value.Replace( "'", "''" ) + "'";
        }

        /// <summary>
        /// Sends six SELECTs as one batch and reads the result sets in that exact order with
        /// NextResult, so the query order and the read order must change together. Lookup tables
        /// are loaded first because later rows are linked through FindByDataTypeID, FindByDocPartID
        /// and FindByDocParametreKindID. Parts and requirements are limited to the given template.
        /// </summary>
        private void FillDataSet( string ConnectionString, WorkTemplateDS DS, int WorkTemplateID )
        {
            string SQL = "select DataTypeID, DataTypeName from dbProgressDoc..lst_DataType (nolock) " +
                "select FontID, FontName from dbProgressDoc..lst_Font (nolock) " +
                "select DocParametreKindID, DocParametreKindName, DataTypeID, OnceInParent from dbProgressDoc..lst_DocParametreKind (nolock) " +
                "select DocpartKindID, DocpartKindName from dbProgressDoc..lst_DocpartKind (nolock) " +
                "select DocPartID, ParentDocPartID, DocpartKindID, Number from dbProgressDoc..DocPart (nolock) where WorkTemplateID=" + WorkTemplateID.ToString() +
                " select DocRequirementID, DocPartID, DocParametreKindID, Value, DocRequirementName, IsVisible from dbProgressDoc..DocRequirement (nolock) where DocPartID in (select DocPartID from dbProgressDoc..DocPart (nolock) where WorkTemplateID=" + WorkTemplateID.ToString() + ") order by DocRequirementPosition";

            using ( SqlConnection Connection = new SqlConnection( ConnectionString ) )
            {
                Connection.Open();

                using ( SqlCommand Command = new SqlCommand( SQL, Connection ) )
                using ( SqlDataReader DataReader = Command.ExecuteReader() )
                {
                    while ( DataReader.Read() )
                        DS.DataTypes.AddDataType( ( int ) DataReader[ "DataTypeID" ], ( string ) DataReader[ "DataTypeName" ] );

                    DataReader.NextResult();
                    while ( DataReader.Read() )
                        DS.Fonts.AddFont( ( int ) DataReader[ "FontID" ], ( string ) DataReader[ "FontName" ] );

                    DataReader.NextResult();
                    while ( DataReader.Read() )
                        DS.ParameterKinds.AddParameterKind( ( int ) DataReader[ "DocParametreKindID" ], ( string ) DataReader[ "DocParametreKindName" ], DS.DataTypes.FindByDataTypeID( ( int ) DataReader[ "DataTypeID" ] ), ( bool ) DataReader[ "OnceInParent" ] );

                    DataReader.NextResult();
                    while ( DataReader.Read() )
                        DS.PartKinds.AddPartKind( ( int ) DataReader[ "DocpartKindID" ], ( string ) DataReader[ "DocpartKindName" ] );

                    DataReader.NextResult();
                    while ( DataReader.Read() )
                    {
                        WorkTemplateDS.Part Part = DS.Parts.NewPart();
                        Part.DocPartID = ( int ) DataReader[ "DocPartID" ];

                        // Top-level parts have a NULL parent; they are stored as null, which
                        // IsLast treats as always last.
                        object ParentDocPartID = DataReader[ "ParentDocPartID" ];
                        if ( ParentDocPartID == DBNull.Value )
                            Part.SetParentDocPartIDNull();
                        else
                            Part.ParentDocPartID = ( int ) ParentDocPartID;

                        Part.DocpartKindID = ( int ) DataReader[ "DocpartKindID" ];
                        Part.Number = ( int ) DataReader[ "Number" ];
                        DS.Parts.AddPart( Part );
                    }

                    DataReader.NextResult();
                    // Because Position is pre-incremented, the first requirement row gets 4 and
                    // the second gets 5.
                    int Position = 3;// 1 - шаблон, 2 - подписи
                    while ( DataReader.Read() )
                        DS.Requirements.AddRequirement( ( int ) DataReader[ "DocRequirementID" ], DS.Parts.FindByDocPartID( ( int ) DataReader[ "DocPartID" ] ), DS.ParameterKinds.FindByDocParametreKindID( ( int ) DataReader[ "DocParametreKindID" ] ), ( string ) DataReader[ "Value" ], ( string ) DataReader[ "DocRequirementName" ], ++Position, ( bool ) DataReader[ "IsVisible" ] );

                    // Moves past the last result set; there is nothing further to read.
                    DataReader.NextResult();
                }
            }
        }

        /// <summary>
        /// Runs the parameterised query held in rsData.qExtraInfo and adds one ExtraInfo row per
        /// result row. Theme and Technolog come from the caller rather than the database. No rows
        /// at all raises ExtraInfosMissedException.
        /// </summary>
        private void FillExtraInfo( string ConnectionString, WorkTemplateDS DS, int LessonID, int StudyContractID, string Theme, string Technolog )
        {
            using ( SqlConnection cn = new SqlConnection( ConnectionString ) )
            {
                cn.Open();
                using ( SqlCommand cm = new SqlCommand( rsData.qExtraInfo, cn ) )
                {
                    cm.Parameters.AddWithValue( "@LessonID", LessonID );
                    cm.Parameters.AddWithValue( "@StudyContractID", StudyContractID );

                    using ( SqlDataReader dr = cm.ExecuteReader() )
                    {
                        while ( dr.Read() )
                        {
                            DS.ExtraInfos.AddExtraInfo( dr[ "ModDiscip" ].ToString(), Theme, dr[ "Student" ].ToString(), dr[ "Filial" ].ToString(), dr[ "StudyGroup" ].ToString(), dr[ "ContractNumber" ].ToString(), Technolog, dr[ "LessonSubkind" ].ToString() );
                        }
                    }
                }

                if ( DS.ExtraInfos.Rows.Count == 0 )
                    throw new ExtraInfosMissedException( "ExtraInfos not found" );
            }
        }

        /// <summary>
        /// Loads two result sets into ds, renamed through the table mappings: per-criterion marks
        /// as "Rating" and one total row as "Mark". The SqlDataAdapter opens and closes the
        /// connection itself. In the total, MarkKindID 10 counts as 0 in the sum and is also the
        /// fallback when no lst_Rule range contains the sum.
        /// </summary>
        private void FillRating( string connectionString, WorkTemplateDS ds, int workTemplateID, Guid currMarkID )
        {
            string cmdText = @"select cm.CriteriaID, crt.Number, cr.CriteriaName, cm.MarkKindID, crd.Comment  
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
            using ( SqlConnection connection = new SqlConnection( connectionString ) )
            {
                // String.Format puts the template id into {0} and the CurrMarkID into {1} in both
                // queries.
                SqlDataAdapter adapter = new SqlDataAdapter( String.Format( cmdText, workTemplateID, currMarkID ), connection );
                adapter.TableMappings.Add( "Table", "Rating" );
                adapter.TableMappings.Add( "Table1", "Mark" );
                adapter.Fill( ds );
            }
        }

        /// <summary>
        /// The validator is chosen by the kind of the document part being checked and the
        /// parameter. The result's Result text and Error flag feed both AddMessage and
        /// GetTemplateVersion.
        /// </summary>
        private TRequirementResult Validate( IDocPart DocPart, int Parameter, string ParameterValue )
        {
            IRequirement Validator = ValidatorsHolder.Get( DocPart.GetKind(), Parameter );

            TRequirementResult hz = Validator.Validate( DocPart, Parameter, ParameterValue );

            return hz;
        }
        /// <summary>
        /// The validator is still chosen by the document part's own kind, while Kind, the template
        /// part's kind, is passed on to the validator.
        /// </summary>
        private TRequirementResult Validate( IDocPart DocPart, int Kind, int Parameter, string ParameterValue )
        {
            IRequirement Validator = ValidatorsHolder.Get( DocPart.GetKind(), Parameter );
            return Validator.Validate( DocPart, Kind, Parameter, ParameterValue );
        }

        /// <summary>
        /// Finds the document parts a requirement applies to, validates each one, and records a
        /// message per result. An OnceInParent requirement is checked on every part of its parent's
        /// kind, numbered 1 or more. Any other requirement is checked on parts of its own kind at
        /// the template part's relative number, or at that number and above when the template part
        /// is the last of its siblings.
        /// </summary>
        private IList<TRequirementResult> ValidateAndSave( WorkTemplateDS DS, IDocPart RootDocPart, WorkTemplateDS.Requirement Requirement )
        {
            List<TRequirementResult> res = new List<TRequirementResult>();

            // Определить часть(и) объекта проверки
            IDocPart[] DocParts = null;

            if ( Requirement.ParameterKind.OnceInParent )
            {
                // Searches for parts of the parent template part's kind, with PartKind_Document as
                // the number and more allowed. If the parent's kind is the document kind itself,
                // only the root is checked.
                DocParts = GetChildren( RootDocPart, DS.Parts.FindByDocPartID( Requirement.Part.ParentDocPartID ).DocpartKindID, PartKind_Document, true );
                foreach ( IDocPart DocPart in DocParts )
                {
                    // Here the template part's kind is passed through, since the part being
                    // validated is the parent rather than a part of that kind.
                    TRequirementResult result = Validate( DocPart, Requirement.Part.DocpartKindID, Requirement.ParameterKind.DocParametreKindID, Requirement.Value );
                    AddMessage( DS, Requirement, result );

                    // для errAnno
                    if ( result.Error && result.InvalidNodes == null )
                        result.InvalidNodes = new[] { new System.Tuple<XmlNode, string>( ( DocPart as TDocPart ).Node, string.Join( ";", result.Description ) ) };

                    // When a failing result carries no nodes of its own, it gets the part's whole
                    // XML node with the descriptions joined by ";". Check itself uses only the
                    // messages written to DS, not this list.
                    res.Add( result );
                }
            }
            else
            {
                // Converts the template number to a position among parts of the same kind. If that
                // kind's parts are numbered 5, 6 and 7, a requirement on part 6 gives 6 - 5 + 1 =
                // 2 and matches document parts numbered 2.
                int Number = Requirement.Part.Number - GetFirstNumber( DS, Requirement.Part.PartKind ) + 1;
                // If this is the last template part under its parent, document parts numbered
                // above it are also matched, so extra parts are checked by the last template
                // part's requirements.
                bool IsLast = this.IsLast( Requirement.Part );

                DocParts = GetChildren( RootDocPart, Requirement.Part.DocpartKindID, Number, IsLast );
                foreach ( IDocPart DocPart in DocParts )
                {
                    TRequirementResult result = Validate( DocPart, Requirement.ParameterKind.DocParametreKindID, Requirement.Value );
                    AddMessage( DS, Requirement, result );

                    // для errAnno
                    if ( result.Error && result.InvalidNodes == null )
                        result.InvalidNodes = new[] { new System.Tuple<XmlNode, string>( ( DocPart as TDocPart ).Node, string.Join( ";", result.Description ) ) };

                    res.Add( result );
                }
            }

            return res;
        }

        /// <summary>
        /// Visible requirements always produce a message; hidden ones only when they fail. The
        /// message number is the current row count, so the first message is 0, the next 1, and so
        /// on. Each description string becomes a row linked to that message.
        /// </summary>
        private void AddMessage( WorkTemplateDS DS, WorkTemplateDS.Requirement Requirement, TRequirementResult RequirementResult )
        {
            // Для недопустимого значения показывать всегда
            if ( Requirement.IsVisible || RequirementResult.Error )
            {
                WorkTemplateDS.Message Message = DS.Messages.AddMessage( DS.Messages.Count, Requirement.DocRequirementName, RequirementResult.Result, !RequirementResult.Error );

                if ( RequirementResult.Description != null && RequirementResult.Description.Length > 0 )
                    foreach ( string Description in RequirementResult.Description )
                        DS.Descriptions.AddDescription( Message, Description );
            }
        }

        /// <summary>
        /// A part without a parent always counts as last. Otherwise its Number is compared with how
        /// many parts share its parent: with three siblings numbered 1 to 3, the part numbered 3
        /// gives 3 &gt;= 3 and is last.
        /// </summary>
        private bool IsLast( WorkTemplateDS.Part Part )
        {
            if ( Part.IsParentDocPartIDNull() )
                return true;

            return Part.Number >= Part.Table.Select( "ParentDocPartID=" + Part.ParentDocPartID.ToString() ).Length;
        }

        /// <summary>
        /// For the document kind the given part is returned whatever the number. Otherwise matching
        /// parts are searched at every depth below it, with an exact number or a number at least as
        /// large depending on IsAvailableMore.
        /// </summary>
        private IDocPart[] GetChildren( IDocPart DocPart, int Kind, int Number, bool IsAvailableMore )
        {
            if ( Kind == PartKind_Document )
                return new IDocPart[] { DocPart };

            return GetAllChildren( DocPart, Kind, Number, IsAvailableMore ? new IsAvailable( IsEqualOrMore ) : new IsAvailable( IsEqual ) );
        }
        private bool IsEqual( int One, int Two )
        {
            return One == Two;
        }
        /// <summary>
        /// Used when extra document parts beyond the template's last one should be checked too.
        /// </summary>
        private bool IsEqualOrMore( int One, int Two )
        {
            return ( One >= Two );
        }
        /// <summary>
        /// Looks at direct children of the given kind only, keeping those whose number passes
        /// is_available.
        /// </summary>
        private IDocPart[] GetChildren( IDocPart DocPart, int Kind, int Number, IsAvailable is_available )
        {
            ArrayList Children = new ArrayList();

            foreach ( IDocPart Child in DocPart.GetChildren( Kind ) )
            {
                if ( is_available( Child.GetNumber(), Number ) )
                    Children.Add( Child );
            }

            return Children.ToArray( typeof( IDocPart ) ) as IDocPart[];
        }

        /// <summary>
        /// Depth-first search that never includes the starting part. For each node it first adds
        /// the matching direct children, then the matches from each child's subtree in child order.
        /// A matching part nested inside another matching part is therefore returned as well.
        /// </summary>
        private IDocPart[] GetAllChildren( IDocPart DocPart, int Kind, int Number, IsAvailable is_available )
        {
            Func<IDocPart, IEnumerable<IDocPart>> findChildren = null;

            findChildren = p =>
            {
                var part_children = new List<IDocPart>();

                var part_children_temp = p.GetChildren();
                var deep_children = part_children_temp.Where( ch => ch.GetKind() == Kind && is_available( ch.GetNumber(), Number ) );
                part_children.AddRange( deep_children );

                Array.ForEach( part_children_temp, ch =>
                    {
                        part_children.AddRange( findChildren( ch ) );
                    } );

                return part_children;
            };

            return findChildren( DocPart ).ToArray();
        }

        /// <summary>
        /// Smallest Number among template parts of this kind; Int32.MaxValue is returned when the
        /// kind has no parts.
        /// </summary>
        private int GetFirstNumber( WorkTemplateDS DS, WorkTemplateDS.PartKind PartKind )
        {
            int FirstNumber = Int32.MaxValue;

            foreach ( WorkTemplateDS.Part Part in PartKind.GetParts() )
                FirstNumber = Math.Min( FirstNumber, Part.Number );

            return FirstNumber;
        }

        /// <summary>
        /// Reads ReportTemplate.Xml from the directory holding this assembly. It fills fixed
        /// placeholders from the first ExtraInfo row, each value prefixed by a space, and adds one
        /// row per message showing "да" or "нет" for validity. Any failure, including a missing
        /// file or no ExtraInfo row, is wrapped in a generic Exception.
        /// </summary>
        private string CreateHTMLReport( WorkTemplateDS DS, TDocProvider DocProvider, IDocPart RootDocPart )
        {
            try
            {
                string Template = Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location ) + "\\ReportTemplate.Xml";
                string TemplateContent = string.Empty;

                using ( StreamReader sr = File.OpenText( Template ) )
                {
                    TemplateContent = sr.ReadToEnd();
                    sr.Close();
                }

                WorkTemplateDS.ExtraInfo ExtraInfo = DS.ExtraInfos.Select()[ 0 ] as WorkTemplateDS.ExtraInfo;

                // Статические параметры
                TReport.TStaticParams StaticParams = new TReport.TStaticParams();
                StaticParams.Add( "{Discip}", " " + ExtraInfo.ModDiscip );
                StaticParams.Add( "{Theme}", " " + ExtraInfo.Theme );
                StaticParams.Add( "{Student}", " " + ExtraInfo.Student );
                StaticParams.Add( "{Filial}", " " + ExtraInfo.Filial );
                StaticParams.Add( "{StudyGroup}", " " + ExtraInfo.StudyGroup );
                StaticParams.Add( "{ContractNumber}", " " + ExtraInfo.ContractNumber );
                StaticParams.Add( "{Technolog}", " " + ExtraInfo.Technolog );

                // Динамические параметры
                TReport.TDynamicParams DynamicParams = new TReport.TDynamicParams();
                foreach ( WorkTemplateDS.Message DSMessage in DS.Messages.Select() )
                    DynamicParams.Add( DSMessage.Number, new TReport.TDynamicRow( DSMessage.Name, DSMessage.Value, DSMessage.Valid ? "да" : "нет" ) );

                TReport Report = new TReport( TemplateContent, StaticParams, DynamicParams );

                return Report.Text;
            }
            catch ( Exception e )
            {
                throw new Exception( "Ошибка составления отчёта", e );
            }
        }

        /// <summary>
        /// Builds the report with OnePageReport from the filled DataSet. Errors are wrapped in
        /// CreateReportException, which leaves Check unhandled.
        /// </summary>
        private string CreateReport( WorkTemplateDS ds, TDocProvider docProvider, IDocPart rootDocPart )
        {
            try
            {
                return new OnePageReport( ds ).ToString();
            }
            catch ( Exception err )
            {
                throw new CreateReportException( "Ошибка составления отчёта", err );
            }
        }

        /// <summary>
        /// Same report as the three-argument overload, but failures are wrapped in a plain
        /// Exception.
        /// </summary>
        private string CreateReport( WorkTemplateDS ds, TDocProvider docProvider, IDocPart rootDocPart, string repPath )
        {
            try
            {
                return new OnePageReport( ds ).ToString();
            }
            catch ( Exception e )
            {
                throw new Exception( "Ошибка составления отчёта", e );
            }
        }

        /// <summary>
        /// Builds the comment report from the template in rsData.CommentTemplate. Only messages
        /// with at least one description get a row, listing those descriptions selected by the
        /// message's Number. Unlike the HTML report, no {Technolog} value is supplied.
        /// </summary>
        private string CreateCommentReport( WorkTemplateDS DS )
        {
            string TemplateContent = string.Empty;

            try
            {
                TemplateContent = rsData.CommentTemplate;

                WorkTemplateDS.ExtraInfo ExtraInfo = DS.ExtraInfos.Select()[ 0 ] as WorkTemplateDS.ExtraInfo;

                // Статические параметры
                TReport.TStaticParams StaticParams = new TReport.TStaticParams();
                StaticParams.Add( "{Discip}", " " + ExtraInfo.ModDiscip );
                StaticParams.Add( "{Theme}", " " + ExtraInfo.Theme );
                StaticParams.Add( "{Student}", " " + ExtraInfo.Student );
                StaticParams.Add( "{Filial}", " " + ExtraInfo.Filial );
                StaticParams.Add( "{StudyGroup}", " " + ExtraInfo.StudyGroup );
                StaticParams.Add( "{ContractNumber}", " " + ExtraInfo.ContractNumber );

                // Динамические параметры
                TReport.TDynamicParams DynamicParams = new TReport.TDynamicParams();
                foreach ( WorkTemplateDS.Message DSMessage in DS.Messages.Select() )
                {
                    ArrayList strs = new ArrayList();
                    foreach ( WorkTemplateDS.Description DSDesc in DS.Descriptions.Select( "Number=" + DSMessage.Number.ToString() ) )
                        strs.Add( DSDesc.Value );

                    if ( strs.Count > 0 )
                        DynamicParams.Add( DSMessage.Number, new TReport.TDynamicRow( DSMessage.Name, DSMessage.Value, ( strs.ToArray( typeof( string ) ) as string[] ) ) );
                }

                TReport Report = new TReport( TemplateContent, StaticParams, DynamicParams );

                return Report.Text;
            }
            catch ( Exception e )
            {
                throw new Exception( "Ошибка составления отчёта", e );
            }
        }

        /// <summary>
        /// Returns the kinds of the root's direct children joined by commas, for example "2,5,5,7".
        /// </summary>
        private string GetTree( IDocPart Root )
        {
            ArrayList Result = new ArrayList();

            foreach ( IDocPart DocPart in Root.GetChildren() )
                Result.Add( DocPart.GetKind().ToString() );

            return String.Join( ",", Result.ToArray( typeof( string ) ) as string[] );
        }

        /// <summary>
        /// Follows a path of template DocPartIDs down from the given part. At each step it moves to
        /// the direct child with that part's kind and number. It returns null as soon as a step
        /// finds nothing, and the starting part when Tree is empty.
        /// </summary>
        private IDocPart FindDocPart( IDocPart DocPart, WorkTemplateDS DS, ArrayList Tree )
        {
            foreach ( int DocPartID in Tree )
            {
                WorkTemplateDS.Part Part = DS.Parts.FindByDocPartID( DocPartID );

                IDocPart _DocPart = FindDocPart( DocPart, Part.DocpartKindID, Part.Number );
                if ( _DocPart == null ) return null;

                DocPart = _DocPart;
            }

            return DocPart;
        }

        /// <summary>
        /// Checks direct children of the given kind only and returns the first one with exactly
        /// this number, or null.
        /// </summary>
        private IDocPart FindDocPart( IDocPart DocPart, int Kind, int Number )
        {
            foreach ( IDocPart _DocPart in DocPart.GetChildren( Kind ) )
                if ( _DocPart.GetNumber() == Number )
                    return _DocPart;

            return null;
        }

        /// <summary>
        /// Loads the built-in validator table ahead of the first check. If a section is already
        /// loaded, from config or earlier, this call changes nothing.
        /// </summary>
        public void LoadValidators()
        {
            ValidatorsHolder.InitValidatorSectionFromCode();
        }

        #endregion
    }
}
