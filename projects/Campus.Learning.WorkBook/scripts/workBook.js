// Рабочий учебник (033 ccWorkBook): кнопка "Закончить" (OnClientClick "return ConfirmFinish();") завершает занятие
// после подтверждения; документы учебника - ссылки getblob.aspx (pass, tpFileName задает элемент).
function ConfirmFinish() {
    return confirm('Закончить работу с рабочим учебником?');
}
