/*
 * Заменитель звукового устройства Windows для NAudio 1.10 под Mono (Linux): функции WinMM (winmm.dll) и ACM
 * (Msacm32.dll), которые NAudio вызывает в 030, и только они. NAudio.dll.config (<dllmap>) направляет их сюда.
 *  - Микрофон (waveIn*): читает WAV-файл из переменной окружения WINMM_RECORD_WAV (PCM 8/16 бит, любая частота и число
 *    каналов; приводится к формату записи), отдает его буферами в реальном времени, после конца файла - тишину.
 *    Заполненный буфер уходит окну NAudio сообщением MM_WIM_DATA (CALLBACK_WINDOW), как у WinMM: через
 *    XplatUI.PostMessage из Mono (WindowMessages.cs этой же папки, вызывается через встраиваемый API Mono).
 *  - Воспроизведение (waveOut*, CALLBACK_FUNCTION): все проигранное в процессе дописывается в WAV-файл из переменной
 *    WINMM_PLAY_WAV (если не задана - никуда), буферы возвращаются (MM_WOM_DONE) в реальном времени.
 *  - ACM: только MP3 -> PCM 16 бит (Mp3FileReader), декодирует libmpg123 из Debian.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <mpg123.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define MMSYSERR_NOERROR 0
#define MMSYSERR_INVALHANDLE 5
#define MMSYSERR_INVALPARAM 11
#define ACMERR_NOTPOSSIBLE 512
#define WHDR_DONE 1
#define WHDR_PREPARED 2
#define WHDR_INQUEUE 0x10
#define CALLBACK_TYPEMASK 0x70000
#define CALLBACK_WINDOW 0x10000
#define CALLBACK_FUNCTION 0x30000
#define MM_WOM_DONE 0x3BD
#define MM_WIM_DATA 0x3C0
#define ACMSTREAMHEADER_STATUSF_DONE 0x10000
#define ACMSTREAMHEADER_STATUSF_PREPARED 0x20000
#define ACM_STREAMCONVERTF_START 0x10
#define MAX_QUEUE 64

#pragma pack(push, 2)
typedef struct { uint16_t wFormatTag, nChannels; uint32_t nSamplesPerSec, nAvgBytesPerSec; uint16_t nBlockAlign, wBitsPerSample, cbSize; } WAVEFORMATEX;
#pragma pack(pop)

typedef struct { char *lpData; uint32_t dwBufferLength, dwBytesRecorded; void *dwUser; uint32_t dwFlags, dwLoops; void *lpNext, *reserved; } WAVEHDR;

typedef struct {
    uint32_t cbStruct, fdwStatus; void *dwUser;
    unsigned char *pbSrc; uint32_t cbSrcLength, cbSrcLengthUsed; void *dwSrcUser;
    unsigned char *pbDst; uint32_t cbDstLength, cbDstLengthUsed; void *dwDstUser;
    uint32_t dwReservedDriver[10];
} ACMSTREAMHEADER;

typedef void (*wave_callback)(void *handle, int message, void *instance, WAVEHDR *header, void *reserved);

/* Устройство записи или воспроизведения: очередь буферов и поток, который их обслуживает в реальном времени. */
typedef struct {
    int input;
    WAVEFORMATEX format;
    uintptr_t callback, instance;
    uint32_t flags;
    pthread_t thread;
    pthread_mutex_t lock;
    pthread_cond_t changed;
    WAVEHDR *queue[MAX_QUEUE];
    int count, running, closing;
    WAVEHDR *done[MAX_QUEUE];
    int done_count;
    void *domain, *post; /* домен приложения, открывшего запись (окно NAudio в нем), и WindowMessages.Post */
    int16_t *samples;
    size_t sample_count, position;
} device;

/* ---------- доставка MM_WIM_DATA окну NAudio через Mono ---------- */

static void *mono_function(const char *name) { return dlsym(RTLD_DEFAULT, name); }

/* Находит WindowMessages.Post (WinMM.Stub.dll рядом с этой библиотекой) в домене приложения, где открыто устройство. */
static void *post_method(void *domain)
{
    Dl_info info;
    char path[4096];
    dladdr((void *)post_method, &info);
    snprintf(path, sizeof path, "%s", info.dli_fname);
    strcpy(strrchr(path, '/') ? strrchr(path, '/') + 1 : path, "WinMM.Stub.dll");
    void *assembly = ((void *(*)(void *, const char *))mono_function("mono_domain_assembly_open"))(domain, path);
    if (!assembly) { fprintf(stderr, "winmm: %s not loaded\n", path); return NULL; }
    void *image = ((void *(*)(void *))mono_function("mono_assembly_get_image"))(assembly);
    void *klass = ((void *(*)(void *, const char *, const char *))mono_function("mono_class_from_name"))(image, "WinMM.Stub", "WindowMessages");
    return klass ? ((void *(*)(void *, const char *, int))mono_function("mono_class_get_method_from_name"))(klass, "Post", 4) : NULL;
}

