using Campus.Learning.UniversalPlayer.TestChecker;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.MP
{
	/// <summary>
	/// Проверятель медиаплеера: считаются только вопросы групп, видео в результат и в пропущенные не входит
	/// </summary>
	public class MPTestChecker : TSimpleTestChecker
	{
		protected override bool IsCounted(IMenuItem item, INodeController controller)
		{
			return controller.GetMaxResult() > 0;
		}
	}
}
