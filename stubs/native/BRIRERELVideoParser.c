/*
 * Stand-in for the native "BRIRERELVideoParser" plugin (robot-video decoder and GPU renderer) that
 * UseRenderingPlugin calls through DllImport. The decoder and renderer are not rebuilt:
 * PushVideoData keeps a copy of the latest data, SetVideoDataCallBack keeps the callback (null from
 * the script), and Client_Image_Get / GetRenderEventFunc return render functions that do nothing.
 *   PeekVideoData (host side, for tests): copies up to cap bytes of the latest data, returns its size.
 *   HoldVideoData (host side, for tests): hold 1 keeps each PushVideoData from then on busy with its
 *   packet, as the decoder is while it decodes one, until hold 0 lets them finish; -1 changes nothing.
 *   Returns how many pushes are busy.
 * Build: gcc -shared -fPIC -o libBRIRERELVideoParser.so BRIRERELVideoParser.c
 */
#include <pthread.h>
#include <stdlib.h>
#include <string.h>

typedef void (*video_data_callback)(void *data, int width, int height);

static pthread_mutex_t s_lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t s_released = PTHREAD_COND_INITIALIZER;
static int s_held, s_busy;
static unsigned char *s_data;
static int s_size;
static video_data_callback s_callback;

static void texture_update(int event_id, void *data)
{
}

static void render_event(int event_id)
{
}

int Add(int a, int b)
{
    return a + b;
}

void InitializeVideoModule(void)
{
}

void UnInitializeVideoModule(void)
{
    pthread_mutex_lock(&s_lock);
    free(s_data);
    s_data = NULL;
    s_size = 0;
    pthread_mutex_unlock(&s_lock);
}

void PushVideoData(int product_id, int index, const unsigned char *data, int size)
{
    unsigned char *copy = malloc(size > 0 ? size : 1);

    if (copy == NULL)
        return;
    memcpy(copy, data, size > 0 ? size : 0);
    pthread_mutex_lock(&s_lock);
    s_busy++;
    while (s_held)
        pthread_cond_wait(&s_released, &s_lock);
    s_busy--;
    free(s_data);
    s_data = copy;
    s_size = size;
    pthread_mutex_unlock(&s_lock);
}

void SetVideoDataCallBack(video_data_callback callback)
{
    s_callback = callback;
}

void *Client_Image_Get(void)
{
    return (void *)texture_update;
}

void *GetRenderEventFunc(void)
{
    return (void *)render_event;
}

int PeekVideoData(unsigned char *out, int cap)
{
    int size;

    pthread_mutex_lock(&s_lock);
    size = s_size;
    memcpy(out, s_data, size < cap ? size : cap);
    pthread_mutex_unlock(&s_lock);
    return size;
}

int HoldVideoData(int hold)
{
    int busy;

    pthread_mutex_lock(&s_lock);
    if (hold >= 0)
        s_held = hold;
    pthread_cond_broadcast(&s_released);
    busy = s_busy;
    pthread_mutex_unlock(&s_lock);
    return busy;
}