/* Поток присоединяется к Mono только на время вызова: между сообщениями и при выходе программы Mono его не ждет. */
static void post_message(device *d, int message, void *header)
{
    void *thread = ((void *(*)(void *))mono_function("mono_thread_attach"))(d->domain);
    if (!d->post)
        d->post = post_method(d->domain);
    uintptr_t hwnd = d->callback;
    void *wparam = d, *args[4] = { &hwnd, &message, &wparam, &header };
    if (d->post)
        ((void *(*)(void *, void *, void **, void **))mono_function("mono_runtime_invoke"))(d->post, NULL, args, NULL);
    ((void (*)(void *))mono_function("mono_thread_detach"))(thread);
}

/* ---------- WAV ---------- */

/* Читает WAV (PCM 8/16 бит) и приводит к моно 16 бит с частотой rate (линейная интерполяция). */
static int16_t *read_wav(const char *path, uint32_t rate, size_t *count)
{
    FILE *file = path && *path ? fopen(path, "rb") : NULL;
    *count = 0;
    if (!file) return NULL;
    unsigned char head[12], chunk[8];
    WAVEFORMATEX format = { 0 };
    unsigned char *data = NULL;
    uint32_t size = 0;
    if (fread(head, 1, 12, file) != 12 || memcmp(head, "RIFF", 4) || memcmp(head + 8, "WAVE", 4)) { fclose(file); return NULL; }
    while (fread(chunk, 1, 8, file) == 8) {
        uint32_t length = chunk[4] | chunk[5] << 8 | chunk[6] << 16 | (uint32_t)chunk[7] << 24;
        if (!memcmp(chunk, "fmt ", 4)) {
            if (fread(&format, 1, length < sizeof format ? length : sizeof format, file) == 0) break;
            if (length > sizeof format) fseek(file, length - sizeof format, SEEK_CUR);
        } else if (!memcmp(chunk, "data", 4)) {
            data = malloc(length ? length : 1);
            size = fread(data, 1, length, file);
            break;
        } else fseek(file, length + (length & 1), SEEK_CUR);
    }
    fclose(file);
    if (!data || format.wFormatTag != 1 || (format.wBitsPerSample != 8 && format.wBitsPerSample != 16) || !format.nChannels) { free(data); return NULL; }
    size_t frames = size / format.nBlockAlign;
    double *mono = malloc((frames + 1) * sizeof *mono);
    for (size_t i = 0; i < frames; i++) {
        double sum = 0;
        for (int c = 0; c < format.nChannels; c++) {
            unsigned char *p = data + i * format.nBlockAlign + c * format.wBitsPerSample / 8;
            sum += format.wBitsPerSample == 8 ? (p[0] - 128) * 256 : (int16_t)(p[0] | p[1] << 8);
        }
        mono[i] = sum / format.nChannels;
    }
    free(data);
    size_t out = (size_t)((double)frames * rate / format.nSamplesPerSec);
    int16_t *result = malloc((out + 1) * sizeof *result);
    for (size_t i = 0; i < out; i++) {
        double at = (double)i * format.nSamplesPerSec / rate;
        size_t k = (size_t)at;
        double next = k + 1 < frames ? mono[k + 1] : mono[k];
        result[i] = (int16_t)(mono[k] + (next - mono[k]) * (at - k));
    }
    free(mono);
    *count = out;
    return result;
}

