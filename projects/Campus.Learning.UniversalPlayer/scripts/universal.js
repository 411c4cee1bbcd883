// Универсальный плеер (029 ccUniversalPlayer): функции, которые вызывают элемент и его кнопки - сообщение showModal,
// SetQuestionMode (вид вопроса на странице), onQuestionLoaded (вопрос показан), ChangeCurrentNode (переход к другому
// вопросу), ConfirmFinish (подтверждение завершения), MoveNext (следующий вопрос); таймер #timer (data-StartTime -
// оставшиеся секунды; jquery.countdown) и клавиши стрелок (keymaster) для перехода между вопросами.
function showModal(text) {
    alert(text);
}

function SetQuestionMode(type, on) {
    jQuery('.UniversalTest').toggleClass('question-' + type, on);
}

function ChangeCurrentNode() {
    jQuery('.UniversalTest').addClass('loading');
}

function ConfirmFinish(button, waitText) {
    if (!confirm('Закончить занятие?')) return false;
    if (waitText) jQuery('.UniversalTest').append(jQuery('<p class="wait"/>').text(waitText));
    return true;
}

function MoveNext() {
    var next = jQuery('input.moveNext');
    if (next.length) next.click();
}

function onQuestionLoaded() {
    jQuery('.UniversalTest').removeClass('loading');
}

jQuery(function () {
    var timer = jQuery('#timer');
    if (timer.length && timer.countdown) {
        var end = new Date(new Date().getTime() + parseInt(timer.attr('data-StartTime'), 10) * 1000);
        timer.countdown(end, function (e) { jQuery(this).text(e.strftime('%H:%M:%S')); })
            .on('finish.countdown', function () { jQuery('input.finishTest, input[id$=finishTest]').click(); });
    }
    if (window.key) {
        key('right', function () { MoveNext(); return false; });
        key('left', function () { var prev = jQuery('input.movePrev'); if (prev.length) prev.click(); return false; });
    }
});

// Вопрос на соответствие (ccMatchListQuestion, ccGlossarQuestion): пункты списков ul.match (#matchList1 и #matchList2)
// переставляются мышью (jQuery UI sortable), enable = false - списки неподвижны. Порядок обоих списков (data-id пунктов
// через "_", списки через "|") пишется в скрытое поле UserAnswer (.matchHidden) - его элемент читает при отправке страницы.
function DrawMatchList(enable) {
    jQuery('ul.match').each(function () {
        var list = jQuery(this);
        if (list.data('ui-sortable')) list.sortable('destroy');
        if (enable) list.sortable({ update: WriteMatchList });
    });
}

function WriteMatchList() {
    jQuery('.matchHidden').val(jQuery('ul.match').map(function () {
        return jQuery(this).children('li').map(function () { return jQuery(this).attr('data-id'); }).get().join('_');
    }).get().join('|'));
}
