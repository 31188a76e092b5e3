/* Stand-in for the native collector CTPDataCollectWrapper.dll: outside code that reads the device
   and can't be had here. It collects this machine's own details with uname and time instead. */
#include <stdio.h>
#include <time.h>
#include <sys/utsname.h>

/* The sizes of the buffers that CTPDataCollectWrapper passes. */
#define SYSTEM_INFO_SIZE 344
#define REPLACED_ZERO_INFO_SIZE 1000

int GetSystemInfo(char *pSystemInfo, int *nLen)
{
    struct utsname name;
    char collectedAt[32];
    time_t now = time(NULL);
    if (uname(&name) != 0 || now == (time_t)-1
        || strftime(collectedAt, sizeof collectedAt, "%Y-%m-%dT%H:%M:%SZ", gmtime(&now)) == 0)
        return 1;
    /* The record's fields are separated by zero bytes. */
    int len = snprintf(pSystemInfo, SYSTEM_INFO_SIZE, "%s%c%s%c%s%c%s%c%s", name.nodename, 0,
                       name.sysname, 0, name.release, 0, name.machine, 0, collectedAt);
    if (len < 0)
        return 1;
    *nLen = len < SYSTEM_INFO_SIZE ? len : SYSTEM_INFO_SIZE - 1;
    return 0;
}

int GetSystemInfo2(char *pSystemInfo, int *nLen, char *replacedZeroInfo)
{
    int result = GetSystemInfo(pSystemInfo, nLen), used = 0;
    replacedZeroInfo[0] = '\0';
    if (result != 0)
        return result;
    /* The record has four separators, so their positions fit well within the buffer. */
    for (int i = 0; i < *nLen; i++)
        if (pSystemInfo[i] == '\0') {
            pSystemInfo[i] = '|';
            used += snprintf(replacedZeroInfo + used, REPLACED_ZERO_INFO_SIZE - used, used ? ",%d" : "%d", i);
        }
    return 0;
}
