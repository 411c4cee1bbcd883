// Медиаплеер (029 ccMPPlayer): видео узла ccFlashVideo - <video class="video-js mpvideo" data-setup=...> в панели
// вопроса (UpdatePanel). video.js сам ставит плеер только при загрузке страницы, поэтому здесь, в pageLoad, который
// ASP.NET AJAX вызывает при загрузке страницы и после каждого частичного обновления: плеер ушедшего со страницы видео
// убирается (новое видео приходит с тем же id), новое видео получает свой плеер.
function pageLoad() {
    for (var id in videojs.players) {
        var player = videojs.players[id];
        if (player && !jQuery.contains(document, player.el())) player.dispose();
    }
    jQuery('video.mpvideo').each(function () {
        if (!this.player) videojs(this);
    });
}
