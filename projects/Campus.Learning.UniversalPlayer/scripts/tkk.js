// Задание ТКК (029 ccTkkQuestion): пары фрагментов двух текстов. InitTkk() - выделенный фрагмент первого текста
// (.tkkText1) и затем второго (.tkkText2) становятся парой в списке ul.answers; initList() - пары списка (и
// сохраненные, что отрисовал элемент) пишутся в скрытое поле hidd_answers как "текст1|текст2|..." (каждый текст через
// encodeURIComponent - его разбирает ccTkkQuestion), щелчок по паре удаляет ее, #itemsLeft - сколько пар осталось до 40.
// Элемент, перерисованный на той же странице ("Сохранить"), вызывает обе функции еще раз.
var tkkFirst = null;

function InitTkk() {
    if (jQuery('.tkkCurrent').length) return;
    var current = jQuery('<div class="tkkCurrent"/>').insertBefore('.plAnswers ul.answers');
    jQuery('.tkkText1, .tkkText2').on('mouseup', function () {
        var text = jQuery.trim(window.getSelection().toString());
        if (!text) return;
        if (jQuery(this).hasClass('tkkText1')) {
            tkkFirst = text;
            current.text(text + ' - ...');
        } else if (tkkFirst !== null) {
            jQuery('<li/>').append(jQuery('<div class="answer1"/>').text(tkkFirst), jQuery('<div class="answer2"/>').text(text))
                .appendTo('.plAnswers ul.answers');
            tkkFirst = null;
            current.text('');
            saveTkk();
        }
        window.getSelection().removeAllRanges();
    });
}

function initList() {
    jQuery('.plAnswers ul.answers').off('click').on('click', 'li', function () {
        jQuery(this).remove();
        saveTkk();
    });
    saveTkk();
}

function saveTkk() {
    var items = jQuery('.plAnswers ul.answers li');
    var value = items.map(function () {
        return encodeURIComponent(jQuery(this).children('.answer1').text()) + '|' + encodeURIComponent(jQuery(this).children('.answer2').text());
    }).get();
    jQuery('input[id$=hidd_answers]').val(value.join('|'));
    jQuery('#itemsLeft').text(Math.max(0, 40 - items.length));
}
