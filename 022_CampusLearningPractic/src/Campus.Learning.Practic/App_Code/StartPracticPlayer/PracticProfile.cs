/*
 * Carries a profile node ID and the themes parsed beneath it.
 */
using System.Collections.Generic;
using System.Web;

namespace Campus.Learning.Practic
{
    public class PracticProfile
    {
        public string NodeID { get; set; }
        public List<PracticTheme> Themes { get; set; }

    }
}
