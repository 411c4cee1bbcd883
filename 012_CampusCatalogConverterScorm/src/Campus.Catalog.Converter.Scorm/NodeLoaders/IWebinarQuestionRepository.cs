/*
 * Stores webinar questions in the database and clears them per product ID.
 */
using System;

namespace Campus.Catalog.Converter.Scorm.NodeLoaders
{
  public interface IWebinarQuestionRepository
  {
    void SaveToDB(Campus.Catalog.Converter.Scorm.Data.NorlavexWebinar.WebinarQuestionDataTable webinarQuestion);
    void ClearQuestions(int tpid);
  }
}
