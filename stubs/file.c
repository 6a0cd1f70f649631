/* Stand-in for the product's native file reader/writer QuaviNor.File.dll (see README): the
 * FileRead and FileWrite calls of QuaviNor.Win32.File, one file each per process. A recorder's
 * data callback may still write while another thread closes, so every call holds one lock. */
#include "audio.h"
#include <pthread.h>
#include <stdlib.h>
#include <string.h>

typedef struct {
    uint16_t wFormatTag, nChannels;
    uint32_t nSamplesPerSec, nAvgBytesPerSec;
    uint16_t nBlockAlign, wBitsPerSample, cbSize;
} WAVEFORMATEX;

static reader *in;
static writer *out;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
#define LOCKED(statement) do { pthread_mutex_lock(&lock); statement; pthread_mutex_unlock(&lock); } while (0)

static int open_reader(reader *r, WAVEFORMATEX *wfx)
{
    reader_close(in);
    in = r;
    memset(wfx, 0, sizeof *wfx);
    if (!r) return 0;
    const audio_format *f = reader_format(r);
    wfx->wFormatTag = 1;
    wfx->nChannels = f->channels;
    wfx->nSamplesPerSec = f->rate;
    wfx->wBitsPerSample = f->bits;
    wfx->nBlockAlign = f->channels * f->bits / 8;
    wfx->nAvgBytesPerSec = wfx->nBlockAlign * f->rate;
    return 1;
}

int FileReadOpenWAVFile(const uint16_t *name, WAVEFORMATEX *wfx)
{
    char *path = utf16_to_utf8(name);
    int ok;
    LOCKED(ok = open_reader(reader_open_wav(path), wfx));
    free(path);
    return ok;
}

int FileReadOpenWMAMP3File(const uint16_t *name, WAVEFORMATEX *wfx, uint32_t *max_buffer)
{
    char *path = utf16_to_utf8(name);
    int ok;
    LOCKED(ok = open_reader(reader_open_compressed(path), wfx));
    free(path);
    *max_buffer = wfx->nAvgBytesPerSec;
    return ok;
}

void FileReadCloseFile(void)
{
    LOCKED(reader_close(in); in = NULL);
}

uint64_t FileReadGetFileDuration(void)
{
    uint64_t duration;
    LOCKED(duration = in ? reader_format(in)->duration : 0);
    return duration;
}

void FileFillDataFunc2(uint8_t *buffer, int32_t *size, int64_t *pos)
{
    LOCKED(*size = in ? reader_read(in, buffer, *size) : 0; *pos = in ? reader_position(in) : 0);
}

static int open_writer(writer *w)
{
    writer_close(out);
    out = w;
    return w != NULL;
}

int FileWriteOpenWaveFile(const uint16_t *name, WAVEFORMATEX wfx)
{
    char *path = utf16_to_utf8(name);
    int ok;
    LOCKED(ok = open_writer(writer_open_wav(path, wfx.nChannels, wfx.nSamplesPerSec, wfx.wBitsPerSample)));
    free(path);
    return ok;
}

int FileWriteOpenMP3File(const uint16_t *name, WAVEFORMATEX wfx, uint32_t kbps)
{
    char *path = utf16_to_utf8(name);
    int ok;
    LOCKED(ok = open_writer(writer_open_compressed(path, 0, wfx.nChannels, wfx.nSamplesPerSec, kbps * 1000)));
    free(path);
    return ok;
}

/* FileWrite.cs turns the bitrate into a quality number; this is its table read backwards. */
static const int quality_kbps[][2] = {
    {0, 320}, {1, 320}, {2, 256}, {3, 192}, {4, 160}, {5, 128}, {6, 96}, {7, 80}, {8, 64}, {9, 48},
    {11, 32}, {13, 20}, {16, 16}, {19, 12}, {23, 10}, {25, 8}, {27, 5}, {28, 4}};

int FileWriteOpenWMAFile(const uint16_t *name, WAVEFORMATEX *wfx, uint32_t quality)
{
    int kbps = 320;
    for (size_t i = 0; i < sizeof quality_kbps / sizeof quality_kbps[0]; i++)
        if (quality_kbps[i][0] == (int)quality) kbps = quality_kbps[i][1];
    wfx->wFormatTag = 1;
    if (wfx->nChannels != 1) wfx->nChannels = 2;
    wfx->nSamplesPerSec = 44100;
    wfx->wBitsPerSample = 16;
    wfx->nBlockAlign = 2 * wfx->nChannels;
    wfx->nAvgBytesPerSec = wfx->nBlockAlign * 44100;
    wfx->cbSize = 0;
    char *path = utf16_to_utf8(name);
    int ok;
    LOCKED(ok = open_writer(writer_open_compressed(path, 1, wfx->nChannels, 44100, kbps * 1000)));
    free(path);
    return ok;
}

void FileWriteCloseFile(void)
{
    LOCKED(writer_close(out); out = NULL);
}

void FileWriteDataFunc(const uint8_t *data, int32_t size)
{
    LOCKED(if (out) writer_write(out, data, size));
}
