/*
 * Stand-in for riffmgr64.dll, the maker's native WAV library that Control/Riffmgr.cs loads.
 * Only the seven entry points that EditAudioViewModel.FileEditSub calls are here. Each reads a
 * PCM (8/16/24/32-bit) or 32-bit float WAV file, really does its processing, and writes a new
 * WAV file in the same format. Returns 1 on success, a negative number on failure.
 *
 * Linux:   cc -shared -fPIC -O2 -o libriffmgr64.dll.so riffmgr.c -lm
 * Windows: cl /LD /O2 riffmgr.c /Fe:riffmgr64.dll   (x64 Native Tools prompt)
 *          or x86_64-w64-mingw32-gcc -shared -O2 -o riffmgr64.dll riffmgr.c
 */
#define _USE_MATH_DEFINES
#include <math.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#ifdef _WIN32
#define EXPORT __declspec(dllexport)
#else
#define EXPORT __attribute__((visibility("default")))
#endif

#ifndef M_PI
#define M_PI 3.14159265358979323846
#endif
#ifndef M_SQRT1_2
#define M_SQRT1_2 0.70710678118654752440
#endif

#define ERR_READ   -1
#define ERR_FORMAT -2
#define ERR_WRITE  -3
#define ERR_PARAM  -4

typedef struct
{
    int format;      /* 1 = PCM, 3 = IEEE float */
    int channels;
    int rate;
    int bits;
    long frames;
    double *data;    /* frames * channels samples, -1.0 .. 1.0 */
} Wave;

static unsigned int rd16(const unsigned char *p) { return p[0] | (p[1] << 8); }
static unsigned int rd32(const unsigned char *p) { return p[0] | (p[1] << 8) | (p[2] << 16) | ((unsigned int)p[3] << 24); }
static void wr16(unsigned char *p, unsigned int v) { p[0] = v & 0xff; p[1] = (v >> 8) & 0xff; }
static void wr32(unsigned char *p, unsigned int v) { wr16(p, v & 0xffff); wr16(p + 2, v >> 16); }

static int read_wave(const char *path, Wave *w)
{
    FILE *fp = fopen(path, "rb");
    unsigned char hdr[12], ck[8], fmt[40];
    unsigned char *raw = NULL;
    unsigned int size = 0;
    int have_fmt = 0, bytes, n;
    long i;

    memset(w, 0, sizeof(*w));
    if (fp == NULL) { return ERR_READ; }
    if (fread(hdr, 1, 12, fp) != 12 || memcmp(hdr, "RIFF", 4) != 0 || memcmp(hdr + 8, "WAVE", 4) != 0)
    {
        fclose(fp);
        return ERR_FORMAT;
    }
    while (fread(ck, 1, 8, fp) == 8)
    {
        size = rd32(ck + 4);
        if (memcmp(ck, "fmt ", 4) == 0)
        {
            n = size < sizeof(fmt) ? (int)size : (int)sizeof(fmt);
            if (size < 16 || fread(fmt, 1, n, fp) != (size_t)n) { break; }
            fseek(fp, (long)(size - n + (size & 1)), SEEK_CUR);
            w->format = rd16(fmt);
            /* WAVE_FORMAT_EXTENSIBLE: the sub-format GUID starts with the real format tag */
            if (w->format == 0xFFFE && size >= 26) { w->format = rd16(fmt + 24); }
            w->channels = rd16(fmt + 2);
            w->rate = (int)rd32(fmt + 4);
            w->bits = rd16(fmt + 14);
            have_fmt = 1;
        }
        else if (memcmp(ck, "data", 4) == 0)
        {
            raw = (unsigned char *)malloc(size ? size : 1);
            if (raw == NULL) { fclose(fp); return ERR_READ; }
            size = (unsigned int)fread(raw, 1, size, fp);
            break;
        }
        else
        {
            fseek(fp, (long)(size + (size & 1)), SEEK_CUR);
        }
    }
    fclose(fp);

    if (!have_fmt || raw == NULL) { free(raw); return ERR_FORMAT; }
    if (w->channels < 1 || !((w->format == 1 && (w->bits == 8 || w->bits == 16 || w->bits == 24 || w->bits == 32))
                             || (w->format == 3 && w->bits == 32)))
    {
        free(raw);
        return ERR_FORMAT;
    }
    bytes = w->bits / 8;
    w->frames = size / (unsigned int)(bytes * w->channels);
    w->data = (double *)malloc(sizeof(double) * (w->frames * w->channels + 1));
    if (w->data == NULL) { free(raw); return ERR_READ; }
    for (i = 0; i < w->frames * w->channels; i++)
    {
        const unsigned char *p = raw + i * bytes;
        if (w->format == 3)
        {
            unsigned int u = rd32(p);
            float f;
            memcpy(&f, &u, 4);
            w->data[i] = f;
        }
        else if (bytes == 1) { w->data[i] = (p[0] - 128) / 128.0; }
        else if (bytes == 2) { w->data[i] = (short)rd16(p) / 32768.0; }
        else if (bytes == 3) { w->data[i] = ((int)((p[0] << 8) | (p[1] << 16) | ((unsigned int)p[2] << 24)) >> 8) / 8388608.0; }
        else { w->data[i] = (int)rd32(p) / 2147483648.0; }
    }
    free(raw);
    return 1;
}

