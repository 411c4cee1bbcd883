/*
 * String codes for entity views, of the kind passed as EntityViewCodeName when a view is chosen by
 * name.
 */
namespace Campus.BaseEngine.MetaData.Controls.Constants
{
    public static class ENTITY_VIEW_CODE
    {
        public const string SimpleLookUp = "SimpleLookUp";
        public const string FullGrid = "FullGrid";
        public const string FullEdit = "FullEdit";
    }
}
