/*
 * String constants naming node attributes, node kinds and product kinds. Lookups match these
 * Russian labels verbatim. Changing a value changes which attribute or kind is matched.
 * TestTraining, for example, becomes the product's TPKindName.
 */
using System;

namespace Campus.Catalog.Converter.Scorm
{
  static class ATTRIBUTE_NAMES
  {
    public const string Type = "тип";
    public const string Weight = "вес";
    public const string Objective = "идентификатор цели";
    public const string RandomSubNodes = "количество замешанных подузлов";
    public const string NeededObjectives = "необходимая цель";
    public const string DiscipCode = "код темы";
    public const string VideoFileName = "имя видео файла";
    public const string VideoFileDescription = "подпись к файлу";
    public const string AudioFileName = "имя аудио файла";
    public const string AudioImage = "изображение";
    public const string Devices = "устройства вывода";
    public const string TestTraining = "Тест-тренинг";
    public const string GlossarTraining = "Глоссарный тренинг";
    public const string ElectronExam = "Электронный экзамен";
    public const string FileName = "имя файла";
  }
}
