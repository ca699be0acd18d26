/*
 * Plain stand-in for the pen pads' native SDK (a device: the real library ships with the pads and
 * is used on Windows). It takes the calls quarora.SDKInterface makes, keeps the callbacks it is
 * given, and lets a test play pads through the Play* functions: a pad connects with its MAC,
 * writes points, presses keys, answers a choice and disconnects, reaching the program through
 * those same callbacks (called on the caller's thread). It opens no socket. Built with gcc into libPenPadSDK.so.
 */
#include <string.h>

typedef struct __attribute__((packed)) {
    char strIp[32];
    int port;
    int listenCount;
    char open;
    char optimize;
    void *ctx;
} Init_Param;

typedef void (*onAccept)(void *ctx, const char *mac);
typedef void (*onDeviceDisconnect)(void *ctx, const char *mac);
typedef void (*onOriginData)(void *ctx, const char *mac, unsigned short us, unsigned short ux,
                             unsigned short uy, unsigned short up);
typedef void (*onDeviceKeyPress)(void *ctx, const char *mac, int key);
typedef void (*onDeviceAnswerResult)(void *ctx, const char *mac, int resID, const char *result,
                                     int nResultSize);

#define MAX_PADS 128

static Init_Param param;
static int listening;
static onAccept cbAccept;
static onDeviceDisconnect cbDisconnect;
static onOriginData cbOrigin;
static onDeviceKeyPress cbKey;
static onDeviceAnswerResult cbAnswer;
/* the answering type StartAnswer put the pads in (0 single, 1 multiple choice, 2 handwriting), -1 none */
static int answering = -1;

static struct { char mac[32]; char name[128]; int online; } pads[MAX_PADS];

static int find_pad(const char *mac, int add)
{
    int i, free_slot = -1;
    for (i = 0; i < MAX_PADS; i++) {
        if (pads[i].mac[0] && strcmp(pads[i].mac, mac) == 0)
            return i;
        if (!pads[i].mac[0] && free_slot < 0)
            free_slot = i;
    }
    if (add && free_slot >= 0) {
        strncpy(pads[free_slot].mac, mac, sizeof(pads[free_slot].mac) - 1);
        return free_slot;
    }
    return -1;
}

int Init(Init_Param *p)
{
    param = *p;
    listening = 1;
    return 0;
}

void SetCallBack_onAccept(onAccept cb) { cbAccept = cb; }
void SetCallBack_onDeviceDisconnect(onDeviceDisconnect cb) { cbDisconnect = cb; }
void SetCallBack_onOriginData(onOriginData cb) { cbOrigin = cb; }
void SetCallBack_onDeviceKeyPress(onDeviceKeyPress cb) { cbKey = cb; }
void SetCallBack_onDeviceAnswerResult(onDeviceAnswerResult cb) { cbAnswer = cb; }

int SetDeviceName(const char *mac, const char *name)
{
    int i = find_pad(mac, 0);
    if (i < 0 || !pads[i].online)
        return -1;
    strncpy(pads[i].name, name, sizeof(pads[i].name) - 1);
    pads[i].name[sizeof(pads[i].name) - 1] = 0;
    return 0;
}

/* The stand-in pads send points and keys whenever written on; an answer only while answering a choice. */
int StartAnswer(int type) { answering = type; return 0; }
int StopAnswer(void) { answering = -1; return 0; }
int EndAnswer(void) { answering = -1; return 0; }

/* ---- playing pads (tests) ---- */

/* A pad comes online; 0 when the SDK is listening and the pad was announced. */
int PlayConnect(const char *mac)
{
    int i;
    if (!listening || (i = find_pad(mac, 1)) < 0)
        return -1;
    pads[i].online = 1;
    if (cbAccept)
        cbAccept(param.ctx, pads[i].mac);
    return 0;
}

/* One raw point: status 0x11 pen down writing, 0x10 / 0x00 pen up. */
int PlayPoint(const char *mac, unsigned short status, unsigned short x, unsigned short y,
              unsigned short pressure)
{
    int i = find_pad(mac, 0);
    if (i < 0 || !pads[i].online)
        return -1;
    if (cbOrigin)
        cbOrigin(param.ctx, pads[i].mac, status, x, y, pressure);
    return 0;
}

int PlayKey(const char *mac, int key)
{
    int i = find_pad(mac, 0);
    if (i < 0 || !pads[i].online)
        return -1;
    if (cbKey)
        cbKey(param.ctx, pads[i].mac, key);
    return 0;
}

/* The pad answers the choice it is answering with the letters of the options chosen ("A".."D"). */
int PlayAnswer(const char *mac, const char *letters)
{
    int i = find_pad(mac, 0);
    if (i < 0 || !pads[i].online || (answering != 0 && answering != 1))
        return -1;
    if (cbAnswer)
        cbAnswer(param.ctx, pads[i].mac, 0, letters, (int)strlen(letters));
    return 0;
}

int PlayDisconnect(const char *mac)
{
    int i = find_pad(mac, 0);
    if (i < 0 || !pads[i].online)
        return -1;
    pads[i].online = 0;
    if (cbDisconnect)
        cbDisconnect(param.ctx, pads[i].mac);
    return 0;
}

/* The name the pad shows (set through SetDeviceName), or "" for an unknown pad. */
const char *PlayGetName(const char *mac)
{
    int i = find_pad(mac, 0);
    return i < 0 ? "" : pads[i].name;
}

/* The answering type the pads are in, -1 when not answering. */
int PlayGetAnswerType(void)
{
    return answering;
}
