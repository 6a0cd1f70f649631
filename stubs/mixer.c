/* Stand-in for the product's mixer helper QuaviNor.Mixer.dll over the Windows mixer (see README):
 * one output and one input device with a mixer each. Each mixer has the destinations DST_SPEAKERS
 * (one wave-out source) and DST_WAVEIN (two sources picked by a MUX LIST); the sources carry
 * VOLUME FADER controls. Returned strings are heap memory, which the marshaller frees. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define MIXER_OPEN_ERROR 911
static const char *devices[] = {"QuaviNor Wave Out", "QuaviNor Wave In"};
static int opened = -1;

typedef struct { const char *name; uint32_t type, line; } source;
typedef struct { const char *name; uint32_t line; int nsources; source sources[2]; } destination;
static const destination destinations[] = {
    {"DST_SPEAKERS", 0, 1, {{"Wave Out", 0x1008, 0x100}}},
    {"DST_WAVEIN", 1, 2, {{"Microphone", 0x1003, 0x110}, {"Stereo Mix", 0x1008, 0x111}}},
};
typedef struct { uint32_t id, line; const char *type; } control;
static const control controls[] = {
    {1, 0, "VOLUME FADER"}, {2, 0x100, "VOLUME FADER"},
    {3, 1, "MUX LIST"}, {4, 0x110, "VOLUME FADER"}, {5, 0x111, "VOLUME FADER"},
};
#define COUNT(a) (sizeof a / sizeof a[0])
static int selected[2];

static char *copy(const char *s) { return strdup(s ? s : ""); }
static const destination *dest(uint32_t i) { return opened >= 0 && i < COUNT(destinations) ? &destinations[i] : NULL; }
static const source *src(uint32_t d, uint32_t i) { const destination *p = dest(d); return p && i < (uint32_t)p->nsources ? &p->sources[i] : NULL; }

uint32_t MixerGetNumDevs(void) { return 2; }
uint32_t MixerwaveOutGetNumDevs(void) { return 1; }
uint32_t MixerwaveInGetNumDevs(void) { return 1; }
char *MixerwaveOutDeviceName(uint32_t id) { return copy(id == 0 ? devices[0] : NULL); }
char *MixerwaveInDeviceName(uint32_t id) { return copy(id == 0 ? devices[1] : NULL); }
int MixerOpenFromMixerId(uint32_t id) { if (id >= 2) return MIXER_OPEN_ERROR; opened = id; return 0; }
int MixerOpenFromWaveOutId(uint32_t id) { return id == 0 ? MixerOpenFromMixerId(0) : MIXER_OPEN_ERROR; }
int MixerOpenFromWaveInId(uint32_t id) { return id == 0 ? MixerOpenFromMixerId(1) : MIXER_OPEN_ERROR; }
void MixerClose(void) { opened = -1; }
char *MixerDeviceName(void) { return copy(opened >= 0 ? devices[opened] : NULL); }

uint32_t MixerNumDestinations(void) { return opened >= 0 ? COUNT(destinations) : 0; }
char *MixerDestinationName(uint32_t d) { return copy(dest(d) ? dest(d)->name : NULL); }
uint32_t MixerDestinationNumConnections(uint32_t d) { return dest(d) ? dest(d)->nsources : 0; }
uint32_t MixerDestinationLineID(uint32_t d) { return dest(d) ? dest(d)->line : 0; }
char *MixerSourceName2(uint32_t d, uint32_t i) { return copy(src(d, i) ? src(d, i)->name : NULL); }
uint32_t MixerSourceType(uint32_t d, uint32_t i) { return src(d, i) ? src(d, i)->type : 0; }
uint32_t MixerSourceLineID(uint32_t d, uint32_t i) { return src(d, i) ? src(d, i)->line : 0; }

static uint32_t line_controls(uint32_t line, uint32_t index, const control **found)
{
    uint32_t n = 0;
    for (size_t k = 0; k < COUNT(controls); k++)
        if (controls[k].line == line) { if (n == index && found) *found = &controls[k]; n++; }
    return n;
}
uint32_t MixerDestinationNumControls(uint32_t d) { return dest(d) ? line_controls(dest(d)->line, 0, NULL) : 0; }
uint32_t MixerSourceNumControls(uint32_t d, uint32_t i) { return src(d, i) ? line_controls(src(d, i)->line, 0, NULL) : 0; }
uint32_t MixerControlID(uint32_t line, uint32_t count, uint32_t index)
{
    const control *c = NULL;
    (void)count;
    line_controls(line, index, &c);
    return c ? c->id : 0;
}
char *MixerControlType(uint32_t id)
{
    for (size_t k = 0; k < COUNT(controls); k++) if (controls[k].id == id) return copy(controls[k].type);
    return copy(NULL);
}
/* Selects the named source on a MUX LIST control of the open mixer. */
int MixerSelectSourceControl(uint32_t id, const char *name)
{
    if (opened < 0 || id != 3 || !name) return 0;
    for (int i = 0; i < destinations[1].nsources; i++)
        if (!strcmp(destinations[1].sources[i].name, name)) { selected[opened] = i; return 1; }
    return 0;
}
