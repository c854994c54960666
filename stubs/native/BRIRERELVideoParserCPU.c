/*
 * Stand-in for the native "BRIRERELVideoParserCPU" plugin (robot-video decoder, CPU renderer) that
 * UseRenderingPluginCPU calls through DllImport. The decoder and renderer are not rebuilt:
 * PushVideoData keeps a copy of the latest data, SetVideoDataCallBack keeps the callback (null from
 * the script), and Client_Image_Get returns a texture-update function that does nothing.
 *   PeekVideoData (host side, for tests): copies up to cap bytes of the latest data, returns its size.
 * Build: gcc -shared -fPIC -o libBRIRERELVideoParserCPU.so BRIRERELVideoParserCPU.c
 */
#include <pthread.h>
#include <stdlib.h>
#include <string.h>

typedef void (*video_data_callback)(void *data, int width, int height);

static pthread_mutex_t s_lock = PTHREAD_MUTEX_INITIALIZER;
static unsigned char *s_data;
static int s_size;
static video_data_callback s_callback;

static void texture_update(int event_id, void *data)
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

int PeekVideoData(unsigned char *out, int cap)
{
    int size;

    pthread_mutex_lock(&s_lock);
    size = s_size;
    memcpy(out, s_data, size < cap ? size : cap);
    pthread_mutex_unlock(&s_lock);
    return size;
}
