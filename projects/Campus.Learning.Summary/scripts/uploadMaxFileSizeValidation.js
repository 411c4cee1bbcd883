// Реферат-рецензия (028 ccSummaryControl): файл, выбранный в поле загрузки (input.uploadControl), не должен быть
// больше maxRequestLength (байт; элемент берет его из httpRuntime web.config): иначе поле очищается с сообщением.
(function () {
    function bind() {
        var inputs = document.querySelectorAll('input.uploadControl[type=file]');
        for (var i = 0; i < inputs.length; i++)
            inputs[i].addEventListener('change', function () {
                if (this.files && this.files.length && typeof maxRequestLength != 'undefined' && this.files[0].size > maxRequestLength) {
                    alert('Размер файла превышает ' + Math.floor(maxRequestLength / 1024 / 1024) + ' МБ.');
                    this.value = '';
                }
            });
    }
    if (document.readyState == 'loading') document.addEventListener('DOMContentLoaded', bind); else bind();
})();
