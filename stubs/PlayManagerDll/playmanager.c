/*
 * Stand-in for the native player PlayManagerDll.dll (not part of the product): exports what
 * RtspPlayerCS imports and RtspPlayerProxy binds, and keeps what a player keeps: handles, the
 * connection info (Connect opens a TCP connection to that address and port), open media sources
 * (live, or playback from a time) with their play state, speed and position, viewers with their
 * speed, sound, volume and window rectangle. It decodes and draws nothing, so image sizes are 0.
 * Built as libPlayManagerDll.so, which Mono finds for DllImport("PlayManagerDll.dll").
 */
#include <netdb.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <time.h>
#include <unistd.h>

enum { ERR_SUCCESS = 0, ERR_NOT_INITIALIZE = 1, ERR_NOT_CONNECT = 2 };

typedef struct media {
    int live, playing;
    double speed;
    double position;   /* unix seconds at the anchor */
    double anchor;     /* wall clock when position was last set */
} media_t;

typedef struct system_ {
    int id, connected, timeout_ms;
    char address[256], user[256], password[256], url[256], scheme[32];
    int port, http_port, protocol;
    media_t *media;
} system_t;

typedef struct viewer {
    int id, sound, volume;
    double speed;
    media_t *media;
    int left, top, right, bottom;
    void *resolution_cb, *resolution_user;
} viewer_t;

static int initialized, timeout_ms = 5000;

static double now(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_REALTIME, &ts);
    return ts.tv_sec + ts.tv_nsec / 1e9;
}

static double media_time(const media_t *m)
{
    if (m->live) return now();
    return m->playing ? m->position + (now() - m->anchor) * m->speed : m->position;
}

static void copy(char *dst, size_t size, const char *src)
{
    dst[0] = 0;
    if (src) { strncpy(dst, src, size - 1); dst[size - 1] = 0; }
}

void PlayManagerDLL_Initialize(void) { initialized++; }
void PlayManagerDLL_Release(void) { if (initialized > 0) initialized--; }
int PlayManagerDLL_TimeOut_Set(int ms) { timeout_ms = ms; return ERR_SUCCESS; }

void *PlayManager_Create(int id, void *event_cb, void *user)
{
    (void)event_cb; (void)user;
    system_t *s = calloc(1, sizeof(system_t));
    s->id = id;
    s->timeout_ms = timeout_ms;
    return s;
}

void PlayManager_Release(system_t *s) { if (s) { free(s->media); free(s); } }

void PlayManager_ConnectionInfo_Set(system_t *s, const char *address, int port, int http_port, const char *user,
                                    const char *password, const char *url, int protocol, const char *scheme)
{
    if (!s) return;
    copy(s->address, sizeof s->address, address);
    copy(s->user, sizeof s->user, user);
    copy(s->password, sizeof s->password, password);
    copy(s->url, sizeof s->url, url);
    copy(s->scheme, sizeof s->scheme, scheme ? scheme : "Basic");
    s->port = port;
    s->http_port = http_port;
    s->protocol = protocol;
}

/* Connects when the address and port accept a TCP connection. */
int PlayManager_Connect(system_t *s, int forced, int reconnect, int async)
{
    (void)forced; (void)reconnect; (void)async;
    if (!s) return ERR_NOT_INITIALIZE;
    char port[16];
    struct addrinfo hints = { 0 }, *res = NULL;
    hints.ai_socktype = SOCK_STREAM;
    snprintf(port, sizeof port, "%d", s->port);
    s->connected = 0;
    if (s->address[0] && getaddrinfo(s->address, port, &hints, &res) == 0) {
        for (struct addrinfo *a = res; a && !s->connected; a = a->ai_next) {
            int fd = socket(a->ai_family, a->ai_socktype, a->ai_protocol);
            if (fd >= 0) {
                s->connected = connect(fd, a->ai_addr, a->ai_addrlen) == 0;
                close(fd);
            }
        }
        freeaddrinfo(res);
    }
    return s->connected ? ERR_SUCCESS : ERR_NOT_CONNECT;
}

int PlayManager_Disconnect(system_t *s) { if (s) s->connected = 0; return ERR_SUCCESS; }

static int open_media(system_t *s, int live, int start, void **out)
{
    *out = NULL;
    if (!s) return ERR_NOT_INITIALIZE;
    if (!s->connected) return ERR_NOT_CONNECT;
    free(s->media);
    s->media = calloc(1, sizeof(media_t));
    s->media->live = live;
    s->media->playing = 1;
    s->media->speed = 1;
    s->media->position = live ? now() : start;
    s->media->anchor = now();
    *out = s->media;
    return ERR_SUCCESS;
}

