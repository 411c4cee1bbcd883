// Логическая схема (029 ccLSQuestion): initLS() рисует термины скрытого списка ul.lsTerms (li с id термина, вложенные
// ul - связи, сохраненные учащимся) деревом jOrgChart в #chart под общим корнем "Схема"; перенос термина на другой
// термин делает его потомком, на корень - термином верхнего уровня. После переноса связи пишутся в скрытое поле
// lstree как "родитель:потомок,..." (id терминов) и страница отправляется: ccLSQuestion сохраняет их и рисует схему
// заново, "Проверить" проверяет сохраненные. Элемент, перерисованный на той же странице, вызывает initLS() еще раз.
function initLS() {
    var terms = jQuery('ul.lsTerms');
    if (terms.children('li.lsRoot').length) return;
    var root = jQuery('<li class="lsRoot">Схема</li>').append(jQuery('<ul/>').append(terms.children()));
    terms.append(root);
    terms.jOrgChart({ chartElement: '#chart', dragAndDrop: true });
    jQuery('#chart').on('drop', 'div.node', function () {
        var links = root.find('li').map(function () {
            var parent = jQuery(this).parent().closest('li');
            return parent.is(root) ? null : parent.attr('id') + ':' + this.id;
        }).get();
        var field = jQuery('input[id$=lstree]').val(links.join(','));
        __doPostBack(field.attr('name'), '');
    });
}
