/* Stand-in for the product's recorder QuaviNor.Recorder.dll over waveIn (see README): while
 * monitoring, it delivers buffers of about 100 ms in the format asked for, taken from the data of
 * the WAV file named by $QUAVINOR_WAVEIN (looped), or silence without it. Positions are in 100-ns
 * units, peaks on the 16-bit scale. RecorderRecordMonitorOff never waits on the capture thread. */
#include "audio.h"
#include <pthread.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

typedef struct { int32_t left, right; int64_t pos; } CallBackParam;
typedef void (*proc)(CallBackParam *);
typedef void (*buffer_proc)(const uint8_t *, int32_t, CallBackParam *);
static proc on_open, on_stop;
static buffer_proc on_data;
static void *get_int, *get_string, *write_int, *write_string;   /* kept; not needed here */

typedef struct { int stopped, channels, rate, bits; } capture;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static capture *current;

void RecorderGetProfileIntCallBack(void *f) { get_int = f; }
void RecorderGetProfileStringCallBack(void *f) { get_string = f; }
void RecorderWriteProfileIntCallBack(void *f) { write_int = f; }
void RecorderWriteProfileStringCallBack(void *f) { write_string = f; }
void RecorderWaveInOpenCallBack(proc f) { on_open = f; }
void RecorderWaveInDataCallBack(buffer_proc f) { on_data = f; }
void RecorderWaveInStopCallBack(proc f) { on_stop = f; }
int RecorderCreate(void) { return 0; }

static int sample(const uint8_t *p, int bits) { return bits == 16 ? (int16_t)(p[0] | p[1] << 8) : (p[0] - 128) * 256; }
static void put(uint8_t *p, int bits, int v) { if (bits == 16) { p[0] = v; p[1] = v >> 8; } else p[0] = (v >> 8) + 128; }

/* Fills out with frames of the capture's format from the input file, converting channels and
 * sample width; the file restarts at its end. */
static void fill(reader *in, capture *c, uint8_t *out, int frames)
{
    const audio_format *f = reader_format(in);
    int in_block = f->channels * f->bits / 8, out_block = c->channels * c->bits / 8;
    uint8_t *frame = malloc(in_block);
    for (int i = 0; i < frames; i++) {
        if (reader_read(in, frame, in_block) < in_block) {
            reader_seek(in, 0);
            if (reader_read(in, frame, in_block) < in_block) memset(frame, f->bits == 8 ? 128 : 0, in_block);
        }
        for (int ch = 0; ch < c->channels; ch++) {
            int from = ch < f->channels ? ch : f->channels - 1;
            put(out + i * out_block + ch * c->bits / 8, c->bits, sample(frame + from * f->bits / 8, f->bits));
        }
    }
    free(frame);
}

static void *run(void *arg)
{
    capture *c = arg;
    const char *name = getenv("QUAVINOR_WAVEIN");
    reader *in = name && *name ? reader_open_wav(name) : NULL;
    int block = c->channels * c->bits / 8, frames = c->rate / 10, size = frames * block;
    uint8_t *buf = malloc(size);
    CallBackParam p = {0, 0, 0};
    struct timespec start;
    clock_gettime(CLOCK_MONOTONIC, &start);
    int64_t delivered = 0;
    if (on_open) on_open(&p);
    for (;;) {
        if (in) fill(in, c, buf, frames); else memset(buf, c->bits == 8 ? 128 : 0, size);
        delivered += size;
        p.pos = delivered * 10000000 / ((int64_t)c->rate * block);
        struct timespec t;
        clock_gettime(CLOCK_MONOTONIC, &t);
        sleep_100ns(p.pos - ((t.tv_sec - start.tv_sec) * 10000000LL + (t.tv_nsec - start.tv_nsec) / 100));
        pcm_peaks(buf, size, c->channels, c->bits, &p.left, &p.right);
        pthread_mutex_lock(&lock);
        int stop = c->stopped;
        pthread_mutex_unlock(&lock);
        if (stop) break;
        if (on_data) on_data(buf, size, &p);
    }
    reader_close(in);
    free(buf);
    free(c);
    return NULL;
}

void RecorderRecordMonitorOff(void)
{
    pthread_mutex_lock(&lock);
    capture *c = current;
    current = NULL;
    if (c) c->stopped = 1;   /* the thread frees c once it sees this */
    pthread_mutex_unlock(&lock);
    if (c && on_stop) { CallBackParam p = {0, 0, 0}; on_stop(&p); }
}

int RecorderRecordMonitorOn(int channels, int rate, int bits)
{
    RecorderRecordMonitorOff();
    if (channels < 1 || rate < 1 || (bits != 8 && bits != 16)) return 1;
    capture *c = calloc(1, sizeof *c);
    c->channels = channels; c->rate = rate; c->bits = bits;
    pthread_mutex_lock(&lock);
    current = c;
    pthread_mutex_unlock(&lock);
    pthread_t t;
    pthread_create(&t, NULL, run, c);
    pthread_detach(t);
    return 0;
}

int RecorderRecordMonitorOn2(uint32_t device, int channels, int rate, int bits) { (void)device; return RecorderRecordMonitorOn(channels, rate, bits); }
void RecorderDelete(void) { RecorderRecordMonitorOff(); }
