// Выбор типа занятия (021 ccMultipleProductPlayer), скрипт страницы занятия: кнопка «Вернуться к выбору типа» вызывает
// ClickDeleteChildSession(s, e) и уходит на сервер, только если deleteChildSessionConfirmed; подтверждение спрашивается
// при нажатии, согласие отправляет нажатие на сервер.
var deleteChildSessionConfirmed = false;

function ClickDeleteChildSession(s, e) {
    if (!deleteChildSessionConfirmed)
        e.processOnServer = deleteChildSessionConfirmed = confirm('Начатое занятие выбранного типа будет удалено. Вернуться к выбору типа?');
}
