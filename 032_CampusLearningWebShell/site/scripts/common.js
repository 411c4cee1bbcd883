// Общие функции страниц сайта.

// Кнопка «Начать» списка занятий (031 ccSelectProductExt): номер строки в скрытое поле и отправка формы;
// если задано сообщение (например, о единственной попытке), занятие начинается только после подтверждения.
function StartClick(rowIndex, hiddenFieldId, message) {
    if (message && !confirm(message))
        return;
    document.getElementById(hiddenFieldId).value = rowIndex;
    document.getElementById('aspnetForm').submit();
}
