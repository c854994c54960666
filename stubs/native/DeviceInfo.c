/*
 * Stand-in for the native "DeviceInfo" plugin that the serial-port threads call through
 * DllImport to find their devices (SerialPortThread, CCSPortThread, VideoSerialPortThread).
 * Each function returns the COM number n of its device from an environment variable
 * (the thread then opens "COM<n>"), or -1 when the variable is unset or not a number >= 0.
 *   GetBrirerelSerialPort  <- RC_SERIAL_PORT     (remote-control / pilot input link)
 *   GetCCSSerialPort       <- CCS_SERIAL_PORT    (custom controller link)
 *   GetVideoSerialPort     <- VIDEO_SERIAL_PORT  (video link)
 * Build: gcc -shared -fPIC -o libDeviceInfo.so DeviceInfo.c
 */
#include <errno.h>
#include <limits.h>
#include <stdlib.h>

static int port_from_env(const char *name)
{
    const char *value = getenv(name);
    char *end;
    long n;

    if (value == NULL || *value == '\0')
        return -1;
    errno = 0;
    n = strtol(value, &end, 10);
    if (errno != 0 || *end != '\0' || n < 0 || n > INT_MAX)
        return -1;
    return (int)n;
}

int GetBrirerelSerialPort(void)
{
    return port_from_env("RC_SERIAL_PORT");
}

int GetCCSSerialPort(void)
{
    return port_from_env("CCS_SERIAL_PORT");
}

int GetVideoSerialPort(void)
{
    return port_from_env("VIDEO_SERIAL_PORT");
}
