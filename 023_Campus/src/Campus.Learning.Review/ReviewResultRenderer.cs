/*
 * Gives the result text for review sessions. At construction it reads the
 * ReviewEtalonDelictLessonSubKinds setting from GlobalSettings into a list of integers, which
 * GetEtalonDelictLessonSubKinds returns.
 */
namespace Campus.Learning.Review
{
    using System.Collections.Generic;
    using System.Linq;
    using Campus.BaseEngine.Utils;
    using Campus.BaseEngine.Utils.Settings;
    using Campus.Learning.Common;
    using Campus.Learning.Common.Data;

    public class ReviewResultRenderer : ISessionResultRenderer
    {
        public ReviewResultRenderer(ILearningProductPlayer player)
        {
            IConfigSettings settings = player.Controller.Services.GetService<IConfigSettings>();
            // The setting is split on commas with empty entries dropped, so "3,,7," gives {3, 7}.
            // int.Parse throws on any entry that is not a number.
            var pdata = settings.GetStringItem("GlobalSettings", "ReviewEtalonDelictLessonSubKinds").Split(new[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
            this.etalonDelictLessonSubKinds = ((IEnumerable<string>)pdata).Select(x => int.Parse(x)).ToList();
        }
        

        /// <summary>
        /// Filled once by the constructor. The getter returns this same list, so changes made by a
        /// caller alter it.
        /// </summary>
        private List<int> etalonDelictLessonSubKinds;

        public string GetMarkText(IStudySession session)
        {
            // The same resource text is returned for every session, whatever its marks.
            return Campus.Learning.Review.Strings.ResultText;
        }

        /// <summary>
        /// Возвращает список дополнительных видов занятий по работе с этлонным нарушением
        /// </summary>
        public List<int> GetEtalonDelictLessonSubKinds()
        {
            return this.etalonDelictLessonSubKinds;
        }

        public string GetResultDescription(IStudySession session)
        {
            return "";
        }

    }
}
