/* Shared audio file code of the native stand-ins (see audio.h). */
#include "audio.h"
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <libavformat/avformat.h>
#include <libavcodec/avcodec.h>
#include <libswresample/swresample.h>
#include <libavutil/opt.h>

struct reader {
    audio_format f;
    int block;
    int64_t pos_bytes;
    FILE *file;                  /* WAV */
    int64_t data_start, data_len;
    AVFormatContext *fmt;        /* MP3, WMA */
    AVCodecContext *dec;
    SwrContext *swr;
    AVPacket *pkt;
    AVFrame *frame;
    int stream, eof;
    uint8_t *pend;
    int pend_len, pend_off, pend_cap;
};

static uint32_t le32(const uint8_t *p) { return p[0] | p[1] << 8 | p[2] << 16 | (uint32_t)p[3] << 24; }
static uint16_t le16(const uint8_t *p) { return p[0] | p[1] << 8; }

reader *reader_open_wav(const char *path)
{
    FILE *f = fopen(path, "rb");
    uint8_t h[12], c[8], fmt[16];
    int have_fmt = 0;
    if (!f) return NULL;
    if (fread(h, 1, 12, f) != 12 || memcmp(h, "RIFF", 4) || memcmp(h + 8, "WAVE", 4)) { fclose(f); return NULL; }
    reader *r = calloc(1, sizeof *r);
    while (fread(c, 1, 8, f) == 8) {
        uint32_t len = le32(c + 4);
        if (!memcmp(c, "fmt ", 4)) {
            if (len < 16 || fread(fmt, 1, 16, f) != 16) break;
            fseek(f, len - 16 + (len & 1), SEEK_CUR);
            r->f.channels = le16(fmt + 2);
            r->f.rate = le32(fmt + 4);
            r->f.bits = le16(fmt + 14);
            have_fmt = 1;
        } else if (!memcmp(c, "data", 4) && have_fmt) {
            r->data_start = ftell(f);
            fseek(f, 0, SEEK_END);
            int64_t rest = ftell(f) - r->data_start;
            r->data_len = (len == 0 || len == 0xFFFFFFFFu || len > rest) ? rest : len;
            fseek(f, r->data_start, SEEK_SET);
            r->file = f;
            r->block = r->f.channels * r->f.bits / 8;
            if (r->block <= 0 || r->f.rate <= 0) break;
            r->data_len -= r->data_len % r->block;
            r->f.bitrate = r->f.rate * r->block * 8;
            r->f.duration = r->data_len * 10000000LL / (r->f.rate * r->block);
            return r;
        } else {
            fseek(f, len + (len & 1), SEEK_CUR);
        }
    }
    fclose(f);
    free(r);
    return NULL;
}

reader *reader_open_compressed(const char *path)
{
    reader *r = calloc(1, sizeof *r);
    const AVCodec *codec = NULL;
    av_log_set_level(AV_LOG_ERROR);
    if (avformat_open_input(&r->fmt, path, NULL, NULL) < 0) { free(r); return NULL; }
    if (avformat_find_stream_info(r->fmt, NULL) < 0) goto fail;
    r->stream = av_find_best_stream(r->fmt, AVMEDIA_TYPE_AUDIO, -1, -1, &codec, 0);
    if (r->stream < 0 || !codec) goto fail;
    r->dec = avcodec_alloc_context3(codec);
    avcodec_parameters_to_context(r->dec, r->fmt->streams[r->stream]->codecpar);
    if (avcodec_open2(r->dec, codec, NULL) < 0) goto fail;
    r->f.channels = r->dec->ch_layout.nb_channels > 2 ? 2 : r->dec->ch_layout.nb_channels;
    r->f.rate = r->dec->sample_rate;
    r->f.bits = 16;
    r->block = r->f.channels * 2;
    r->f.bitrate = r->dec->bit_rate ? (int)r->dec->bit_rate : (int)r->fmt->bit_rate;
    if (r->fmt->duration != AV_NOPTS_VALUE) r->f.duration = r->fmt->duration * 10;
    AVChannelLayout out;
    av_channel_layout_default(&out, r->f.channels);
    if (swr_alloc_set_opts2(&r->swr, &out, AV_SAMPLE_FMT_S16, r->f.rate,
                            &r->dec->ch_layout, r->dec->sample_fmt, r->dec->sample_rate, 0, NULL) < 0
        || swr_init(r->swr) < 0) goto fail;
    r->pkt = av_packet_alloc();
    r->frame = av_frame_alloc();
    return r;
fail:
    reader_close(r);
    return NULL;
}

