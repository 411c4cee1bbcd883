// Начало практики (022 ccStartPracticPlayer): кнопка btnStartPracticDownload (data-sid - сессия) просит
// StartPracticHandler.ashx?sid=… сформировать комплект документов (его отправляют на почту учащегося); пока идет
// запрос, виден startPracticLoading. Ответ - JSON { status: "0" - готово, "1" - ошибка, url: текст ошибки }.
(function () {
    function start(button) {
        var loading = document.getElementById('startPracticLoading');
        var xhr = new XMLHttpRequest();
        button.disabled = true;
        loading.style.display = '';
        xhr.open('GET', 'StartPracticHandler.ashx?sid=' + encodeURIComponent(button.getAttribute('data-sid')), true);
        xhr.onreadystatechange = function () {
            if (xhr.readyState != 4) return;
            loading.style.display = 'none';
            button.disabled = false;
            var answer = null;
            try { answer = JSON.parse(xhr.responseText); } catch (e) { }
            var message = document.getElementById('startPracticMessage') || document.createElement('p');
            message.id = 'startPracticMessage';
            button.parentNode.parentNode.appendChild(message);
            if (xhr.status == 200 && answer && answer.status == '0')
                message.innerHTML = 'Комплект документов сформирован и отправлен на адрес вашей электронной почты.';
            else
                message.innerHTML = 'Не удалось сформировать комплект документов' + (answer && answer.url ? ': ' + answer.url : '.');
        };
        xhr.send(null);
    }
    function bind() {
        var button = document.getElementById('btnStartPracticDownload');
        if (button) button.onclick = function () { start(button); };
    }
    if (document.readyState == 'loading') document.addEventListener('DOMContentLoaded', bind); else bind();
})();
