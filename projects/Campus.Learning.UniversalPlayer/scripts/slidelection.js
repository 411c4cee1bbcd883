// Слайд-лекция (029 ccSlideLection): звук лекции и слайды по его секундам. Элемент задает slidesData (JSON: по порядку
// слайды {name, position - секунда начала слайда} и вопросы между ними, IsSlide "true"/"false"), BaseURL (папка продукта
// в CDN) и SoundName (звуковой файл продукта), показывает текущий слайд (img.slide) и кнопку «Ответить» (btAnswer), которой
// лекция идет дальше. Здесь проигрыватель #plSlidePlayer показывает текущий слайд, звук (soundmanager2) играет с его
// секунды; на секунде следующего слайда (или в конце звука) звук останавливается и нажимается «Ответить»: сервер отмечает
// слайд просмотренным и показывает следующий слайд или вопрос между слайдами. Щелчок по слайду - пауза и продолжение.
jQuery(function () {
    var current = jQuery('.question-Slide .Slide img.slide');
    if (!current.length || typeof slidesData == 'undefined' || typeof soundManager == 'undefined')
        return;
    var name = decodeURIComponent(current.attr('src').split('/').pop());
    var slides = jQuery.grep(JSON.parse(slidesData), function (item) { return item.IsSlide == 'true'; });
    var index = -1;
    jQuery.each(slides, function (i, item) { if (item.name == name) index = i; });
    if (index < 0)
        return;
    var from = parseInt(slides[index].position, 10) * 1000;
    var to = index + 1 < slides.length ? parseInt(slides[index + 1].position, 10) * 1000 : null;

    current.closest('.Slide').hide();
    jQuery('#slideImage').attr({ src: current.attr('src'), alt: current.attr('alt') });
    jQuery('#plSlidePlayer').removeClass('hidden');
    jQuery('#slidePosition').text('Щелкните слайд, чтобы включить звук');

    soundManager.setup({
        debugMode: false,
        onready: function () {
            var started = false;
            var sound = soundManager.createSound({
                id: 'slideLection',
                url: BaseURL + '/' + SoundName,
                whileplaying: function () {
                    started = true;
                    jQuery('#slidePosition').text(SlideLectionTime(this.position) + ' / ' + SlideLectionTime(this.durationEstimate));
                    if (to !== null && this.position >= to) {
                        this.stop();
                        SlideLectionNext();
                    }
                },
                onfinish: SlideLectionNext
            });
            sound.play({ position: from });
            jQuery('#slideImage').click(function () {
                // звук не начался (браузер не дал играть без действия пользователя) - с начала слайда
                if (started)
                    sound.togglePause();
                else
                    sound.stop().play({ position: from });
            });
        }
    });
});

// слайд просмотрен: «Ответить»
function SlideLectionNext() {
    jQuery('.splash').show();
    jQuery('#btAnswer').click();
}

function SlideLectionTime(msec) {
    var sec = Math.floor(msec / 1000);
    return Math.floor(sec / 60) + ':' + ('0' + sec % 60).slice(-2);
}