/* Дописывает проигранное в WINMM_PLAY_WAV: первый раз в процессе файл создается, дальше данные добавляются. */
static void write_played(const WAVEFORMATEX *format, const char *bytes, uint32_t length)
{
    static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
    static int created;
    const char *path = getenv("WINMM_PLAY_WAV");
    if (!path || !*path) return;
    pthread_mutex_lock(&lock);
    FILE *file = fopen(path, created ? "r+b" : "w+b");
    if (file) {
        uint32_t riff = 0, data = 0, fmt_size = 18;
        if (!created) {
            WAVEFORMATEX f = *format;
            f.cbSize = 0;
            fwrite("RIFF\0\0\0\0WAVEfmt ", 1, 16, file);
            fwrite(&fmt_size, 4, 1, file);
            fwrite(&f, 1, 18, file);
            fwrite("data\0\0\0\0", 1, 8, file);
            created = 1;
        }
        fseek(file, 42, SEEK_SET);
        if (fread(&data, 4, 1, file) != 1) data = 0;
        fseek(file, 0, SEEK_END);
        fwrite(bytes, 1, length, file);
        data += length;
        riff = 38 + data;
        fseek(file, 4, SEEK_SET);
        fwrite(&riff, 4, 1, file);
        fseek(file, 42, SEEK_SET);
        fwrite(&data, 4, 1, file);
        fclose(file);
    }
    pthread_mutex_unlock(&lock);
}

/* ---------- поток устройства ---------- */

static void deliver(device *d, WAVEHDR *header)
{
    if (d->input && d->domain)
        post_message(d, MM_WIM_DATA, header);
    else if (!d->input && (d->flags & CALLBACK_TYPEMASK) == CALLBACK_FUNCTION && d->callback)
        ((wave_callback)d->callback)(d, MM_WOM_DONE, (void *)d->instance, header, NULL);
}

static void finish(device *d, WAVEHDR *header)
{
    header->dwFlags = (header->dwFlags & ~WHDR_INQUEUE) | WHDR_DONE;
    d->done[d->done_count++] = header;
}

static void *device_thread(void *argument)
{
    device *d = argument;
    struct timespec next;
    int waiting = 0;
    clock_gettime(CLOCK_MONOTONIC, &next);
    pthread_mutex_lock(&d->lock);
    while (!d->closing) {
        if (d->done_count) {
            WAVEHDR *done[MAX_QUEUE];
            int n = d->done_count;
            memcpy(done, d->done, n * sizeof *done);
            d->done_count = 0;
            pthread_mutex_unlock(&d->lock);
            for (int i = 0; i < n; i++) deliver(d, done[i]);
            pthread_mutex_lock(&d->lock);
            continue;
        }
        if (!d->running || !d->count) {
            pthread_cond_wait(&d->changed, &d->lock);
            clock_gettime(CLOCK_MONOTONIC, &next);
            waiting = 0;
            continue;
        }
        WAVEHDR *header = d->queue[0];
        if (!waiting) {
            /* буфер длится столько, сколько его звук: он готов через это время, как у настоящего устройства */
            uint64_t nanoseconds = next.tv_nsec + (uint64_t)header->dwBufferLength * 1000000000ull / (d->format.nAvgBytesPerSec ? d->format.nAvgBytesPerSec : 1);
            next.tv_sec += nanoseconds / 1000000000ull;
            next.tv_nsec = nanoseconds % 1000000000ull;
            waiting = 1;
        }
        if (pthread_cond_timedwait(&d->changed, &d->lock, &next) != ETIMEDOUT)
            continue;
        waiting = 0;
        if (!d->running || !d->count || d->queue[0] != header)
            continue;
        memmove(d->queue, d->queue + 1, --d->count * sizeof *d->queue);
        if (d->input) {
            int16_t *out = (int16_t *)header->lpData;
            uint32_t n = header->dwBufferLength / 2;
            for (uint32_t i = 0; i < n; i++)
                out[i] = d->position < d->sample_count ? d->samples[d->position++] : 0;
            header->dwBytesRecorded = n * 2;
        } else
            write_played(&d->format, header->lpData, header->dwBufferLength);
        finish(d, header);
    }
    pthread_mutex_unlock(&d->lock);
    return NULL;
}

static device *open_device(int input, const WAVEFORMATEX *format, uintptr_t callback, uintptr_t instance, uint32_t flags)
{
    device *d = calloc(1, sizeof *d);
    d->input = input;
    d->format = *format;
    d->callback = callback;
    d->instance = instance;
    d->flags = flags;
    d->running = !input;
    pthread_condattr_t attributes;
    pthread_condattr_init(&attributes);
    pthread_condattr_setclock(&attributes, CLOCK_MONOTONIC);
    pthread_mutex_init(&d->lock, NULL);
    pthread_cond_init(&d->changed, &attributes);
    if (input && (flags & CALLBACK_TYPEMASK) == CALLBACK_WINDOW && mono_function("mono_domain_get"))
        d->domain = ((void *(*)(void))mono_function("mono_domain_get"))();
    if (input)
        d->samples = read_wav(getenv("WINMM_RECORD_WAV"), format->nSamplesPerSec, &d->sample_count);
    pthread_create(&d->thread, NULL, device_thread, d);
    return d;
}

