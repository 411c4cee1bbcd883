using System;
using System.IO;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.Learning.Summary;
using Xunit;

namespace Campus.Tests
{
    /// <summary>
    /// Профиль LIC с реферат-рецензией (028) на занятии модуля, где есть курс (вид 1, распакован без документа) и продукт
    /// ТКДБ (вид 145) со статьей в каталоге сервера dbCatalog (файл рядом с dbProgressRegister); конвейер по умолчанию
    /// отдает распакованную папку продукта.
    /// </summary>
    public class ReferatMaterialFixture : IDisposable
    {
        public readonly LicProfile Profile;
        public readonly ControllerHost Host;

        public ReferatMaterialFixture()
        {
            Profile = new LicProfile(@"<LearningProductPlayerFactory>
    <add key='128' value='Campus.Learning.Summary.ReferatRecensePlayer Campus.Learning.Summary' />
  </LearningProductPlayerFactory>
  <PipeLineSection>
    <DefaultProductLoader Version='1'>
      <command><ClassName>Campus.Learning.Review.EmptyLoader</ClassName><AssemblyName>Campus.Learning.Review</AssemblyName><InitializeString></InitializeString></command>
    </DefaultProductLoader>
  </PipeLineSection>");
            Profile.ExtendConfig("<section name='PipeLineSection' type='Campus.Catalog.Converter.Common.PipeLine.TPipeLineConfigSectionHandler, Campus.Catalog.Converter.Common' />", "", "");
            string folder = Path.Combine(Profile.AppData, "SYDALOR", "LIC", LicProfile.ContractNumber), schema = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema");
            LicProfile.CreateDb(Path.Combine(folder, "dbCatalog.mdb"), Path.Combine(schema, "catalog.sql"));
            LicProfile.Execute(Path.Combine(folder, "dbCatalog.mdb"), "insert into Resource_TKDB values (5, 40, 'library.example/linear.pdf', 'Статья о линейных уравнениях', 0);");
            LicProfile.Execute(Path.Combine(folder, "dbProgressRegister.mdb"),
                "insert into edu_LessonSubkind values (128, 'Реферат-рецензия', 'Реферат-рецензия', 2);" +
                "insert into ctg_TPKind values (3, 'MATERIAL', 'Учебный материал', 'Материал', null);" +
                "insert into ctg_TPKind values (145, 'TKDB', 'ТКДБ', 'ТКДБ', null);" +
                "insert into TrainingProduct values (30, 'TP30', 3, 'Алгебра, учебник', 'Алгебра', 'P1', '2026-01-01 00:00:00');" +
                "insert into TrainingProduct values (40, 'TP40', 145, 'Линейные уравнения, ТКДБ', 'Алгебра', 'P1', '2026-01-01 00:00:00');" +
                "insert into PersonalLesson values (302, 302, 12, 128, 1, '1001', 1);" +
                "insert into TrainingProduct_Lesson values (302, 302, 30, 0);" +
                "insert into PersonalLesson values (307, 307, 17, 2, 1, '1001', 1);" +
                "insert into TrainingProduct_Lesson values (307, 307, 40, 0);" +
                "insert into TrainingProduct values (11, 'TP11', 1, 'Алгебра, рабочий учебник', 'Алгебра', 'P1', '2026-01-01 00:00:00');" +
                "insert into PersonalLesson values (308, 308, 18, 2, 1, '1001', 1);" +
                "insert into TrainingProduct_Lesson values (308, 308, 11, 0);");
            // курс TPID 10 распакован в папку пакетов продуктов (TempDirectoryName), документа в нем нет
            Directory.CreateDirectory(Path.Combine(Profile.Root, "ProductTempCatalog", "10"));
            File.WriteAllText(Path.Combine(Profile.Root, "ProductTempCatalog", "10", "dsStorage.xml"), "<NorlavexScormData />");
            // второй продукт вида 1 (TPID 11) - с документом в своей папке
            Directory.CreateDirectory(Path.Combine(Profile.Root, "ProductTempCatalog", "11"));
            File.WriteAllText(Path.Combine(Profile.Root, "ProductTempCatalog", "11", "book.pdf"), "%PDF-1.4");
            Host = Profile.StartHost();
        }

        public void Dispose()
        {
            try { AppDomain.Unload(Host.Domain); } catch (AppDomainUnloadedException) { }
            Profile.Dispose();
        }
    }

    [Collection("LIC profile")]
    public class ReferatMaterialTests : IClassFixture<ReferatMaterialFixture>
    {
        private readonly ControllerHost host;

        public ReferatMaterialTests(ReferatMaterialFixture fixture)
        {
            host = fixture.Host;
        }

        /// <summary>
        /// Материал реферат-рецензии выбирается из продуктов модуля в случайном порядке их видов и продуктов: продукт
        /// без документа (курс без .doc/.pdf) пропускается, материалом становится статья ТКДБ или документ другого
        /// продукта того же вида из его собственной папки при любом порядке.
        /// </summary>
        [Fact]
        public void ReferatMaterialSkipsAProductKindWithoutADocument()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                var found = new string[24];
                for (int i = 0; i < found.Length; i++)
                {
                    LearningCommonTests.ClearResults(c); // материал другой сессии занятия не берется
                    IStudySession session = LearningCommonTests.StartSession(c, 302);
                    session.TPID = 30;
                    ReferatLinkInfo link = ((ReferatRecensePlayer)PlayersTests.CreatePlayer(c, session)).GetLinkInfo();
                    found[i] = link.LinkType + " " + link.TPID + " " + link.ResourceID;
                }
                return found;
            });
            Assert.All(result, r => Assert.Contains(r, new[] { "tkdb 40 5", "workBook 11 0" }));
        }
    }
}
