/*
 * Player for the MP course type that supplies MPMixer and MPTestChecker and exposes the caption of
 * the storage tree's root.
 */
using System.Linq;
using Campus.BaseEngine.Interfaces;
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.Common;
using Campus.Learning.Common.Data;
using Campus.Learning.UniversalPlayer.Data;
using Campus.Learning.UniversalPlayer.TestChecker;
using Campus.Learning.UniversalPlayer.TestMixers;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.MP
{
	public class MPPlayer : TUniversalPlayer
	{
		public MPPlayer(IStudySession StudySession, IController Controller)
			: base(StudySession, Controller)
		{
		}

		protected override ITestMixer CreateMixer()
		{
			return new MPMixer();
		}
		protected override ITestChecker CreateChecker()
		{
			return new MPTestChecker();
		}

		public string GetCaption()
		{
			// The root is the first node with no parent; if there is none, the caption is an empty
			// string.
			var tables = dsStorage.Node.FirstOrDefault(i => i.IsParentNodeIDNull());
			return tables != null ? tables.Caption : "";
		}
	}
}