const audio_format *reader_format(reader *r) { return &r->f; }

/* Decodes the next frame into r->pend; 0 at the end. */
static int decode_more(reader *r)
{
    for (;;) {
        int e = avcodec_receive_frame(r->dec, r->frame);
        if (e == 0) {
            int n = swr_get_out_samples(r->swr, r->frame->nb_samples);
            if (r->pend_cap < n * r->block) { r->pend_cap = n * r->block; r->pend = realloc(r->pend, r->pend_cap); }
            uint8_t *out[1] = { r->pend };
            n = swr_convert(r->swr, out, n, (const uint8_t **)r->frame->extended_data, r->frame->nb_samples);
            av_frame_unref(r->frame);
            r->pend_len = n > 0 ? n * r->block : 0;
            r->pend_off = 0;
            if (r->pend_len) return 1;
            continue;
        }
        if (e == AVERROR_EOF) return 0;
        if (r->eof) return 0;
        if (av_read_frame(r->fmt, r->pkt) < 0) {
            r->eof = 1;
            avcodec_send_packet(r->dec, NULL);
            continue;
        }
        if (r->pkt->stream_index == r->stream) avcodec_send_packet(r->dec, r->pkt);
        av_packet_unref(r->pkt);
    }
}

int reader_read(reader *r, uint8_t *buf, int size)
{
    int filled = 0;
    size -= size % r->block;
    if (r->file) {
        int64_t left = r->data_len - r->pos_bytes;
        if (size > left) size = (int)left;
        filled = size > 0 ? (int)fread(buf, 1, size, r->file) : 0;
        filled -= filled % r->block;
    } else {
        while (filled < size) {
            if (r->pend_off == r->pend_len && !decode_more(r)) break;
            int n = r->pend_len - r->pend_off;
            if (n > size - filled) n = size - filled;
            memcpy(buf + filled, r->pend + r->pend_off, n);
            r->pend_off += n;
            filled += n;
        }
    }
    r->pos_bytes += filled;
    return filled;
}

int64_t reader_position(reader *r)
{
    return r->pos_bytes * 10000000LL / ((int64_t)r->f.rate * r->block);
}

void reader_seek(reader *r, int64_t pos)
{
    int64_t bytes = pos * r->f.rate / 10000000LL * r->block;
    if (r->file) {
        if (bytes > r->data_len) bytes = r->data_len;
        fseek(r->file, r->data_start + bytes, SEEK_SET);
    } else {
        AVStream *st = r->fmt->streams[r->stream];
        int64_t ts = av_rescale_q(pos, (AVRational){1, 10000000}, st->time_base);
        av_seek_frame(r->fmt, r->stream, ts, AVSEEK_FLAG_BACKWARD);
        avcodec_flush_buffers(r->dec);
        r->pend_len = r->pend_off = 0;
        r->eof = 0;
    }
    r->pos_bytes = bytes;
}

void reader_close(reader *r)
{
    if (!r) return;
    if (r->file) fclose(r->file);
    swr_free(&r->swr);
    avcodec_free_context(&r->dec);
    avformat_close_input(&r->fmt);
    av_packet_free(&r->pkt);
    av_frame_free(&r->frame);
    free(r->pend);
    free(r);
}

struct writer {
    FILE *file;                  /* WAV */
    int64_t data_bytes;
    int block, channels, rate, bits;
    AVFormatContext *fmt;        /* MP3, WMA */
    AVCodecContext *enc;
    SwrContext *swr;
    AVFrame *frame;
    AVPacket *pkt;
    int64_t pts;
    uint8_t *fifo;
    int fifo_len, fifo_cap;
};