int PlayManager_MediaOpenLive(system_t *s, void **out) { return open_media(s, 1, 0, out); }
int PlayManager_MediaOpenPlayback(system_t *s, int start, int end, void **out) { (void)end; return open_media(s, 0, start, out); }

int PlayManager_MediaClose(system_t *s, media_t *m)
{
    if (!s) return ERR_NOT_INITIALIZE;
    if (s->media == m) { free(s->media); s->media = NULL; }
    return ERR_SUCCESS;
}

int PlayManager_ViewAdd(media_t *m, viewer_t *v) { if (!v) return ERR_NOT_INITIALIZE; v->media = m; return ERR_SUCCESS; }
int PlayManager_ViewRemove(media_t *m, viewer_t *v) { if (!v) return ERR_NOT_INITIALIZE; if (v->media == m) v->media = NULL; return ERR_SUCCESS; }

int PlayManager_MediaPlay(system_t *s, double speed, int start)
{
    if (!s || !s->media) return ERR_NOT_INITIALIZE;
    media_t *m = s->media;
    m->position = start > 0 ? start : media_time(m);
    m->anchor = now();
    m->speed = speed;
    m->playing = 1;
    return ERR_SUCCESS;
}

int PlayManager_MediaPause(system_t *s)
{
    if (!s || !s->media) return ERR_NOT_INITIALIZE;
    s->media->position = media_time(s->media);
    s->media->playing = 0;
    return ERR_SUCCESS;
}

int PlayManager_MediaSeek(system_t *s, int start)
{
    if (!s || !s->media) return ERR_NOT_INITIALIZE;
    s->media->position = start;
    s->media->anchor = now();
    return ERR_SUCCESS;
}

int PlayManager_MediaFastPlay(system_t *s, int forward, int start)
{
    int ret = PlayManager_MediaSeek(s, start);
    if (ret == ERR_SUCCESS) s->media->speed = forward ? 2 : -2;
    return ret;
}

int PlayManager_MediaFrameAdvance(system_t *s, int delta, int pos)
{
    if (!s || !s->media) return ERR_NOT_INITIALIZE;
    s->media->position = (pos > 0 ? pos : media_time(s->media)) + delta;
    s->media->anchor = now();
    s->media->playing = 0;
    return ERR_SUCCESS;
}

void *PlayManager_ViewCreate(int id, void *draw, void *top, void *event_cb, void *user)
{
    (void)draw; (void)top; (void)event_cb; (void)user;
    viewer_t *v = calloc(1, sizeof(viewer_t));
    v->id = id;
    v->volume = 50;
    v->speed = 1;
    return v;
}

int PlayManager_ViewDestory(viewer_t *v) { free(v); return ERR_SUCCESS; }
void PlayManager_View_PlaySpeed_Set(viewer_t *v, double speed) { if (v) v->speed = speed; }
double PlayManager_View_PlaySpeed_Get(viewer_t *v) { return v ? v->speed : 0; }
int PlayManager_Media_GetPlaySpeed(system_t *s) { return s && s->media ? (int)s->media->speed : 0; }
int PlayManager_Media_GetPlayTime(system_t *s) { return s && s->media ? (int)media_time(s->media) : 0; }
int PlayManager_View_GetTime(viewer_t *v) { return v && v->media ? (int)media_time(v->media) : 0; }
int PlayManager_IsPlaying(system_t *s) { return s && s->media && s->media->playing; }
int PlayManager_View_GetSound(viewer_t *v) { return v ? v->sound : 0; }
void PlayManager_View_SetSound(viewer_t *v, int on) { if (v) v->sound = on; }
void PlayManager_View_SetVolume(viewer_t *v, int volume) { if (v) v->volume = volume; }
int PlayManager_View_GetVolume(viewer_t *v) { return v ? v->volume : 0; }

int PlayManager_View_ImageSize(viewer_t *v, int *width, int *height)
{
    *width = *height = 0;
    return v ? ERR_SUCCESS : ERR_NOT_INITIALIZE;
}

/* Bit 1: a video track, bit 2: an audio track, of the media the viewer shows. */
int PlayManager_View_MediaSource(viewer_t *v) { return v && v->media ? 1 | 2 : 0; }

void PlayManager_View_FrameResultionChangeEvent_Set(viewer_t *v, void *cb, void *user)
{
    if (v) { v->resolution_cb = cb; v->resolution_user = user; }
}

void PlayManager_View_SetWindowRect(viewer_t *v, int left, int top, int right, int bottom)
{
    if (v) { v->left = left; v->top = top; v->right = right; v->bottom = bottom; }
}
