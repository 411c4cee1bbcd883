/*
 * Session result renderer that returns an empty mark text and an empty list of lesson sub-kinds.
 * It takes its description HTML from the player whenever the player also implements
 * IResultRendered.
 */
using System;
using System.Collections.Generic;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.Learning.UniversalPlayer.Bussines;
using Campus.Learning.UniversalPlayer.Data;

namespace Campus.Learning.UniversalPlayer.Results
{
    public class ResultsByTheme : ISessionResultRenderer
    {
        private readonly ILearningProductPlayer _player;

        /// <summary>
        /// A null player is rejected here, so the other methods can use _player without checking
        /// it.
        /// </summary>
        public ResultsByTheme(ILearningProductPlayer player)
        {
            if (player == null)
            {
                throw new ArgumentNullException("player");
            }
            _player = player;
        }

        public string GetMarkText(IStudySession session)
        {
            return "";
        }

        public string GetResultDescription(IStudySession session)
        {
            // When the player cannot render results, the description falls back to an empty
            // string.
            if (_player is IResultRendered)
                return (_player as IResultRendered).GetResultHTML();

            return "";
        }

        public  List<int> GetEtalonDelictLessonSubKinds()
        {
            return new List<int>(); 
        }
    }
}
