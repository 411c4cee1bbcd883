using System;
using System.Linq;
using Campus.Learning.Web;
using Campus.BaseEngine.DataAccess;

public class DefaultPagePresenter:Presenter<IDefaultPage>
{
    public bool IsLICProfileNew()
    {
        var dbpr = Controller.Services.GetService<IDbManager>()["dbProgressRegister"];
        object version = dbpr.ExecuteScalar("select Value from dbInfo where [Key] = 'ProfileVersion'");
        // A missing ProfileVersion row counts as the old profile.
        if (version == null)
            return false;

        return new Version(version.ToString()) >= new Version("3.0.0.1");
    }
}