static int write_wave(const char *path, const Wave *w)
{
    int bytes = w->bits / 8;
    unsigned int dsize = (unsigned int)(w->frames * w->channels * bytes);
    unsigned char hdr[44];
    unsigned char *raw = (unsigned char *)malloc(dsize ? dsize : 1);
    FILE *fp;
    long i;

    if (raw == NULL) { return ERR_WRITE; }
    for (i = 0; i < w->frames * w->channels; i++)
    {
        unsigned char *p = raw + i * bytes;
        double v = w->data[i];
        if (w->format == 3)
        {
            float f = (float)v;
            unsigned int u;
            memcpy(&u, &f, 4);
            wr32(p, u);
            continue;
        }
        if (v > 1.0) { v = 1.0; }
        if (v < -1.0) { v = -1.0; }
        if (bytes == 1) { p[0] = (unsigned char)lround(v * 127.0 + 128.0); }
        else if (bytes == 2) { wr16(p, (unsigned int)(short)lround(v * 32767.0)); }
        else if (bytes == 3)
        {
            int s = (int)lround(v * 8388607.0);
            p[0] = s & 0xff; p[1] = (s >> 8) & 0xff; p[2] = (s >> 16) & 0xff;
        }
        else { wr32(p, (unsigned int)(int)llround(v * 2147483647.0)); }
    }

    memcpy(hdr, "RIFF", 4);
    wr32(hdr + 4, 36 + dsize);
    memcpy(hdr + 8, "WAVEfmt ", 8);
    wr32(hdr + 16, 16);
    wr16(hdr + 20, (unsigned int)w->format);
    wr16(hdr + 22, (unsigned int)w->channels);
    wr32(hdr + 24, (unsigned int)w->rate);
    wr32(hdr + 28, (unsigned int)(w->rate * w->channels * bytes));
    wr16(hdr + 32, (unsigned int)(w->channels * bytes));
    wr16(hdr + 34, (unsigned int)w->bits);
    memcpy(hdr + 36, "data", 4);
    wr32(hdr + 40, dsize);

    fp = fopen(path, "wb");
    if (fp == NULL) { free(raw); return ERR_WRITE; }
    if (fwrite(hdr, 1, 44, fp) != 44 || fwrite(raw, 1, dsize, fp) != dsize)
    {
        fclose(fp);
        free(raw);
        return ERR_WRITE;
    }
    free(raw);
    return fclose(fp) == 0 ? 1 : ERR_WRITE;
}

/* Reads inFile, lets fn change the samples, writes outFile. */
static int process(const char *inFile, const char *outFile, int (*fn)(Wave *, int), int param)
{
    Wave w;
    int r = read_wave(inFile, &w);
    if (r > 0) { r = fn(&w, param); }
    if (r > 0) { r = write_wave(outFile, &w); }
    free(w.data);
    return r;
}

static double db2lin(double db) { return pow(10.0, db / 20.0); }

/* Peak of one frame over all channels */
static double frame_peak(const Wave *w, long f)
{
    double peak = 0.0;
    int c;
    for (c = 0; c < w->channels; c++)
    {
        double a = fabs(w->data[f * w->channels + c]);
        if (a > peak) { peak = a; }
    }
    return peak;
}

static int do_mono(Wave *w, int unused)
{
    long f;
    int c;
    (void)unused;
    for (f = 0; f < w->frames; f++)
    {
        double sum = 0.0;
        for (c = 0; c < w->channels; c++) { sum += w->data[f * w->channels + c]; }
        w->data[f] = sum / w->channels;
    }
    w->channels = 1;
    return 1;
}

