using System;
using Campus.Learning.UniversalPlayer.TestChecker;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.EE
{
	/// <summary>
	/// Проверятель экзамена: результат тестовой части, если асессор допустил работу (оценка асессирования не 0);
	/// без допуска экзамен не сдан.
	/// </summary>
	public class ExamChecker : TSimpleTestChecker
	{
		public override TTestCheckResult Check(IUniversalPlayer player)
		{
			if (player == null) throw new ArgumentNullException("player");

			TTestCheckResult result = GetResultForData(player, player.GetMenuData());
			var examPlayer = player as ExamWorkPlayer;
			if (examPlayer != null)
			{
				var asessing = examPlayer.GetAsNode();
				if (asessing.IsNodeResultNull())
					result.Comment = "Практико-ориентированная часть экзамена не оценена";
				else
				{
					result.Comment = "Практико-ориентированная часть экзамена: " + asessing.NodeResult + "%";
					if (asessing.NodeResult == 0)
						result.ProcComplite = 0;
				}
			}
			return result;
		}
	}
}
