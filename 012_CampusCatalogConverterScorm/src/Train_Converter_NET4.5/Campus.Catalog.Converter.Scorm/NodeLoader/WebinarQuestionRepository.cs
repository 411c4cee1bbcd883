/*
 * Saves webinar question rows to the 'dbCatalog' database, and deletes them from it, through the
 * controller's IDbManager service.
 */
using System;
using System.Linq;
using Campus.BaseEngine.Interfaces;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.BaseEngine.DataAccess;

namespace Campus.Catalog.Converter.Scorm.NodeLoaders
{
  public class WebinarQuestionRepository: IWebinarQuestionRepository
  {
    /// <summary>
    /// Required; the constructor rejects null.
    /// </summary>
    IController controller;
    public WebinarQuestionRepository(IController controller)
    {
      if (null==controller)
        throw new ArgumentNullException("controller");
      this.controller=controller;
    }

    public void SaveToDB(NorlavexWebinar.WebinarQuestionDataTable webinarQuestion)
    {
      controller.Services.GetService<IDbManager>()["dbCatalog"][webinarQuestion].Update(webinarQuestion.Select());
    }
    
    public void ClearQuestions(Int32 tpid)
    {
      // Removes every webinarQuestion record whose TPID equals tpid.
      controller.Services.GetService<IDbManager>()["dbCatalog"].ExecuteNonQuery("delete from webinarQuestion where TPID =" + tpid);
    }
  }
}