static int add_buffer(device *d, WAVEHDR *header)
{
    if (!d || !header) return MMSYSERR_INVALHANDLE;
    pthread_mutex_lock(&d->lock);
    header->dwFlags = (header->dwFlags & ~WHDR_DONE) | WHDR_INQUEUE;
    header->dwBytesRecorded = 0;
    int result = d->count < MAX_QUEUE ? (d->queue[d->count++] = header, MMSYSERR_NOERROR) : MMSYSERR_INVALPARAM;
    pthread_cond_broadcast(&d->changed);
    pthread_mutex_unlock(&d->lock);
    return result;
}

static int set_running(device *d, int running, int reset)
{
    if (!d) return MMSYSERR_INVALHANDLE;
    pthread_mutex_lock(&d->lock);
    d->running = running;
    if (reset) {
        for (int i = 0; i < d->count; i++) finish(d, d->queue[i]);
        d->count = 0;
    }
    pthread_cond_broadcast(&d->changed);
    pthread_mutex_unlock(&d->lock);
    return MMSYSERR_NOERROR;
}

static int close_device(device *d)
{
    if (!d) return MMSYSERR_INVALHANDLE;
    pthread_mutex_lock(&d->lock);
    d->closing = 1;
    pthread_cond_broadcast(&d->changed);
    pthread_mutex_unlock(&d->lock);
    if (!pthread_equal(pthread_self(), d->thread))
        pthread_join(d->thread, NULL);
    free(d->samples);
    free(d);
    return MMSYSERR_NOERROR;
}

static int prepare(WAVEHDR *header, int prepared)
{
    if (!header) return MMSYSERR_INVALPARAM;
    header->dwFlags = prepared ? header->dwFlags | WHDR_PREPARED : header->dwFlags & ~WHDR_PREPARED;
    return MMSYSERR_NOERROR;
}

/* ---------- WinMM: запись ---------- */

uint32_t waveInGetNumDevs(void) { return 1; }
int waveInOpen(device **handle, uintptr_t id, const WAVEFORMATEX *format, uintptr_t callback, uintptr_t instance, uint32_t flags)
{
    if (!format || format->wFormatTag != 1 || format->wBitsPerSample != 16 || format->nChannels != 1) return 32; /* WAVERR_BADFORMAT */
    *handle = open_device(1, format, callback, instance, flags);
    return MMSYSERR_NOERROR;
}
int waveInPrepareHeader(device *d, WAVEHDR *header, uint32_t size) { return prepare(header, 1); }
int waveInUnprepareHeader(device *d, WAVEHDR *header, uint32_t size) { return prepare(header, 0); }
int waveInAddBuffer(device *d, WAVEHDR *header, uint32_t size) { return add_buffer(d, header); }
int waveInStart(device *d) { return set_running(d, 1, 0); }
int waveInStop(device *d) { return set_running(d, 0, 0); }
int waveInReset(device *d) { return set_running(d, 0, 1); }
int waveInClose(device *d) { return close_device(d); }

/* ---------- WinMM: воспроизведение ---------- */

uint32_t waveOutGetNumDevs(void) { return 1; }
int waveOutOpen(device **handle, uintptr_t id, const WAVEFORMATEX *format, uintptr_t callback, uintptr_t instance, uint32_t flags)
{
    if (!format) return MMSYSERR_INVALPARAM;
    *handle = open_device(0, format, callback, instance, flags);
    return MMSYSERR_NOERROR;
}
int waveOutPrepareHeader(device *d, WAVEHDR *header, uint32_t size) { return prepare(header, 1); }
int waveOutUnprepareHeader(device *d, WAVEHDR *header, uint32_t size) { return prepare(header, 0); }
int waveOutWrite(device *d, WAVEHDR *header, uint32_t size) { return add_buffer(d, header); }
int waveOutPause(device *d) { return set_running(d, 0, 0); }
int waveOutRestart(device *d) { return set_running(d, 1, 0); }
int waveOutReset(device *d) { return set_running(d, 1, 1); }
int waveOutClose(device *d) { return close_device(d); }

/* ---------- ACM: MP3 -> PCM через libmpg123 ---------- */

typedef struct { mpg123_handle *decoder; WAVEFORMATEX source, destination; } acm_stream;

