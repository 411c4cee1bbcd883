/*
 * Declares access to configuration kept as named sections of named properties: typed single-value
 * reads, listing sections, reading a whole section as a table or typed object, writing one value,
 * and saving an object as a section.
 */
namespace Campus.BaseEngine.Utils.Settings
{
	public interface IConfigSettings
	{
		float GetFloatItem(string SectionName, string PropertyName);
		int GetIntItem(string SectionName, string PropertyName);
		string [] GetSections();
		System.Collections.Hashtable GetSectionValues(string SectionName);
		SectionType GetSection<SectionType>(string SectionName);
		string GetStringItem(string SectionName, string PropertyName);
		void SetItem(string SectionName, string PropertyName, string PropertyValue);
        void SaveSection(string name, object o);
    }
}
