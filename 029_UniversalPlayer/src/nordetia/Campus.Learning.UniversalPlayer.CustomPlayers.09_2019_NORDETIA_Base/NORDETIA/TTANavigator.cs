/*
 * Navigator that, while the current item sits in the adaptive group (OrderNumber 2), asks the
 * player to generate and move to the next adaptive question instead of stepping through the
 * existing items.
 */
using Campus.Catalog.Converter.Scorm.Data;
using Campus.Learning.UniversalPlayer.Data;
using Campus.Learning.UniversalPlayer.Navigation;
using Campus.BaseEngine.Interfaces;

namespace Campus.Learning.UniversalPlayer.CustomPlayers.TTA
{
	public class TTANavigator : TSimpleNavigator
	{
		readonly TTTAPlayer _player;

		public TTANavigator(
			NorlavexUniversal dsUniversal,
			NorlavexScormData dsStorage,
			IMenuItem[] MenuItems,
				TTTAPlayer player)
			: base(dsUniversal, dsStorage, MenuItems)
		{
			_player = player;
		}

		public override void MoveNext(int? StartIndex = null)
		{
			if (GetCurrent().ParentItem.OrderNumber == 2)
				_player.GetAdaptiveQuestion();
			else
				base.MoveNext(StartIndex);
		}
	}
}
