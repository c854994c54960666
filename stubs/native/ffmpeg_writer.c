/*
 * Stand-in for the native "ffmpeg_writer" plugin (the match-recording writer) that RmRecorder calls
 * through DllImport. It hands the frames on to Debian's ffmpeg: Init first opens the encoder on one
 * blank frame, as the plugin opens its codec (so an encoder this machine cannot run, e.g. h264_nvenc
 * without an NVIDIA driver, fails Init), then starts
 *   ffmpeg -f rawvideo -pix_fmt bgra -s WxH -r fps -i - [-vf vflip] -c:v <encoder> <dir>/<name>.mp4
 * (vflip for FORMATE_BGRA_FLIP, the bottom-up frames the script reads back), FeedIMG writes one BGRA
 * frame to its standard input, and Stop / Finished / Release close that input and wait for ffmpeg, so
 * the file is complete when they return. The Regist_Log_Outpu_* callbacks are kept and told of errors.
 * C bool returns marshal as a 4-byte BOOL, so they are int here.
 * Build: gcc -shared -fPIC -o libffmpeg_writer.so ffmpeg_writer.c
 */
#define _GNU_SOURCE
#include <errno.h>
#include <fcntl.h>
#include <spawn.h>
#include <stdio.h>
#include <sys/wait.h>
#include <unistd.h>

#define FORMATE_BGRA_FLIP 5

typedef void (*log_callback)(const char *log);

extern char **environ;

static log_callback s_log_erro, s_log_warning, s_log_info;
static pid_t s_pid;
static int s_fd = -1;
static long s_frame_size;
static int s_ok = 1;

static void log_erro(const char *log)
{
    if (s_log_erro != NULL)
        s_log_erro(log);
}

/* closes ffmpeg's input and waits for it; s_ok tells whether the last ffmpeg wrote its file (1 before any) */
static int finish(void)
{
    int status;

    if (s_fd >= 0)
        close(s_fd);
    s_fd = -1;
    if (s_pid > 0)
    {
        while (waitpid(s_pid, &status, 0) < 0 && errno == EINTR)
            ;
        s_ok = WIFEXITED(status) && WEXITSTATUS(status) == 0;
        if (!s_ok)
            log_erro("ffmpeg_writer: ffmpeg failed");
    }
    s_pid = 0;
    return s_ok;
}

/* 1 when ffmpeg can open the encoder at this size */
static int encoder_opens(int img_w, int img_h, const char *encodername)
{
    char source[64];
    char *argv[] = { "ffmpeg", "-nostdin", "-hide_banner", "-loglevel", "quiet", "-f", "lavfi", "-i", source,
        "-frames:v", "1", "-c:v", (char *)encodername, "-pix_fmt", "yuv420p", "-f", "null", "-", NULL };
    pid_t pid;
    int status;

    snprintf(source, sizeof source, "nullsrc=s=%dx%d", img_w, img_h);
    if (posix_spawnp(&pid, "ffmpeg", NULL, NULL, argv, environ) != 0)
        return 0;
    while (waitpid(pid, &status, 0) < 0 && errno == EINTR)
        ;
    return WIFEXITED(status) && WEXITSTATUS(status) == 0;
}

int ffmpeg_writer_Init(int img_w, int img_h, int img_type, float fps, const char *filepath, const char *filename, const char *encodername)
{
    char size[32], rate[32], path[4096];
    char *argv[32];
    int n = 0, fds[2];
    posix_spawn_file_actions_t actions;

    finish();
    s_ok = 0;
    if (!encoder_opens(img_w, img_h, encodername))
    {
        log_erro("ffmpeg_writer: cannot open the encoder");
        return 0;
    }
    snprintf(size, sizeof size, "%dx%d", img_w, img_h);
    snprintf(rate, sizeof rate, "%g", fps);
    snprintf(path, sizeof path, "%s/%s.mp4", filepath, filename);
    s_frame_size = (long)img_w * img_h * 4;
    argv[n++] = "ffmpeg";
    argv[n++] = "-hide_banner";
    argv[n++] = "-loglevel";
    argv[n++] = "error";
    argv[n++] = "-y";
    argv[n++] = "-f";
    argv[n++] = "rawvideo";
    argv[n++] = "-pix_fmt";
    argv[n++] = "bgra";
    argv[n++] = "-s";
    argv[n++] = size;
    argv[n++] = "-r";
    argv[n++] = rate;
    argv[n++] = "-i";
    argv[n++] = "-";
    if (img_type == FORMATE_BGRA_FLIP)
    {
        argv[n++] = "-vf";
        argv[n++] = "vflip";
    }
    argv[n++] = "-c:v";
    argv[n++] = (char *)encodername;
    argv[n++] = "-pix_fmt";
    argv[n++] = "yuv420p";
    argv[n++] = path;
    argv[n] = NULL;

    if (pipe2(fds, O_CLOEXEC) != 0)
    {
        log_erro("ffmpeg_writer: pipe failed");
        return 0;
    }
    posix_spawn_file_actions_init(&actions);
    posix_spawn_file_actions_adddup2(&actions, fds[0], 0);
    if (posix_spawnp(&s_pid, "ffmpeg", &actions, NULL, argv, environ) != 0)
    {
        s_pid = 0;
        close(fds[1]);
        log_erro("ffmpeg_writer: cannot start ffmpeg");
    }
    else
    {
        s_fd = fds[1];
    }
    posix_spawn_file_actions_destroy(&actions);
    close(fds[0]);
    return s_pid > 0;
}

int ffmpeg_writer_SetVideoName(const char *name)
{
    return 1;
}

int ffmpeg_writer_Start(void)
{
    return s_pid > 0;
}

int ffmpeg_writer_FeedIMG(const unsigned char *data)
{
    long done = 0;
    ssize_t n;

    if (s_fd < 0)
        return 0;
    while (done < s_frame_size)
    {
        n = write(s_fd, data + done, s_frame_size - done);
        if (n < 0 && errno == EINTR)
            continue;
        if (n <= 0)
        {
            log_erro("ffmpeg_writer: write to ffmpeg failed");
            return 0;
        }
        done += n;
    }
    return 1;
}

int ffmpeg_writer_Stop(void)
{
    return finish();
}

int ffmpeg_writer_Finished(void)
{
    return finish();
}

int ffmpeg_writer_Release(void)
{
    return finish();
}

void Regist_Log_Outpu_ERRO(log_callback callback)
{
    s_log_erro = callback;
}

void Regist_Log_Outpu_WARNING(log_callback callback)
{
    s_log_warning = callback;
}

void Regist_Log_Outpu_INFO(log_callback callback)
{
    s_log_info = callback;
}