/* Second-order Butterworth (RBJ biquad), run on each channel */
static int biquad(Wave *w, int cutoff, int highpass)
{
    double w0, alpha, cs, b0, b1, b2, a0, a1, a2;
    int c;
    long f;

    if (cutoff <= 0 || cutoff >= w->rate / 2) { return ERR_PARAM; }
    w0 = 2.0 * M_PI * cutoff / w->rate;
    cs = cos(w0);
    alpha = sin(w0) / (2.0 * M_SQRT1_2);
    if (highpass) { b0 = (1.0 + cs) / 2.0; b1 = -(1.0 + cs); }
    else { b0 = (1.0 - cs) / 2.0; b1 = 1.0 - cs; }
    b2 = b0;
    a0 = 1.0 + alpha;
    a1 = -2.0 * cs;
    a2 = 1.0 - alpha;
    for (c = 0; c < w->channels; c++)
    {
        double x1 = 0, x2 = 0, y1 = 0, y2 = 0;
        for (f = 0; f < w->frames; f++)
        {
            double *s = &w->data[f * w->channels + c];
            double y = (b0 * *s + b1 * x1 + b2 * x2 - a1 * y1 - a2 * y2) / a0;
            x2 = x1; x1 = *s;
            y2 = y1; y1 = y;
            *s = y;
        }
    }
    return 1;
}
static int do_lowpass(Wave *w, int cutoff) { return biquad(w, cutoff, 0); }
static int do_highpass(Wave *w, int cutoff) { return biquad(w, cutoff, 1); }

/* Level 1..10: threshold -60 dBFS (1) up to -24 dBFS (10) */
static double level_threshold(int level) { return db2lin(-60.0 + 4.0 * (level - 1)); }

/* Cuts the silent frames before the first and after the last sound above the threshold */
static int do_cutblank(Wave *w, int level)
{
    double th;
    long first = 0, last;

    if (level < 1 || level > 10) { return ERR_PARAM; }
    th = level_threshold(level);
    last = w->frames - 1;
    while (first < w->frames && frame_peak(w, first) < th) { first++; }
    /* all silent: left as it is */
    if (first == w->frames) { return 1; }
    while (last > first && frame_peak(w, last) < th) { last--; }
    w->frames = last - first + 1;
    memmove(w->data, w->data + first * w->channels, sizeof(double) * w->frames * w->channels);
    return 1;
}

/* Level -10..10 dB */
static int do_amplitude(Wave *w, int level)
{
    double g;
    long i;
    if (level < -10 || level > 10) { return ERR_PARAM; }
    g = db2lin(level);
    for (i = 0; i < w->frames * w->channels; i++) { w->data[i] *= g; }
    return 1;
}

/* Mutes the parts whose envelope (instant attack, 50 ms release) stays under the threshold */
static int do_noisegate(Wave *w, int level)
{
    double th, env = 0.0, rel;
    long f;
    int c;
    if (level < 1 || level > 10) { return ERR_PARAM; }
    th = level_threshold(level);
    rel = exp(-1.0 / (0.05 * w->rate));
    for (f = 0; f < w->frames; f++)
    {
        double peak = frame_peak(w, f);
        env = peak > env ? peak : env * rel;
        if (env < th)
        {
            for (c = 0; c < w->channels; c++) { w->data[f * w->channels + c] = 0.0; }
        }
    }
    return 1;
}

/* Compressor: threshold -3 dB x level, ratio 4:1, attack 5 ms, release 100 ms */
static int do_drange(Wave *w, int level)
{
    double th_db, env = 0.0, att, rel;
    long f;
    int c;
    if (level < 1 || level > 10) { return ERR_PARAM; }
    th_db = -3.0 * level;
    att = exp(-1.0 / (0.005 * w->rate));
    rel = exp(-1.0 / (0.1 * w->rate));
    for (f = 0; f < w->frames; f++)
    {
        double peak = frame_peak(w, f), over, gain = 1.0;
        env = peak > env ? att * env + (1.0 - att) * peak : rel * env + (1.0 - rel) * peak;
        if (env > 0.0)
        {
            over = 20.0 * log10(env) - th_db;
            if (over > 0.0) { gain = db2lin(-over * (1.0 - 1.0 / 4.0)); }
        }
        for (c = 0; c < w->channels; c++) { w->data[f * w->channels + c] *= gain; }
    }
    return 1;
}

EXPORT int Stereo2Mono(const char *inFile, const char *outFile) { return process(inFile, outFile, do_mono, 0); }
EXPORT int SetLowPassFilter(const char *inFile, const char *outFile, int cutoffFs) { return process(inFile, outFile, do_lowpass, cutoffFs); }
EXPORT int SetHighPassFilter(const char *inFile, const char *outFile, int cutoffFs) { return process(inFile, outFile, do_highpass, cutoffFs); }
EXPORT int CutBlankPart(const char *inFile, const char *outFile, int cutLevel) { return process(inFile, outFile, do_cutblank, cutLevel); }
EXPORT int SetAmplitude(const char *inFile, const char *outFile, int level) { return process(inFile, outFile, do_amplitude, level); }
EXPORT int SetNoiseGate(const char *inFile, const char *outFile, int cutLevel) { return process(inFile, outFile, do_noisegate, cutLevel); }
EXPORT int SetDRange(const char *inFile, const char *outFile, int level) { return process(inFile, outFile, do_drange, level); }
