/*
 * Stand-in for the native Evritra ads SDK (lx-ad-sdk.dll), an ad service that is not rebuilt.
 * It serves no real ads and fetches nothing: it keeps the callbacks it is given, answers Init with 0
 * for a non-empty app id, builds the requested ads from its inputs as UTF-16 strings (with
 * AD_CAPS_PER_AD auto-trigger caps for ad i at caps[i * 10]), and calls back
 * the registered callbacks for an ad's index: LoadedNotice -> exposure; BindAddToView -> click,
 * download started, progress 0; DownloadPause -> tips; DownloadResume -> progress 100, downloaded,
 * installing, installed; DownloadCancel -> tips. The download stands still until it is resumed.
 * Built with gcc into liblx-ad-sdk.so by 004_TorlavexEvritraAdsSdk's build; a dllmap in the
 * assembly's .config points the SDK's DLL names at it under Mono.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <uchar.h>

#define AD_OK 0
#define AD_ERR_APPID 1      /* empty app id */
#define AD_ERR_NOT_INIT 2   /* called before a successful Init */
#define AD_ERR_NO_TASK 3    /* no download in the state the call needs */
#define AD_FIELDS 17
#define AD_CAPS 100
#define AD_CAPS_PER_AD 2

typedef void (*IndexCallback)(int index);
typedef void (*ProgressCallback)(int index, double progress);
typedef void (*TipsCallback)(const char16_t *data);

/* Same layout as the managed AdsCaps / AdsData / AdControl structs (Pack = 8). */
typedef struct { const char16_t *caps[AD_CAPS]; size_t count; } AdsCaps;
typedef struct { const char16_t *fields[AD_FIELDS]; AdsCaps adsCaps; } AdsData;
typedef struct {
    const char16_t *posId;
    int index;
    int adType;
    void *handle;
    char mixed;
    void *data;
    int64_t size;
} AdControl;

/* Field labels, in the order of AdsData's string fields, then the caps' labels. */
static const char *const s_labels[AD_FIELDS + AD_CAPS_PER_AD] = {
    "image", "logo", "style", "title", "descri", "sid", "sname", "sversion", "sfsize",
    "slogoicon", "sdownload", "sdownloadfile", "sdownloadcount", "supdatelog", "sshelvtime",
    "sscore", "sclass", "cap0", "cap1"};

static IndexCallback s_exposure, s_click, s_downloading, s_downloaded, s_installing, s_installed;
static ProgressCallback s_downloadingState;
static TipsCallback s_eventTips;

static int s_initialized;
static char16_t *s_strings; /* the strings of the last ads, kept until the next GetInformation */
enum { TASK_NONE, TASK_RUNNING, TASK_PAUSED };
static int s_task = TASK_NONE;
static int s_taskIndex;

void AD_ExposureCallbackAPI(IndexCallback callback) { s_exposure = callback; }
void AD_ClickCallbackAPI(IndexCallback callback) { s_click = callback; }
void AD_DownloadingCallbackAPI(IndexCallback callback) { s_downloading = callback; }
void AD_DownloadingStateCallbackAPI(ProgressCallback callback) { s_downloadingState = callback; }
void AD_DownloadedCallbackAPI(IndexCallback callback) { s_downloaded = callback; }
void AD_InstallingCallbackAPI(IndexCallback callback) { s_installing = callback; }
void AD_InstalledCallbackAPI(IndexCallback callback) { s_installed = callback; }
void AD_EventTipsCallbackAPI(TipsCallback callback) { s_eventTips = callback; }

static size_t u16len(const char16_t *s)
{
    size_t n = 0;
    while (s && s[n])
        n++;
    return n;
}

static char16_t *append_u16(char16_t *dst, const char16_t *src)
{
    size_t n = u16len(src);
    memcpy(dst, src, n * sizeof(char16_t));
    return dst + n;
}

static char16_t *append_ascii(char16_t *dst, const char *src)
{
    while (*src)
        *dst++ = (unsigned char)*src++;
    return dst;
}

static void call_index(IndexCallback callback, int index)
{
    if (callback)
        callback(index);
}

static void call_progress(int index, double progress)
{
    if (s_downloadingState)
        s_downloadingState(index, progress);
}

