// Замена плагина jQuery UI "Dropdown Check List" (ui.dropdownchecklist.js, нет в npm) - только то, что вызывают
// страницы плееров (027 spoken-report.js, 023): $(select[multiple]).dropdownchecklist(options) оставляет список
// выбора с несколькими значениями обычным списком (видны все пункты), options.emptyText - подсказка.
(function ($) {
    $.fn.dropdownchecklist = function (options) {
        return this.each(function () {
            var select = $(this);
            select.attr('size', Math.max(2, select.find('option').length));
            if (options && options.emptyText) select.attr('title', options.emptyText);
        });
    };
})(jQuery);
