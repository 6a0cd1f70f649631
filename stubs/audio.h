/* Shared by the native stand-ins QuaviNor.File.dll and QuaviNor.Player.dll (stubs/, see README):
 * reading and writing audio files as interleaved PCM. WAV is read and written by hand; MP3 and
 * WMA go through Debian's ffmpeg libraries. Times are in 100-ns units. */
#ifndef QUAVINOR_AUDIO_H
#define QUAVINOR_AUDIO_H
#include <stdint.h>
#include <stdio.h>

typedef struct reader reader;
typedef struct writer writer;

/* The PCM format a reader delivers (8-bit unsigned or 16-bit signed, interleaved). */
typedef struct {
    int channels, rate, bits;
    int64_t duration;   /* 100 ns */
    int bitrate;        /* bit/s of the file */
} audio_format;

reader *reader_open_wav(const char *path);
reader *reader_open_compressed(const char *path);
const audio_format *reader_format(reader *r);
int reader_read(reader *r, uint8_t *buf, int size); /* bytes filled, whole frames; 0 at the end */
int64_t reader_position(reader *r);                 /* 100 ns, after the data read so far */
void reader_seek(reader *r, int64_t pos);
void reader_close(reader *r);

/* 16-bit interleaved input for MP3 and WMA; bitrate in bit/s. */
writer *writer_open_wav(const char *path, int channels, int rate, int bits);
writer *writer_open_compressed(const char *path, int wma, int channels, int rate, int bitrate);
void writer_write(writer *w, const uint8_t *data, int len);
void writer_close(writer *w);

char *utf16_to_utf8(const uint16_t *s);
void sink_write(const uint8_t *data, int len);    /* appends to $QUAVINOR_WAVEOUT when set */
void pcm_peaks(const uint8_t *data, int len, int channels, int bits, int *left, int *right);
void sleep_100ns(int64_t t);
#endif