static void call_tips(const char *what, int index)
{
    char16_t text[64];
    char number[16];
    char16_t *end;
    if (!s_eventTips)
        return;
    snprintf(number, sizeof number, " %d", index);
    end = append_ascii(append_ascii(text, what), number);
    *end = 0;
    s_eventTips(text);
}

void AD_InitializationAPI(const char16_t *strAppId, const char16_t *strToken, const char16_t *strDLoadPath, int *outParam)
{
    (void)strToken;
    (void)strDLoadPath;
    s_initialized = u16len(strAppId) > 0;
    *outParam = s_initialized ? AD_OK : AD_ERR_APPID;
}

/* Each string reads "<label>:<app id>/<pos id>/<index>". The array is malloc'd and handed over
   (the caller frees it); the strings stay here until the next call or Uninit. */
void AD_GetInformationAPI(const char16_t *strAppId, const char16_t *strPosId, int adsNum,
                          int *outActualNum, int *outParam, AdsData **outpAdsData)
{
    size_t each, i, f;
    char16_t *p;
    AdsData *ads;
    *outActualNum = 0;
    *outpAdsData = NULL;
    if (!s_initialized) {
        *outParam = AD_ERR_NOT_INIT;
        return;
    }
    if (adsNum < 1)
        adsNum = 1;
    else if (adsNum > 10)
        adsNum = 10;
    free(s_strings);
    each = 16 + 1 + u16len(strAppId) + 1 + u16len(strPosId) + 1 + 12 + 1;
    s_strings = p = malloc((size_t)adsNum * (AD_FIELDS + AD_CAPS_PER_AD) * each * sizeof(char16_t));
    ads = calloc((size_t)adsNum, sizeof(AdsData));
    for (i = 0; i < (size_t)adsNum; i++) {
        char number[16];
        snprintf(number, sizeof number, "/%zu", i);
        for (f = 0; f < AD_FIELDS + AD_CAPS_PER_AD; f++) {
            char16_t *end = append_ascii(p, s_labels[f]);
            end = append_ascii(end, ":");
            end = append_u16(end, strAppId);
            end = append_ascii(end, "/");
            end = append_u16(end, strPosId);
            end = append_ascii(end, number);
            *end = 0;
            if (f < AD_FIELDS)
                ads[i].fields[f] = p;
            else
                ads[i].adsCaps.caps[i * 10 + f - AD_FIELDS] = p;
            p = end + 1;
        }
        ads[i].adsCaps.count = AD_CAPS_PER_AD;
    }
    *outActualNum = adsNum;
    *outpAdsData = ads;
    *outParam = AD_OK;
}

void AD_LoadedNoticeAPI(AdControl *adControl)
{
    if (s_initialized)
        call_index(s_exposure, adControl->index);
}

void AD_BindAddToViewAPI(AdControl *adControl)
{
    if (!s_initialized)
        return;
    s_task = TASK_RUNNING;
    s_taskIndex = adControl->index;
    call_index(s_click, s_taskIndex);
    call_index(s_downloading, s_taskIndex);
    call_progress(s_taskIndex, 0);
}

int AD_DownloadPauseAPI(void)
{
    if (s_task != TASK_RUNNING)
        return AD_ERR_NO_TASK;
    s_task = TASK_PAUSED;
    call_tips("download paused", s_taskIndex);
    return AD_OK;
}

int AD_DownloadResumeAPI(void)
{
    if (s_task != TASK_PAUSED)
        return AD_ERR_NO_TASK;
    s_task = TASK_NONE;
    call_progress(s_taskIndex, 100);
    call_index(s_downloaded, s_taskIndex);
    call_index(s_installing, s_taskIndex);
    call_index(s_installed, s_taskIndex);
    return AD_OK;
}

int AD_DownloadCancelAPI(void)
{
    if (s_task == TASK_NONE)
        return AD_ERR_NO_TASK;
    s_task = TASK_NONE;
    call_tips("download canceled", s_taskIndex);
    return AD_OK;
}

void AD_UnInitializationAPI(void)
{
    s_exposure = s_click = s_downloading = s_downloaded = s_installing = s_installed = NULL;
    s_downloadingState = NULL;
    s_eventTips = NULL;
    free(s_strings);
    s_strings = NULL;
    s_initialized = 0;
    s_task = TASK_NONE;
}
