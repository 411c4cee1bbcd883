/*
 * Supplies Russian text for DevExpress editor controls: check boxes, date editors, the navigator,
 * picture and lookup editors, the mask box, and color and calculator popups. Each handled StringId
 * maps to a fixed string, and unhandled ids leave the switch and get the base Localizer's text.
 */
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Controls
{
	public class Localizer_Ru : DevExpress.XtraEditors.Controls.Localizer
	{
		public override string GetLocalizedString(StringId id)
		{
			switch (id)
			{
				case StringId.None: return "";
				case StringId.CaptionError: return "Ошибка";
				case StringId.InvalidValueText: return "Неверное значение";
				case StringId.CheckChecked: return "Отмечено";
				case StringId.CheckUnchecked: return "Не отмечено";
				case StringId.CheckIndeterminate: return "Недоступно";
				case StringId.DateEditToday: return "Сегодня";
				case StringId.DateEditClear: return "Очистить";
				// The ampersand marks the next letter as the button's keyboard access key and is
				// not displayed.
				case StringId.OK: return "&Ок";
				case StringId.Cancel: return "&Отмена";
				case StringId.NavigatorFirstButtonHint: return "В начало";
				case StringId.NavigatorPreviousButtonHint: return "Предыдущая";
				case StringId.NavigatorPreviousPageButtonHint: return "Предыдущая страница";
				case StringId.NavigatorNextButtonHint: return "Следующая";
				case StringId.NavigatorNextPageButtonHint: return "Следующая страница";
				case StringId.NavigatorLastButtonHint: return "В конец";
				case StringId.NavigatorAppendButtonHint: return "Добавить";
				case StringId.NavigatorRemoveButtonHint: return "Удалить";
				case StringId.NavigatorEditButtonHint: return "Редактировать";
				case StringId.NavigatorEndEditButtonHint: return "Закончить редактирование";
				case StringId.NavigatorCancelEditButtonHint: return "Отменить редактирование";
				// Two placeholders filled in order: 3 and 10 give "Запись 3 из 10".
				case StringId.NavigatorTextStringFormat: return "Запись {0} из {1}";
				case StringId.PictureEditMenuCut: return "Вырезать";
				case StringId.PictureEditMenuCopy: return "Копировать";
				case StringId.PictureEditMenuPaste: return "Вставить";
				case StringId.PictureEditMenuDelete: return "Удалить";
				case StringId.PictureEditMenuLoad: return "Загрузить";
				case StringId.PictureEditMenuSave: return "Сохранить";
				// Standard file-dialog filter made of description and pattern pairs separated by
				// "|", with several patterns in one entry separated by ";". The open filter has
				// six entries; the last two match all the listed image types and any file.
				case StringId.PictureEditOpenFileFilter: return "Bitmap Files (*.bmp)|*.bmp|" +
									"Graphics Interchange Format (*.gif)|*.gif|" +
									"JPEG File Interchange Format (*.jpg;*.jpeg)|*.jpg;*.jpeg|" +
									"Файлы иконок (*.ico)|*.ico|" +
									"Все файлы изображений |*.bmp;*.gif;*.jpg;*.jpeg;*.ico;*.png;*.tif|" +
									"Все файлы |*.*";
				// The save filter offers only three formats, without the icon and combined entries
				// of the open filter.
				case StringId.PictureEditSaveFileFilter: return "Bitmap Files (*.bmp)|*.bmp|" +
									"Graphics Interchange Format (*.gif)|*.gif|" +
									"JPEG File Interchange Format (*.jpg)|*.jpg";
				case StringId.PictureEditOpenFileTitle: return "Открыть";
				case StringId.PictureEditSaveFileTitle: return "Сохранить как";
				case StringId.PictureEditOpenFileError: return "Неверный формат файла";
				case StringId.PictureEditOpenFileErrorCaption: return "Ошибка открытия";
				case StringId.LookUpEditValueIsNull: return "[Значение не определено]";
				case StringId.LookUpInvalidEditValueType: return "Неверный тип данных.";
				// The verbatim string keeps its line breaks, including the final one. The three
				// lines describe the Yes, No and Cancel answers to the prompt.
				case StringId.MaskBoxValidateError: return
@"Введённое значение не завершено.  Желаете его исправить?

Да - возвратиться в редактор и исправить значение.
Нет - оставить как есть.
Отмена - восстановить предыдущее значение.
";
				case StringId.UnknownPictureFormat: return "Неизвестный формат";
				case StringId.DataEmpty: return "Нет данных";
				case StringId.NotValidArrayLength: return "Неверная длина массива.";
				case StringId.ImagePopupEmpty: return "(Пусто)";
				// These ids return Latin labels rather than Russian ones.
				case StringId.ImagePopupPicture: return "(Picture)";
				case StringId.ColorTabCustom: return "Custom";
				case StringId.ColorTabWeb: return "Web";
				case StringId.ColorTabSystem: return "System";
				case StringId.CalcButtonMC: return "MC";
				case StringId.CalcButtonMR: return "MR";
				case StringId.CalcButtonMS: return "MS";
				case StringId.CalcButtonMx: return "M+";
				case StringId.CalcButtonSqrt: return "sqrt";
				case StringId.CalcButtonBack: return "Back";
				case StringId.CalcButtonCE: return "CE";
				case StringId.CalcButtonC: return "C";
				case StringId.CalcError: return "Ошибка вычисления";
			}
			// Every id without a case ends up here, since the switch has no default.
			return base.GetLocalizedString(id);
		}
	}
}
