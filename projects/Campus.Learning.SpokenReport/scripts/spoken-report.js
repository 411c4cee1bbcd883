// Оценивание устных отчетов (027 SpokenReportControl): настройки (строки, виды оценок, нарушения, сессия) задает
// элемент; render показывает работы из SpokenReportHandler (action=initialize), оценку работы отправляет
// action=update&pos=<номер работы> с полем data - JSON { delicts: [...], criteria: [{ name, mark, textValue }] },
// затем отправляет форму: элемент проверяет оценки всех работ и завершает занятие.
function SpokenReport() { }
SpokenReport.strings = {};
SpokenReport.columnNames = {};
SpokenReport.markNames = [];
SpokenReport.delictList = [];
SpokenReport.sessionId = null;
SpokenReport.handler = 'SpokenReportHandler.ashx';

SpokenReport.prototype.render = function (container) {
    var self = this, s = SpokenReport.strings, c = SpokenReport.columnNames;
    container.html('<h2>' + s.title + '</h2>');
    jQuery.getJSON(SpokenReport.handler, { session_id: SpokenReport.sessionId, action: 'initialize' }, function (works) {
        if (!jQuery.isArray(works)) {
            container.append(jQuery('<p/>').text(works.text));
            return;
        }
        self.works = works;
        jQuery.each(works, function (i, work) {
            var rating = work.rating || { delicts: [], criteria: [] };
            var table = jQuery('<table class="spokenReportWork" border="1"/>').attr('data-pos', i + 1);
            table.append(jQuery('<tr class="workHeader"/>').append(jQuery('<th colspan="4"/>')
                .text((i + 1) + '. ' + s.discipCaption + ': ' + work.discip + '. ' + s.themeCaption + ': ' + work.theme)));
            table.append('<tr><td colspan="4"><audio controls src="' + work.url + '"></audio> <a href="' + work.url + '">' + work.url + '</a></td></tr>');
            table.append('<tr><th>' + c.criteriaName + '</th><th>' + c.markArgument + '</th><th>' + c.weight + '</th><th>' + c.score + '</th></tr>');
            // критерий: обоснование оценки (textValue, у критерия без веса - комментарий) и балл 2..5 у критерия с весом
            // (балл 5 - "отлично", вид оценки 1, ..., 2 - "неудовлетворительно", вид 4; WorkParam.Evaluate: (сумма - 2) * 100 / 3)
            jQuery.each(work.criteria, function (k, criteria) {
                var old = jQuery.grep(rating.criteria || [], function (r) { return r.name == criteria.name; })[0] || {};
                var text = jQuery('<textarea rows="2" data-text="1"/>').val(old.textValue || '').attr('title', criteria.weight == null ? s.remarkCaption : c.markArgument);
                var mark = jQuery('<select data-mark="1"><option value=""></option></select>');
                jQuery.each(SpokenReport.markNames, function (m, name) {
                    mark.append(jQuery('<option/>').val(6 - name.key).text((6 - name.key) + ' (' + name.value + ')').prop('selected', old.mark == 6 - name.key));
                });
                table.append(jQuery('<tr class="workRow"/>').attr('data-criteria', criteria.name).append(jQuery('<td/>').text(criteria.caption),
                    jQuery('<td/>').append(text), jQuery('<td/>').text(criteria.weight == null ? '' : criteria.weight),
                    jQuery('<td/>').append(criteria.weight == null ? '' : mark)));
            });
            var delicts = jQuery('<select multiple="multiple" class="delicts"/>');
            jQuery.each(SpokenReport.delictList, function (d, delict) {
                delicts.append(jQuery('<option/>').val(delict.key).text(delict.value).prop('selected', jQuery.inArray(delict.key, rating.delicts || []) >= 0));
            });
            table.append(jQuery('<tr class="workRow"/>').append(jQuery('<td/>').text(s.delictCaption), jQuery('<td colspan="3"/>').append(delicts)));
            container.append(table);
            delicts.dropdownchecklist({ emptyText: s.delictCaption });
        });
        container.find('table.spokenReportWork').rowSwitcher({ header: 'tr.workHeader', rows: 'tr.workRow' });
        container.append(jQuery('<p class="spokenReportMessage"/>'),
            jQuery('<button type="button" class="spokenReportSubmit"/>').text(s.submitCaption).click(function () { self.submit(container); }));
    });
};

// оценка работы таблицы в виде Rating обработчика
SpokenReport.prototype.rating = function (table) {
    var rating = { delicts: jQuery.map(table.find('select.delicts').val() || [], Number), criteria: [] };
    table.find('tr[data-criteria]').each(function () {
        var row = jQuery(this), mark = row.find('select[data-mark]').val();
        rating.criteria.push({ name: row.attr('data-criteria'), mark: mark ? Number(mark) : null, textValue: row.find('textarea[data-text]').val() });
    });
    return rating;
};

// отправка оценок всех работ, затем формы страницы (обратная отправка завершает занятие)
SpokenReport.prototype.submit = function (container) {
    var self = this, missing = [], tables = container.find('table.spokenReportWork'), left = tables.length;
    tables.each(function () {
        var table = jQuery(this);
        table.find('tr[data-criteria]').each(function () {
            var row = jQuery(this);
            if (row.find('textarea[data-text]').val() == '' || row.find('select[data-mark]').val() == '') missing.push(row.children().first().text());
        });
    });
    if (missing.length) {
        container.find('.spokenReportMessage').text(SpokenReport.strings.missingData + missing.join(', '));
        return;
    }
    tables.each(function () {
        var table = jQuery(this);
        jQuery.post(SpokenReport.handler + '?session_id=' + SpokenReport.sessionId + '&action=update&pos=' + table.attr('data-pos'),
            { data: JSON.stringify(self.rating(table)) }, function () {
                if (--left == 0) document.forms[0].submit();
            });
    });
};
