// Замена плагина jQuery "row switcher" (jquery.row-switcher.js, нет в npm) - только то, что вызывает 027
// spoken-report.js: $(tables).rowSwitcher({ header, rows }) - щелчок по строке-заголовку таблицы сворачивает и
// разворачивает ее строки; развернута первая таблица.
(function ($) {
    $.fn.rowSwitcher = function (options) {
        return this.each(function (i) {
            var table = $(this), rows = table.find(options.rows);
            table.find(options.header).css('cursor', 'pointer').click(function () { rows.toggle(); });
            if (i > 0) rows.hide();
        });
    };
})(jQuery);
