using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Campus.BaseEngine.DataAccess;
using Campus.BaseEngine.DataManage;
using Campus.BaseEngine.Utils;
using Campus.Catalog.Converter.Common;
using Campus.Catalog.Converter.Common.Data;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.Learning.Common.LessonEnabledChecker;
using Campus.Learning.Common.TableLoaders;
using Campus.Learning.Special;
using Xunit;

namespace Campus.Tests
{
    public class LicControllerFixture : IDisposable
    {
        public readonly LicProfile Profile = new LicProfile();
        public readonly ControllerHost Host;

        public LicControllerFixture()
        {
            Host = Profile.StartHost();
        }

        public void Dispose()
        {
            Host.Stop();
            Profile.Dispose();
        }
    }

    /// <summary>
    /// Общая библиотека обучения (015) на профиле LIC: контроллер, построенный как в Global.asax, и его службы.
    /// </summary>
    public class LearningCommonTests : IClassFixture<LicControllerFixture>
    {
        private readonly ControllerHost host;

        public LearningCommonTests(LicControllerFixture fixture)
        {
            host = fixture.Host;
        }

        [Fact]
        public void ControllerInitializesServicesFromEmbeddedLibraries()
        {
            string[] result = host.Run(h =>
            {
                TController c = h.Controller;
                var product = c.dsProgressRegister.TrainingProduct.NewTrainingProductRow();
                product.TPID = 10;
                product.TPCode = "TP10";
                var ftp = c.Services.GetService<TPasswordManager>().GetDescriptor("ftp://files.example");
                return new[]
                {
                    c.Services.GetService<IStudySessionLoader>().GetType().Name,
                    c.Services.GetService<IRowSpecial>().GetType().FullName,
                    c.Services.GetService<IPasswordGenerator>().Generate(product, "internal") == c.Services.GetService<IPasswordGenerator>().Generate(product, "internal") ? "stable" : "unstable",
                    c.Services.GetService<IPasswordGenerator>().Generate(product, "internal") == c.Services.GetService<IPasswordGenerator>().Generate(product, "other") ? "same" : "differs",
                    ftp.Login + "/" + ftp.Password,
                    c.dsProgressRegister.lst_MarkKind.Count + " " + c.dsProgressRegister.edu_Evaluation.Count,
                };
            });
            Assert.Equal(new[] { "TStudySessionLoaderLIC", "Campus.Learning.Special.Special", "stable", "differs", "ftpuser/ftppassword", "4 4" }, result);
        }
    }
}
