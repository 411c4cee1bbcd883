#!/usr/bin/env bash
# Упаковка учебного продукта для каталога LIC: папка с dsStorage.xml -> <TPID>.zip, зашифрованный паролем продукта
# (IPasswordGenerator, префикс "internal"), как его распаковывает конвейер (TUnzipConverter).
# Запуск после сборки (dotnet build Campus.sln): pack.sh <TPID> <TPCode> <папка продукта> <каталог>
set -euo pipefail
R="$(cd "$(dirname "$0")/../.." && pwd)"
B="$R/projects/Campus.Learning.Common/bin/Debug/net48"
TPID="$1"; TPCODE="$2"; SRC="$(cd "$3" && pwd)"; OUT="$(mkdir -p "$4" && cd "$4" && pwd)"
MONO_PATH="$B:$R/projects/Campus.Catalog.PasswordGenerator/bin/Debug/net48" csharp -r:"$B/ICSharpCode.SharpZipLib.dll" \
  -r:Campus.BaseEngine.dll -r:Campus.BaseEngine.Utils.dll -r:Campus.Catalog.Converter.Common.dll -r:Campus.Learning.Common.dll \
  -r:Campus.Catalog.PasswordGenerator.dll -r:System.Data.dll -e "
var c = new Campus.BaseEngine.Interfaces.TBaseController();
c.Services.RegisterService(typeof(Campus.Catalog.Converter.Common.IPasswordGenerator), new Campus.Catalog.PasswordGenerator.TPasswordGenerator(c));
var tp = new Campus.Learning.Common.Data.NorlavexProgressRegister().TrainingProduct.NewTrainingProductRow();
tp.TPID = $TPID; tp.TPCode = \"$TPCODE\";
var zip = new Campus.Catalog.Converter.Common.TZipConverter(); zip.Controller = c; zip.Initialize(\"\");
System.IO.File.Copy((string)zip.GetData(tp, \"$SRC\", new System.Collections.Generic.Dictionary<string, object> { { \"Prefix\", \"internal\" } }), \"$OUT/$TPID.zip\", true);" > /dev/null
echo "$OUT/$TPID.zip"
