/* Stand-in for the product's wave output QuaviNor.Wave.dll over waveOut (see README): queued
 * buffers play out at the format's real-time pace into the sink ($QUAVINOR_WAVEOUT). */
#include "audio.h"
#include <pthread.h>
#include <stdlib.h>
#include <string.h>

typedef struct {
    uint16_t wFormatTag, nChannels;
    uint32_t nSamplesPerSec, nAvgBytesPerSec;
    uint16_t nBlockAlign, wBitsPerSample, cbSize;
} WAVEFORMATEX;

typedef struct buffer { struct buffer *next; int len; uint8_t data[]; } buffer;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t wake = PTHREAD_COND_INITIALIZER;
static pthread_t thread;
static int running, paused;
static uint32_t device, bytes_per_sec;
static buffer *head, *tail;
static int64_t counter;

static void drop_queue(void)
{
    while (head) { buffer *b = head; head = b->next; free(b); }
    tail = NULL;
}

static void *play_out(void *arg)
{
    (void)arg;
    pthread_mutex_lock(&lock);
    while (running) {
        if (paused || !head) { pthread_cond_wait(&wake, &lock); continue; }
        buffer *b = head;
        head = b->next;
        if (!head) tail = NULL;
        pthread_mutex_unlock(&lock);
        sink_write(b->data, b->len);
        sleep_100ns(bytes_per_sec ? b->len * 10000000LL / bytes_per_sec : 0);
        free(b);
        pthread_mutex_lock(&lock);
        counter++;
    }
    pthread_mutex_unlock(&lock);
    return NULL;
}

void WaveWrite_Close(void);

void WaveWrite_Open(uint32_t deviceID, WAVEFORMATEX *wfx)
{
    WaveWrite_Close();
    device = deviceID;
    bytes_per_sec = wfx->nAvgBytesPerSec ? wfx->nAvgBytesPerSec : wfx->nSamplesPerSec * wfx->nChannels * wfx->wBitsPerSample / 8;
    counter = 0;
    paused = 0;
    running = 1;
    pthread_create(&thread, NULL, play_out, NULL);
}

void WaveWrite_UpdateDevice(uint32_t deviceID) { device = deviceID; }

void WaveWrite_Write(const uint8_t *data, int size)
{
    if (size <= 0) return;
    buffer *b = malloc(sizeof *b + size);
    b->next = NULL;
    b->len = size;
    memcpy(b->data, data, size);
    pthread_mutex_lock(&lock);
    if (tail) tail->next = b; else head = b;
    tail = b;
    pthread_cond_signal(&wake);
    pthread_mutex_unlock(&lock);
}

void WaveWrite_Close(void)
{
    pthread_mutex_lock(&lock);
    int was = running;
    running = 0;
    drop_queue();
    pthread_cond_signal(&wake);
    pthread_mutex_unlock(&lock);
    if (was) pthread_join(thread, NULL);
}

void WaveWrite_Pause(void)
{
    pthread_mutex_lock(&lock);
    paused = 1;
    pthread_mutex_unlock(&lock);
}

void WaveWrite_Restart(void)
{
    pthread_mutex_lock(&lock);
    paused = 0;
    pthread_cond_signal(&wake);
    pthread_mutex_unlock(&lock);
}

void WaveWrite_GoLive(void)
{
    pthread_mutex_lock(&lock);
    drop_queue();
    paused = 0;
    pthread_cond_signal(&wake);
    pthread_mutex_unlock(&lock);
}

void WaveWrite_SetBufferCounter(int64_t count)
{
    pthread_mutex_lock(&lock);
    counter = count;
    pthread_mutex_unlock(&lock);
}

int64_t WaveWrite_GetBufferCounter(void)
{
    pthread_mutex_lock(&lock);
    int64_t c = counter;
    pthread_mutex_unlock(&lock);
    return c;
}
