/* Stand-in for the product's player QuaviNor.Player.dll over waveOut (see README): opens WAV,
 * MP3 and WMA files and plays them at real-time pace, in buffers of about 100 ms, into the sink
 * ($QUAVINOR_WAVEOUT). Times are in 100-ns units, peaks on the 16-bit scale. PlayerStop never
 * waits on the playback thread: it delivers the close callback itself, on the caller's thread. */
#include "audio.h"
#include <pthread.h>
#include <stdlib.h>
#include <time.h>

typedef void (*callback)(int64_t, int64_t, int64_t);
static callback on_open, on_done, on_close, on_file_open, on_file_close;

typedef struct { int stopped; uint64_t end; } session;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;   /* guards current, paused, stopped */
static pthread_mutex_t file_lock = PTHREAD_MUTEX_INITIALIZER;
static reader *file;
static session *current;
static int paused;

void PlayerWaveOutOpenCallBack(callback f) { on_open = f; }
void PlayerWaveOutDoneCallBack(callback f) { on_done = f; }
void PlayerWaveOutCloseCallBack(callback f) { on_close = f; }
void PlayerWaveOutFileOpenCallBack(callback f) { on_file_open = f; }
void PlayerWaveOutFileCloseCallBack(callback f) { on_file_close = f; }

static int64_t position(void)
{
    pthread_mutex_lock(&file_lock);
    int64_t pos = file ? reader_position(file) : 0;
    pthread_mutex_unlock(&file_lock);
    return pos;
}

/* Ends the session once; the one who ends it delivers the close callback. */
static void finish(session *s)
{
    pthread_mutex_lock(&lock);
    int mine = !s->stopped;
    s->stopped = 1;
    pthread_mutex_unlock(&lock);
    if (mine && on_close) on_close(0, 0, position());
}

static int64_t now(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return t.tv_sec * 10000000LL + t.tv_nsec / 100;
}

static void *play(void *arg)
{
    session *s = arg;
    if (on_open) on_open(0, 0, 0);
    int64_t deadline = now();
    uint8_t *buf = NULL;
    for (;;) {
        pthread_mutex_lock(&lock);
        int stop = s->stopped, wait = paused;
        pthread_mutex_unlock(&lock);
        if (stop) break;
        if (wait) { sleep_100ns(100000); deadline = now(); continue; }

        pthread_mutex_lock(&file_lock);
        if (!file) { pthread_mutex_unlock(&file_lock); finish(s); break; }
        const audio_format *f = reader_format(file);
        int block = f->channels * f->bits / 8, size = f->rate / 10 * block;
        int64_t pos = reader_position(file);
        if (s->end && (uint64_t)pos + 1000000 > s->end)
            size = (int)(((int64_t)s->end - pos) * f->rate / 10000000 * block);
        buf = realloc(buf, size > 0 ? size : 1);
        int n = size > 0 ? reader_read(file, buf, size) : 0;
        int channels = f->channels, bits = f->bits, rate = f->rate;
        pos = reader_position(file);
        pthread_mutex_unlock(&file_lock);
        if (n <= 0) { finish(s); break; }

        sink_write(buf, n);
        deadline += (int64_t)n * 10000000 / ((int64_t)rate * block);
        sleep_100ns(deadline - now());
        int left, right;
        pcm_peaks(buf, n, channels, bits, &left, &right);
        pthread_mutex_lock(&lock);
        stop = s->stopped;
        pthread_mutex_unlock(&lock);
        if (!stop && on_done) on_done(left, right, pos);
    }
    free(buf);
    pthread_mutex_lock(&lock);
    if (current == s) current = NULL;
    pthread_mutex_unlock(&lock);
    free(s);
    return NULL;
}

void PlayerStop(void)
{
    pthread_mutex_lock(&lock);
    session *s = current;
    current = NULL;
    pthread_mutex_unlock(&lock);
    if (s) finish(s);   /* the thread frees s once it sees it stopped */
}

static int start(uint64_t from, uint64_t duration)
{
    PlayerStop();
    pthread_mutex_lock(&file_lock);
    int ok = file != NULL;
    if (ok) reader_seek(file, from);
    pthread_mutex_unlock(&file_lock);
    if (!ok) return 1;
    session *s = calloc(1, sizeof *s);
    s->end = duration ? from + duration : 0;
    pthread_mutex_lock(&lock);
    current = s;
    paused = 0;
    pthread_mutex_unlock(&lock);
    pthread_t t;
    pthread_create(&t, NULL, play, s);
    pthread_detach(t);
    return 0;
}

int PlayerStart(uint64_t from, uint64_t duration) { return start(from, duration); }
int PlayerStart2(uint32_t device, uint64_t from, uint64_t duration) { (void)device; return start(from, duration); }

void PlayerPause(void)
{
    pthread_mutex_lock(&lock);
    paused = !paused;
    pthread_mutex_unlock(&lock);
}

void PlayerClose(void)
{
    PlayerStop();
    pthread_mutex_lock(&file_lock);
    int was = file != NULL;
    reader_close(file);
    file = NULL;
    pthread_mutex_unlock(&file_lock);
    if (was && on_file_close) on_file_close(0, 0, 0);
}

static int open_file(const uint16_t *name, reader *(*opener)(const char *))
{
    PlayerClose();
    char *path = utf16_to_utf8(name);
    reader *r = opener(path);
    free(path);
    pthread_mutex_lock(&file_lock);
    file = r;
    pthread_mutex_unlock(&file_lock);
    if (!r) return 1;
    if (on_file_open) on_file_open(0, 0, reader_format(r)->duration);
    return 0;
}

int PlayerOpenWAVFile(const uint16_t *name) { return open_file(name, reader_open_wav); }
int PlayerOpenWMAMP3File(const uint16_t *name) { return open_file(name, reader_open_compressed); }

static const audio_format *format(void) { static audio_format none; return file ? reader_format(file) : &none; }
int PlayerGetBitrate(void) { return format()->bitrate; }
int PlayerGetChannel(void) { return format()->channels; }
int PlayerGetBitsPerSample(void) { return format()->bits; }
int PlayerGetSamplesPerSec(void) { return format()->rate; }
int64_t PlayerGetFileDuration(void) { return format()->duration; }
int64_t PlayerGetSampleTime(void) { return position(); }
void PlayerCreate(void) { }
void PlayerDelete(void) { PlayerClose(); }
