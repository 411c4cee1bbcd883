/*
 * Declares an empty abstract base class with no members.
 */
using Campus.BaseEngine.Utils;

namespace Campus.Learning.UniversalPlayer.Nodes
{
	public abstract class TNodeContent
	{
	}
}
