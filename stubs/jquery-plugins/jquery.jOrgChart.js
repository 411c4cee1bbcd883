// Замена плагина jQuery "jOrgChart" (jquery.jOrgChart.js, нет в npm) - только то, что вызывает 029 ls.js:
// $(ul).jOrgChart({ chartElement, dragAndDrop }) рисует в chartElement дерево первого li списка (div.node в таблицах,
// как у плагина); с dragAndDrop узел (jQuery UI draggable/droppable) переносится на другой узел: его li становится
// потомком li узла в самом списке (событие drop), затем дерево рисуется заново (dragstop).
(function ($) {
    $.fn.jOrgChart = function (options) {
        var opts = $.extend({ chartElement: 'body', chartClass: 'jOrgChart', dragAndDrop: false }, options);
        var list = this, count = 0;

        function buildNode(li) {
            var node = $('<div class="node"/>').html(li.clone().children('ul').remove().end().html());
            li.data('tree-node', count);
            node.data('tree-node', count++);
            var children = li.children('ul').children('li');
            var table = $('<table cellpadding="0" cellspacing="0" border="0"/>');
            table.append($('<tr class="node-cells"/>').append($('<td class="node-cell"/>').attr('colspan', children.length * 2 || 2).append(node)));
            if (children.length) {
                table.append($('<tr/>').append($('<td/>').attr('colspan', children.length * 2).append('<div class="line down"></div>')));
                var lines = $('<tr/>');
                children.each(function (i) {
                    lines.append($('<td class="line left"/>').toggleClass('top', i > 0));
                    lines.append($('<td class="line right"/>').toggleClass('top', i < children.length - 1));
                });
                var row = $('<tr/>');
                children.each(function () {
                    row.append($('<td class="node-container" colspan="2"/>').append(buildNode($(this))));
                });
                table.append(lines).append(row);
            }
            return table;
        }

        var root = list.is('ul') ? list.children('li').first() : list;
        var container = $('<div/>').addClass(opts.chartClass).append(buildNode(root));
        $(opts.chartElement).append(container);

        if (opts.dragAndDrop) {
            var nodes = container.find('div.node');
            nodes.draggable({ helper: 'clone', opacity: 0.8, revert: 'invalid', distance: 10 });
            nodes.droppable({ accept: '.node', activeClass: 'drag-active', hoverClass: 'drop-hover' });
            // узел нельзя перенести в его же ветвь
            nodes.on('dragstart', function (event, ui) {
                $(this).closest('table').find('div.node').not(ui.helper).droppable('disable');
            });
            nodes.on('drop', function (event, ui) {
                var target = $(this).data('tree-node'), source = ui.draggable.data('tree-node');
                var byNode = function (id) { return list.find('li').filter(function () { return $(this).data('tree-node') === id; }); };
                var targetLi = byNode(target), sourceLi = byNode(source), sourceUl = sourceLi.parent('ul');
                if (!targetLi.children('ul').length) targetLi.append('<ul></ul>');
                targetLi.children('ul').append(sourceLi);
                if (!sourceUl.children().length) sourceUl.remove();
            });
            nodes.on('dragstop', function () {
                $(opts.chartElement).children().remove();
                list.jOrgChart(opts);
            });
        }
        return this;
    };
})(jQuery);
