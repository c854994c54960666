/*
 * Stand-in for the native "VideoCapture" plugin (capture card into a texture) that VideoPanelOptimized
 * calls through DllImport. No capture card is here: SetTextureFromUnity keeps the texture pointer, and
 * the render event from GetRenderEventFunc counts its calls and leaves the texture as it is.
 *   CaptureEvents (host side, for tests): the number of render events; *texture gets the kept pointer.
 * Build: gcc -shared -fPIC -o libVideoCapture.so VideoCapture.c
 */
#include <stddef.h>

static void *s_texture;
static int s_events;

static void render_event(int event_id)
{
    s_events++;
}

void SetTextureFromUnity(void *texture)
{
    s_texture = texture;
}

void *GetRenderEventFunc(void)
{
    return (void *)render_event;
}

void StopCapture(void)
{
}

void UnityPluginUnload(void)
{
    s_texture = NULL;
}

int CaptureEvents(void **texture)
{
    *texture = s_texture;
    return s_events;
}
