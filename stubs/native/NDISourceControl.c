/*
 * Stand-in for the native "NDISourceControl" plugin (names the NDI sources through a pipe to the NDI
 * runtime) that NDISourceControl.cs calls through DllImport. The NDI runtime is not rebuilt: each
 * function prints what it was given on standard output.
 * Build: gcc -shared -fPIC -o libNDISourceControl.so NDISourceControl.c
 */
#include <stdio.h>

void InitPipe(void)
{
    printf("NDISourceControl: InitPipe\n");
    fflush(stdout);
}

void SetNDIName(const char *pov_name, const char *fpv_name)
{
    printf("NDISourceControl: SetNDIName %s %s\n", pov_name, fpv_name);
    fflush(stdout);
}

void PipeDestroy(void)
{
    printf("NDISourceControl: PipeDestroy\n");
    fflush(stdout);
}
