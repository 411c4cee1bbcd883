// График на неделю (WeekSchedule/weekSchedule.ascx): по строке на день (пн..вс), по клетке на шаг между началом и
// концом дня. В каждом дне - один интервал занятий: щелчок по пустому дню начинает интервал, по клетке вне
// интервала - растягивает его до неё, по клетке интервала - убирает интервал. Состояние хранится в скрытом поле
// в виде, который разбирает сервер: [{dayNumber: d, start: s, length: l},...] (start и length - в шагах).
function WeekSchedule(objName, hiddenFieldName, w, h, steps, beginMin, endMin, changed) {
    var days = ['Пн', 'Вт', 'Ср', 'Чт', 'Пт', 'Сб', 'Вс'];
    var stepMin = (endMin - beginMin) / steps;
    var field = document.getElementsByName(hiddenFieldName)[0];
    var intervals = {};
    var re = /dayNumber: (\d+), start: (\d+), length: (\d+)/g, m;
    while ((m = re.exec(field.value)) != null)
        intervals[+m[1]] = { start: +m[2], length: +m[3] };

    function time(step) {
        var min = beginMin + step * stepMin;
        return Math.floor(min / 60) + ':' + ('0' + min % 60).slice(-2);
    }

    function save() {
        var records = [];
        for (var d = 0; d < 7; d++)
            if (intervals[d])
                records.push('{dayNumber: ' + d + ', start: ' + intervals[d].start + ', length: ' + intervals[d].length + '}');
        field.value = '[' + records.join(',') + ']';
    }

    function click(d, s) {
        var i = intervals[d];
        if (!i)
            intervals[d] = { start: s, length: 1 };
        else if (s >= i.start && s < i.start + i.length)
            delete intervals[d];
        else if (s < i.start)
            intervals[d] = { start: s, length: i.start + i.length - s };
        else
            i.length = s - i.start + 1;
        save();
        render();
        if (changed)
            changed(this);
    }

    var self = this;
    function render() {
        var html = '<table class="weekScheduleTable"><tr><td></td>';
        for (var s = 0; s < steps; s++)
            html += '<th style="width:' + w + 'px">' + time(s) + '</th>';
        html += '</tr>';
        for (var d = 0; d < 7; d++) {
            html += '<tr><th>' + days[d] + '</th>';
            for (var s = 0; s < steps; s++) {
                var i = intervals[d], on = i && s >= i.start && s < i.start + i.length;
                html += '<td class="' + (on ? 'wsOn' : 'wsOff') + '" style="height:' + h + 'px" data-day="' + d + '" data-step="' + s + '"></td>';
            }
            html += '</tr>';
        }
        var div = document.getElementById(objName);
        div.innerHTML = html + '</table>';
        var cells = div.getElementsByTagName('td');
        for (var c = 0; c < cells.length; c++)
            if (cells[c].getAttribute('data-day') != null)
                cells[c].onclick = function () { click.call(self, +this.getAttribute('data-day'), +this.getAttribute('data-step')); };
    }

    // Часы занятий за неделю по каждому дню (0 - понедельник).
    this.getHours = function (day) {
        return intervals[day] ? intervals[day].length * stepMin / 60 : 0;
    };

    render();
}
