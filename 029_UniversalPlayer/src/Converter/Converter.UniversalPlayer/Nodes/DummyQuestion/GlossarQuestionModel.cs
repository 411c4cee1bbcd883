/*
 * Holds an array of glossary pairs; the pair type declares no members.
 */
using Campus.Learning.UniversalPlayer.Data;

namespace Campus.Learning.UniversalPlayer.Data
{
    public class GlossarQuestionModel
    {
        public GlossaerPair[] Pairs { get; set; }
    }

    public class GlossaerPair
    {
    }
}