int acmFormatSuggest(void *driver, const WAVEFORMATEX *source, WAVEFORMATEX *destination, uint32_t size, uint32_t flags)
{
    if (!source || !destination || source->wFormatTag != 0x55) return ACMERR_NOTPOSSIBLE;
    destination->wFormatTag = 1;
    destination->nChannels = source->nChannels;
    destination->nSamplesPerSec = source->nSamplesPerSec;
    destination->wBitsPerSample = 16;
    destination->nBlockAlign = 2 * source->nChannels;
    destination->nAvgBytesPerSec = destination->nBlockAlign * source->nSamplesPerSec;
    return MMSYSERR_NOERROR;
}

static int open_decoder(acm_stream *s)
{
    if (s->decoder) mpg123_delete(s->decoder);
    s->decoder = mpg123_new(NULL, NULL);
    if (!s->decoder) return ACMERR_NOTPOSSIBLE;
    mpg123_param(s->decoder, MPG123_ADD_FLAGS, MPG123_QUIET, 0);
    mpg123_format_none(s->decoder);
    mpg123_format(s->decoder, s->destination.nSamplesPerSec, s->destination.nChannels == 1 ? MPG123_MONO : MPG123_STEREO, MPG123_ENC_SIGNED_16);
    return mpg123_open_feed(s->decoder) == MPG123_OK ? MMSYSERR_NOERROR : ACMERR_NOTPOSSIBLE;
}

int acmStreamOpen(acm_stream **handle, void *driver, const WAVEFORMATEX *source, const WAVEFORMATEX *destination, void *filter, uintptr_t callback, uintptr_t instance, uint32_t flags)
{
    if (!source || !destination || source->wFormatTag != 0x55 || destination->wFormatTag != 1 || destination->wBitsPerSample != 16) return ACMERR_NOTPOSSIBLE;
    static int initialized;
    if (!initialized) { mpg123_init(); initialized = 1; }
    acm_stream *s = calloc(1, sizeof *s);
    s->source = *source;
    s->destination = *destination;
    if (open_decoder(s)) { free(s); return ACMERR_NOTPOSSIBLE; }
    *handle = s;
    return MMSYSERR_NOERROR;
}

int acmStreamSize(acm_stream *s, uint32_t input, uint32_t *output, uint32_t flags)
{
    if (!s) return MMSYSERR_INVALHANDLE;
    uint64_t ratio = s->destination.nAvgBytesPerSec / (s->source.nAvgBytesPerSec ? s->source.nAvgBytesPerSec : 1000) + 1;
    /* ACM_STREAMSIZEF_SOURCE (0): сколько PCM выйдет из input байт MP3 (с запасом на кадр); иначе обратно */
    *output = flags == 0 ? (uint32_t)(input * ratio * 2 + 16384) : (uint32_t)(input / ratio + 1);
    return MMSYSERR_NOERROR;
}

int acmStreamPrepareHeader(acm_stream *s, ACMSTREAMHEADER *h, uint32_t flags) { h->fdwStatus |= ACMSTREAMHEADER_STATUSF_PREPARED; return MMSYSERR_NOERROR; }
int acmStreamUnprepareHeader(acm_stream *s, ACMSTREAMHEADER *h, uint32_t flags) { h->fdwStatus &= ~ACMSTREAMHEADER_STATUSF_PREPARED; return MMSYSERR_NOERROR; }
int acmStreamReset(acm_stream *s, uint32_t flags) { return MMSYSERR_NOERROR; }

int acmStreamConvert(acm_stream *s, ACMSTREAMHEADER *h, uint32_t flags)
{
    if (!s || !h) return MMSYSERR_INVALHANDLE;
    if ((flags & ACM_STREAMCONVERTF_START) && open_decoder(s)) return ACMERR_NOTPOSSIBLE;
    size_t used = 0, done = 0;
    mpg123_feed(s->decoder, h->pbSrc, h->cbSrcLength);
    for (;;) {
        int result = mpg123_read(s->decoder, h->pbDst + used, h->cbDstLength - used, &done);
        used += done;
        if (result == MPG123_NEW_FORMAT || (result == MPG123_OK && used < h->cbDstLength)) continue;
        break;
    }
    h->cbSrcLengthUsed = h->cbSrcLength;
    h->cbDstLengthUsed = used;
    h->fdwStatus |= ACMSTREAMHEADER_STATUSF_DONE;
    return MMSYSERR_NOERROR;
}

int acmStreamClose(acm_stream *s, uint32_t flags)
{
    if (!s) return MMSYSERR_INVALHANDLE;
    mpg123_delete(s->decoder);
    free(s);
    return MMSYSERR_NOERROR;
}
