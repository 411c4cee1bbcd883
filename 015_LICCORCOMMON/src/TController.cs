/*
 * Builds and wires the application's service container. The constructor registers database,
 * loader, factory, configuration, checker, grid and evaluation services in dependency order. It
 * also loads helper assemblies packed as zipped resources to get the password generator, the file
 * signer and the IRowSpecial service. Data sets are created on first access and kept by name in a
 * shared dictionary. Initialize must run after construction, once ApplicationBasePath is set; it
 * runs the configurators, registers the study session loader and loads grid metadata from XML, and
 * completes successfully at most once.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Campus.BaseEngine.Interfaces;
using Campus.BaseEngine.Utils;
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.DataAccess.Common;
using System.IO;
using System.IO.Compression;
using ICSharpCode.SharpZipLib.Zip;
using System.Timers;
using Campus.BaseEngine.DataManage;
using Campus.Learning.Common.TableLoaders;
using System.Diagnostics;
using System.Data;
using System.Threading;
using Campus.Learning.Common.Data;
using Campus.Learning.Common.Configurators;
using Campus.BaseEngine.Utils.Settings;
using System.Reflection;
using Campus.Learning.Common.LessonEnabledChecker;
using Campus.Catalog.Converter.Common;
using Campus.BaseEngine.MetaData.Data;
using Campus.BaseEngine.MetaData.Controls;
using Campus.BaseEngine.MetaData.Common;
using Campus.BaseEngine.MetaData.Controls.Web;
using Campus.Learning.Special;
using Campus.Learning.Evaluation;
using System.Web.UI.WebControls;
using Campus.BaseEngine.MetaData.Controls.GridAdapter;

namespace Campus.Learning.Common
{
	/// <summary>
	/// Serves as the IController that every service receives; its services and data sets last as
	/// long as this instance.
	/// </summary>
	public class TController : IController
	{
    protected IServiceCollection _Services;
    private Dictionary<string, DataSet> _DataSets;
    public IServiceCollection Services
    {
      get { return _Services; }
    }
    /// <summary>
    /// Path of the library file written by LoadLib. It is passed to the IRowSpecial implementation
    /// and deleted by ClearCLB.
    /// </summary>
    private string ClLibName = "";

		public TController()
		{
      _Services = new TServiceCollection();

      // Order matters because each GetService call below resolves a service registered earlier.
      // The database manager comes before the data loaders manager, and the data loaders manager
      // comes before the test parameter service, the resolver and the grid builder.
      Services.RegisterService( typeof( IDbManager ), new TDbManager() );
      Services.RegisterService( typeof( IDataLoadersManager ), new TDataLoadersManager( Services.GetService<IDbManager>() ) );
      Services.RegisterService( typeof( IAbstractFactory ), new TAbstractFactory( this ) );

      // GetConfiSettings is virtual and called from this constructor, so an override runs before
      // any constructor body of a derived class.
      IConfigSettings configSettings = GetConfiSettings();
      Services.RegisterService( typeof( IConfigSettings ), configSettings );

      Services.RegisterService( typeof( TInternalProductLoader ), new TInternalProductLoader( this ) );
      Services.RegisterService( typeof( ITestParamService ), new TTestParamService( this, Services.GetService<IDataLoadersManager>() ) );

      TPasswordManager passwordManager = new TPasswordManager();
      // The setting is Base64 of UTF-8 text with ';'-separated fields: user, password, and an
      // optional third field for the PDF server that stays empty when absent. A value with no ';'
      // makes the second index throw, and construction fails.
      if (!string.IsNullOrEmpty(configSettings.GetStringItem("GlobalSettings", "FTPAccess")))
      {
        string FTPAccessString = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(configSettings.GetStringItem("GlobalSettings", "FTPAccess")));
        string FTPUser = FTPAccessString.Split(';')[0];
        string FTPPassword = FTPAccessString.Split(';')[1];
        string PDFServer = "";
        if (FTPAccessString.Split(';').Length > 2)
        {
          PDFServer = FTPAccessString.Split(';')[2];
        }
        passwordManager.SetDescriptor(FTPUser, FTPPassword, PDFServer);
      }
      // The manager is registered even when the setting is absent; in that case no descriptor is
      // set.
      Services.RegisterService(typeof(TPasswordManager), passwordManager);
      
      // Index 0 gives the password generator and any other index gives the files signer, both from
      // the same embedded assembly. The variable is reused for the second object.
      object passwordGenerator = GetSpecialObject(0);
      Services.RegisterService(typeof(IPasswordGenerator), passwordGenerator);

      passwordGenerator = GetSpecialObject(1);
      Services.RegisterService(typeof(IFilesSigner), passwordGenerator);

      Services.RegisterService( typeof( ILessonEnabledChecker ), new TLessonEnabledChecker( this ) );
      Services.RegisterService( typeof( ILessonDependencyChecker ), new TLessonDependencyChecker( this ) );

      // workMode always returns LIC, so the real product checker is the one registered here.
      if (this.workMode == Common.EWorkMode.LIC)
      {
        Services.RegisterService(typeof(IProductChecker), new TProductChecker(this));
      }
      else 
        Services.RegisterService(typeof(IProductChecker), new DummyProductChecker());

      // The resolver gets dsMetaData, which is created empty here and filled later by the XML load
      // in Initialize.
      Services.RegisterService(typeof(IDataSourceResolver), new TStandartDataSourceResolver(new DataSet[] { this.dsMetaData }, this.Services.GetService<IDataLoadersManager>()));
      Services.RegisterService(typeof(System.IServiceProvider), new TControllerServiceProvider(this));
      
      // The grid builder gets the TControllerServiceProvider registered just above, so it must
      // come after that registration.
      Services.RegisterService(typeof(IGridBuilderManager),
        new TGridBuilderManager( dsMetaData, Services.GetService<IDataLoadersManager>(),
          Services.GetService<System.IServiceProvider>()));

      Services.GetService<IGridBuilderManager>().RegisterControlAdapter(typeof(GridView), new TWebGridViewAdapter());
      Services.GetService<IGridBuilderManager>().RegisterControlAdapter(typeof(DevExpress.Web.ASPxGridView.ASPxGridView), new TDevExressASPxGridAdapter());


      Services.RegisterService(typeof(ProductStorage), new ProductStorage());
      Services.RegisterService(typeof(IEvaluationCreator), new EvaluationCreator(this));

      // RegisterLib is virtual and runs last, after all other services exist.
      RegisterLib();
		}

    #region Пороводские извраты

    /// <summary>
    /// The default source is TWebConfigSettings with an empty argument; a derived controller may
    /// supply another.
    /// </summary>
    public virtual IConfigSettings GetConfiSettings()
    {
      return new TWebConfigSettings("");
    }

    public string Version
    {
      get
      {
        // Using this.GetType() makes a derived controller report the version of its own assembly.
        Version version = this.GetType().Assembly.GetName().Version;
        return version.ToString();
      }
    }

    /// <summary>
    /// Unpacks the first entry of the zipped rsBinary.lib resource into memory, loads it as an
    /// assembly, and creates one of two types from it, passing this controller to the constructor.
    /// </summary>
    protected object GetSpecialObject(int typeIndex)
    {
      System.Globalization.CultureInfo oldthreadCulture =
        System.Threading.Thread.CurrentThread.CurrentCulture;

      byte[] dataAssemblybuf = null;
      Assembly myAssembly = null;

      try
      {
        // The culture is switched to ru-RU while loading and constructing. The finally block sets
        // both CurrentCulture and CurrentUICulture from the saved CurrentCulture, even when an
        // exception escapes.
        System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("ru-RU");
        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("ru-RU");


        MemoryStream memoryStream = new MemoryStream(Campus.Learning.Common.rsBinary.lib);
        memoryStream.Seek(0, SeekOrigin.Begin);
        ZipInputStream zipInputStream = new ZipInputStream(memoryStream);
        ZipEntry zipEntry = zipInputStream.GetNextEntry();
        zipInputStream.Password = "SomeZipResource";

        MemoryStream dataAssembly = new MemoryStream();
        int size = 2048;
        byte[] data = new byte[size];
        // Copies the unpacked entry in 2048-byte chunks until Read returns 0.
        while (true)
        {
          size = zipInputStream.Read(data, 0, data.Length);
          if (size > 0)
          {
            dataAssembly.Write(data, 0, size);
          }
          else
          {
            break;
          }
        }

        dataAssembly.Seek(0, SeekOrigin.Begin);
        dataAssemblybuf = new byte[dataAssembly.Length];
        dataAssembly.Read(dataAssemblybuf, 0, dataAssemblybuf.Length);

        // Assembly.Load(byte[]) loads a new copy on every call, so the two calls from the
        // constructor load the same bytes twice.
        myAssembly = Assembly.Load(dataAssemblybuf);

        Type passwordGeneratorType;

        if (typeIndex == 0)
        {
          passwordGeneratorType = myAssembly.GetType("Campus.Catalog.PasswordGenerator.TPasswordGenerator");
        }
        else
        {
          passwordGeneratorType = myAssembly.GetType("Campus.Catalog.PasswordGenerator.TFilesSigner");
        }


        // The type must have a constructor that accepts the controller. A type name that is not
        // found gives null, and Activator throws.
        object passwordGenerator = Activator.CreateInstance(passwordGeneratorType, new object[] { this });

        return passwordGenerator;
      }
      finally
      {

        System.Threading.Thread.CurrentThread.CurrentCulture = oldthreadCulture;
        System.Threading.Thread.CurrentThread.CurrentUICulture = oldthreadCulture;
      }
    }
    
    
    /// <summary>
    /// Extracts the first entry of the zipped rsSpecial.liclb resource to a file in the temp folder
    /// with a .dll extension and returns the file's path.
    /// </summary>
    private string LoadLib()
    {
      MemoryStream memoryStream = new MemoryStream(Campus.Learning.Common.rsSpecial.liclb);
      memoryStream.Seek(0, SeekOrigin.Begin);
      ZipInputStream zipInputStream = new ZipInputStream(memoryStream);
      ZipEntry zipEntry = zipInputStream.GetNextEntry();
      zipInputStream.Password = "12345";

      MemoryStream dataAssembly = new MemoryStream();
      int size = 2048;
      byte[] data = new byte[size];
      while (true)
      {
        size = zipInputStream.Read(data, 0, data.Length);
        if (size > 0)
        {
          dataAssembly.Write(data, 0, size);
        }
        else
        {
          break;
        }
      }
      dataAssembly.Seek(0, SeekOrigin.Begin);

      byte[] dataAssemblybuf = new byte[dataAssembly.Length];
      // GetTempFileName supplies a unique name, and only its extension is changed before writing.
      string fileName = Path.ChangeExtension(Path.GetTempFileName(), "dll");
      dataAssembly.Read(dataAssemblybuf, 0, dataAssemblybuf.Length);
      // WriteAllBytes overwrites any file already at that path.
      File.WriteAllBytes(fileName, dataAssemblybuf);
      return fileName;
    }

    /// <summary>
    /// The library file must be written first, because its path is the constructor argument of the
    /// class created below.
    /// </summary>
    protected virtual void RegisterLib()
    {
        ClLibName = LoadLib();
        
      MemoryStream memoryStream = new MemoryStream(Campus.Learning.Common.rsSpecial.licla);
      memoryStream.Seek(0, SeekOrigin.Begin);
      ZipInputStream zipInputStream = new ZipInputStream(memoryStream);
      ZipEntry zipEntry = zipInputStream.GetNextEntry();
      zipInputStream.Password = "12345";
      
      MemoryStream dataAssembly = new MemoryStream();
      int size = 2048;
      byte[] data = new byte[size];
      while (true)
      {
        size = zipInputStream.Read(data, 0, data.Length);
        if (size > 0)
        {
          dataAssembly.Write(data, 0, size);
        }
        else
        {
          break;
        }
      }

      dataAssembly.Seek(0, SeekOrigin.Begin);
      byte[] dataAssemblybuf = new byte[dataAssembly.Length];
      dataAssembly.Read(dataAssemblybuf, 0, dataAssemblybuf.Length);


      // The assembly must contain Campus.Learning.Special.Special with a constructor taking one
      // string. Otherwise GetConstructor returns null and Invoke fails.
      Assembly assm = Assembly.Load(dataAssemblybuf);
      Type type = assm.GetType("Campus.Learning.Special.Special");
      ConstructorInfo constructor = type.GetConstructor(
        new System.Type[] { typeof(string) }
      );
      IRowSpecial myClass = (IRowSpecial)constructor.Invoke(new object[] { ClLibName});
      Services.RegisterService( typeof( IRowSpecial ), myClass );
    }

    
    #endregion

    /// <summary>
    /// Created on first access. It holds data sets by name, so each named data set below is built
    /// once per controller.
    /// </summary>
    public Dictionary<string, DataSet> DataSets
    {
      get
      {
        if ( _DataSets == null )
          _DataSets = new Dictionary<string, DataSet>();
        return _DataSets;
      }
    }

    /// <summary>
    /// Built on first access. In LIC mode, columns that the LIC schema lacks are dropped before the
    /// data set is used.
    /// </summary>
    public Data.NorlavexProgressRegister dsProgressRegister
    {
      get
      {
        if ( !DataSets.ContainsKey( "dbProgressRegister" ) )
        {
          try
          {
            Data.NorlavexProgressRegister Temp = new Data.NorlavexProgressRegister();
            Temp.DataSetName = "dbProgressRegister";
        if (workMode == Common.EWorkMode.LIC)
        {
          Temp.StudyContract.Columns.Remove("IsBaseSchool");
          Temp.StudyContract.Columns.Remove("IsVUZPartner");
          Temp.StudyContract.Columns.Remove("VUZID");
          // The relation is removed before AuditoriumTypeID because a DataColumn that takes part
          // in a relation cannot be removed.
          Temp.Relations.Remove("edu_AuditoriumType_edu_LessonSubkind");
              Temp.edu_LessonSubkind.Columns.Remove("AuditoriumTypeID");
              Temp.lst_Module.Columns.Remove("Description");
        }

            // The data set is added to the dictionary before the configurator runs, so code called
            // from Configure that reads dsProgressRegister gets this instance instead of building
            // another.
            DataSets.Add( "dbProgressRegister", Temp );

            new TDataManagerConfigurator(this).Configure();
            if (this.workMode != EWorkMode.LIC)
            {
            // Outside LIC mode, DiskNumb becomes a computed column that is 1 for every row.
            dsProgressRegister.FileInfo.DiskNumbColumn.Expression = "1";
          }

          }
          catch ( Exception ex )
          {
            Trace.TraceError( "При настройке БД dbProgressRegister произошла ошибка: " + ex.ToString() );

            // The half-configured data set is dropped before rethrowing, so the next access starts
            // over.
            DataSets.Remove( "dbProgressRegister" );
            throw;
          }
        }

        return (Data.NorlavexProgressRegister)DataSets[ "dbProgressRegister" ];
      }
    }
    /// <summary>
    /// Created empty on first access and filled by Initialize through the metadata XML loader.
    /// </summary>
    public NorlavexMetaData dsMetaData
    {
      get
      {
        if ( !DataSets.ContainsKey( "dbMetaData" ) )
        {
          NorlavexMetaData Temp = new NorlavexMetaData();
            ((DataSet)Temp).DataSetName = "dbMetaData";

          DataSets.Add( "dbMetaData", Temp );
        }

        return (NorlavexMetaData)DataSets[ "dbMetaData" ];
      }
    }

    private bool Initialized = false;
    /// <summary>
    /// Uses double-checked locking on this. The unlocked test skips the lock after success, and the
    /// second test stops a thread that waited on the lock from repeating the work.
    /// </summary>
    public void Initialize()
    {
      if ( Initialized )
        return;

      lock ( this )
      {
        if ( Initialized )
          return;

        // Configurators run in this order: player factory, database, evaluators, lesson checker.
        // The study session loader is registered only after all of them.
        new TLearningProductPlayerFactoryConfigurator( this ).Configure();

        if (this.workMode == EWorkMode.LIC)
          new TLICDbConfigurator(this, "", "", true).Configure();
        else
          new TDbConfigurator(this, "", "", true).Configure();

        new TEvaluatorConfigurator( this ).Configure();
        new TLessonEnabledCheckerConfigurator( this ).Configure();

        IStudySessionLoader StudySessionLoader = null;

        // workMode reports LIC, so TStudySessionLoaderLIC is built here; passing
        // dsProgressRegister builds and configures that data set on its first access.
        if (this.workMode == EWorkMode.BELRONO) {
          StudySessionLoader = new TStudySessionLoader(
            Services.GetService<IDataLoadersManager>(),
            Services.GetService<IDbManager>(), this);
        }
        else
        {
          StudySessionLoader = new TStudySessionLoaderLIC(
            Services.GetService<IDataLoadersManager>(),
            Services.GetService<IDbManager>(),
            this.dsProgressRegister, this);
        }
        
          Services.RegisterService( typeof( IStudySessionLoader ), StudySessionLoader );
        
        // Creator configuration uses the IEvaluationCreator registered in the constructor. The
        // metadata XML is then read from ApplicationBasePath\bin\NorlavexMetaData.xml, so that
        // property must be set beforehand; a null value makes Path.Combine throw.
        new TCreatorConfigurator().Configure(Services.GetService<IEvaluationCreator>(), this);

        // метаописание сущностей и представлений, по которому строятся сетки (IDataSourceResolver, IGridBuilderManager)
        new TXmlFileMetaDataLoader(Path.Combine(Path.Combine(ApplicationBasePath, "bin"), "NorlavexMetaData.xml"), Services.GetService<IDataLoadersManager>(),
          Services.GetService<IDbManager>(), Services.GetService<System.IServiceProvider>()).LoadMetaData(dsMetaData);

        // The flag is set only after every step succeeds. An exception leaves it false, and a
        // later call runs all steps again, including configurators that already ran.
        Initialized = true;
      }
    }


    // очистка временных файлов
    public void ClearCLB()
    {
        try
        {
            // Any error, for example the file being in use, is swallowed.
            File.Delete(ClLibName);
        }
        catch
        { 
        }
    }
    /// <summary>
    /// Deletes every subfolder of the configured temp directory on a thread-pool thread and returns
    /// without waiting.
    /// </summary>
    public void DeleteTempFiles()
    {
        try
        {
            string TempDirName = "";

            try
            {
                TempDirName = Services.GetService<IConfigSettings>().GetStringItem("GlobalSettings", "TempDirectoryName");
            }
            catch
            { 
                // Any failure while reading the setting falls back to this name.
                TempDirName =  "ProductTempCatalog";
            }

            // If the folder does not exist, GetDirectories throws, and the outer catch only traces
            // it.
            string[] TempDirectoryList =
           Directory.GetDirectories(Path.Combine(Path.GetTempPath(), TempDirName));

            WaitCallback ZippingstartingDelegate = delegate(object state)
            {
                string[] TempDirectoryList1 = (string[])state;


                foreach (string Dir in TempDirectoryList1)
                {
                    try
                    {
                        // Files at the top level are deleted first; the recursive Directory.Delete
                        // then removes the rest.
                        Array.ForEach(Directory.GetFiles(Dir), delegate(string f) { File.Delete(f); });
                        Directory.Delete(Dir, true);
                    }
                    catch (Exception e)
                    {
                        // A failure on one folder is traced, and the loop moves on to the next.
                        Trace.TraceError("Не удалось удалить временный каталог '" + Dir + "'. Ошибка:" + e.ToString());
                    }
                }

            };

            // The folder list is taken before queuing, so folders created afterwards are not
            // removed by this run.
            ThreadPool.QueueUserWorkItem(ZippingstartingDelegate, TempDirectoryList);
        }
        catch (Exception e)
        {
            Trace.TraceError("При очистке временных файлов проихошла ошибка:" + e.ToString());
        }
    }

      #region Checker
        /// <summary>
        /// Always LIC; every mode check in this class and in TAbstractFactory reads this value.
        /// </summary>
        public EWorkMode workMode
        {
            get
            {
                return EWorkMode.LIC;
            }
        }

        /// <summary>
        /// Must be assigned before Initialize, which reads grid metadata from its bin subfolder.
        /// </summary>
        public string ApplicationBasePath { get; set; }
    }
    #endregion
}