static void put32(uint8_t *p, uint32_t v) { p[0] = v; p[1] = v >> 8; p[2] = v >> 16; p[3] = v >> 24; }
static void put16(uint8_t *p, uint16_t v) { p[0] = v; p[1] = v >> 8; }

static void wav_header(writer *w)
{
    uint8_t h[44];
    memcpy(h, "RIFF", 4); put32(h + 4, 36 + w->data_bytes); memcpy(h + 8, "WAVEfmt ", 8);
    put32(h + 16, 16); put16(h + 20, 1); put16(h + 22, w->channels); put32(h + 24, w->rate);
    put32(h + 28, w->rate * w->block); put16(h + 32, w->block); put16(h + 34, w->bits);
    memcpy(h + 36, "data", 4); put32(h + 40, w->data_bytes);
    fseek(w->file, 0, SEEK_SET);
    fwrite(h, 1, 44, w->file);
}

writer *writer_open_wav(const char *path, int channels, int rate, int bits)
{
    FILE *f = fopen(path, "wb");
    if (!f) return NULL;
    writer *w = calloc(1, sizeof *w);
    w->file = f;
    w->channels = channels; w->rate = rate; w->bits = bits;
    w->block = channels * bits / 8;
    wav_header(w);
    return w;
}

static void drain(writer *w)
{
    while (avcodec_receive_packet(w->enc, w->pkt) == 0) {
        av_packet_rescale_ts(w->pkt, w->enc->time_base, w->fmt->streams[0]->time_base);
        w->pkt->stream_index = 0;
        av_interleaved_write_frame(w->fmt, w->pkt);
    }
}

writer *writer_open_compressed(const char *path, int wma, int channels, int rate, int bitrate)
{
    const AVCodec *codec = wma ? avcodec_find_encoder(AV_CODEC_ID_WMAV2) : avcodec_find_encoder_by_name("libmp3lame");
    writer *w = calloc(1, sizeof *w);
    if (!codec || avformat_alloc_output_context2(&w->fmt, NULL, wma ? "asf" : "mp3", path) < 0) { free(w); return NULL; }
    AVStream *st = avformat_new_stream(w->fmt, NULL);
    w->enc = avcodec_alloc_context3(codec);
    w->enc->sample_fmt = codec->sample_fmts[0];
    w->enc->sample_rate = rate;
    av_channel_layout_default(&w->enc->ch_layout, channels);
    w->enc->bit_rate = bitrate;
    w->enc->time_base = (AVRational){1, rate};
    if (w->fmt->oformat->flags & AVFMT_GLOBALHEADER) w->enc->flags |= AV_CODEC_FLAG_GLOBAL_HEADER;
    if (avcodec_open2(w->enc, codec, NULL) < 0) goto fail;
    avcodec_parameters_from_context(st->codecpar, w->enc);
    st->time_base = w->enc->time_base;
    if (avio_open(&w->fmt->pb, path, AVIO_FLAG_WRITE) < 0) goto fail;
    if (avformat_write_header(w->fmt, NULL) < 0) goto fail;
    if (swr_alloc_set_opts2(&w->swr, &w->enc->ch_layout, w->enc->sample_fmt, rate,
                            &w->enc->ch_layout, AV_SAMPLE_FMT_S16, rate, 0, NULL) < 0 || swr_init(w->swr) < 0) goto fail;
    w->block = channels * 2;
    w->frame = av_frame_alloc();
    w->frame->format = w->enc->sample_fmt;
    w->frame->sample_rate = rate;
    av_channel_layout_copy(&w->frame->ch_layout, &w->enc->ch_layout);
    w->frame->nb_samples = w->enc->frame_size;
    av_frame_get_buffer(w->frame, 0);
    w->pkt = av_packet_alloc();
    return w;
fail:
    if (w->fmt->pb) avio_closep(&w->fmt->pb);
    avcodec_free_context(&w->enc);
    avformat_free_context(w->fmt);
    swr_free(&w->swr);
    free(w);
    return NULL;
}

