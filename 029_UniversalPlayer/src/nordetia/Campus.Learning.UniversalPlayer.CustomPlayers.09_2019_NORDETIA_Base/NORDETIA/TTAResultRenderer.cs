/*
 * Result renderer whose GetResultHTML always throws NotSupportedException.
 */
using System;
using Campus.Learning.Common;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.TTA
{
	public class TTAResultRenderer : IResultRendered
	{
		
		public string GetResultHTML()
		{
			throw new NotSupportedException();
		}
	}
}