static void encode_frame(writer *w, const uint8_t *pcm)
{
    av_frame_make_writable(w->frame);
    swr_convert(w->swr, w->frame->data, w->frame->nb_samples, &pcm, w->frame->nb_samples);
    w->frame->pts = w->pts;
    w->pts += w->frame->nb_samples;
    avcodec_send_frame(w->enc, w->frame);
    drain(w);
}

void writer_write(writer *w, const uint8_t *data, int len)
{
    if (w->file) {
        fwrite(data, 1, len, w->file);
        w->data_bytes += len;
        return;
    }
    if (w->fifo_len + len > w->fifo_cap) { w->fifo_cap = w->fifo_len + len; w->fifo = realloc(w->fifo, w->fifo_cap); }
    memcpy(w->fifo + w->fifo_len, data, len);
    w->fifo_len += len;
    int frame_bytes = w->enc->frame_size * w->block, off = 0;
    while (w->fifo_len - off >= frame_bytes) {
        encode_frame(w, w->fifo + off);
        off += frame_bytes;
    }
    memmove(w->fifo, w->fifo + off, w->fifo_len - off);
    w->fifo_len -= off;
}

void writer_close(writer *w)
{
    if (!w) return;
    if (w->file) {
        wav_header(w);   /* the sizes, now that the data is written */
        fclose(w->file);
        free(w);
        return;
    }
    if (w->fifo_len > 0) {   /* the last part frame, padded with silence */
        int frame_bytes = w->enc->frame_size * w->block;
        uint8_t *last = calloc(1, frame_bytes);
        memcpy(last, w->fifo, w->fifo_len);
        encode_frame(w, last);
        free(last);
    }
    avcodec_send_frame(w->enc, NULL);
    drain(w);
    av_write_trailer(w->fmt);
    avio_closep(&w->fmt->pb);
    avcodec_free_context(&w->enc);
    avformat_free_context(w->fmt);
    swr_free(&w->swr);
    av_frame_free(&w->frame);
    av_packet_free(&w->pkt);
    free(w->fifo);
    free(w);
}

char *utf16_to_utf8(const uint16_t *s)
{
    size_t n = 0, o = 0;
    while (s && s[n]) n++;
    char *out = malloc(n * 3 + 1);
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n) c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) out[o++] = c;
        else if (c < 0x800) { out[o++] = 0xC0 | c >> 6; out[o++] = 0x80 | (c & 63); }
        else if (c < 0x10000) { out[o++] = 0xE0 | c >> 12; out[o++] = 0x80 | (c >> 6 & 63); out[o++] = 0x80 | (c & 63); }
        else { out = realloc(out, n * 3 + 2); out[o++] = 0xF0 | c >> 18; out[o++] = 0x80 | (c >> 12 & 63); out[o++] = 0x80 | (c >> 6 & 63); out[o++] = 0x80 | (c & 63); }
    }
    out[o] = 0;
    return out;
}

void sink_write(const uint8_t *data, int len)
{
    const char *name = getenv("QUAVINOR_WAVEOUT");
    if (!name || !*name || len <= 0) return;
    FILE *f = fopen(name, "ab");
    if (!f) return;
    fwrite(data, 1, len, f);
    fclose(f);
}

void pcm_peaks(const uint8_t *data, int len, int channels, int bits, int *left, int *right)
{
    int l = 0, r = 0, step = channels * bits / 8;
    for (int i = 0; step > 0 && i + step <= len; i += step) {
        for (int c = 0; c < channels && c < 2; c++) {
            int v = bits == 16 ? (int16_t)(data[i + 2 * c] | data[i + 2 * c + 1] << 8) : (data[i + c] - 128) * 256;
            if (v < 0) v = v == -32768 ? 32767 : -v;
            if (c == 0) { if (v > l) l = v; } else if (v > r) r = v;
        }
    }
    *left = l;
    *right = channels == 1 ? l : r;
}

void sleep_100ns(int64_t t)
{
    if (t <= 0) return;
    struct timespec ts = { t / 10000000, (t % 10000000) * 100 };
    nanosleep(&ts, NULL);
}
