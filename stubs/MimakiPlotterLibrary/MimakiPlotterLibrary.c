/*
 * Stand-in for the native Mimaki plotter driver MimakiPlotterLibrary.dll (the device is not here).
 * It exports the two functions NorvaLia.Mimaki_API imports:
 *   SearchForDevices     - fills the buffer with the '|'-separated device names of MIMAKI_DEVICES
 *                          (default "Mimaki CG-60SR"), as UTF-16.
 *   SendCommandToPrinter - appends "<device>\t<command>\n" (UTF-8) to the file MIMAKI_OUTPUT
 *                          (default mimaki-output.txt) and returns 0; a device not in the list gives
 *                          2 (CreateFile failed) with last error 2, an unwritable file gives 9.
 * Build: gcc -shared -fPIC -O2 -o libMimakiPlotterLibrary.so MimakiPlotterLibrary.c
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <uchar.h>

static const char *devices(void)
{
    const char *list = getenv("MIMAKI_DEVICES");
    return list ? list : "Mimaki CG-60SR";
}

void SearchForDevices(char16_t *deviceNames, size_t deviceNamesCount)
{
    const char *list = devices();
    size_t i = 0;
    if (deviceNamesCount == 0) return;
    for (; list[i] && i + 1 < deviceNamesCount; i++)
        deviceNames[i] = (unsigned char)list[i];
    deviceNames[i] = 0;
}

static void write_utf8(FILE *f, const char16_t *s)
{
    for (; *s; s++)
    {
        uint32_t c = *s;
        if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
        if (c < 0x80) fputc((int)c, f);
        else if (c < 0x800) { fputc(0xC0 | (c >> 6), f); fputc(0x80 | (c & 0x3F), f); }
        else if (c < 0x10000) { fputc(0xE0 | (c >> 12), f); fputc(0x80 | ((c >> 6) & 0x3F), f); fputc(0x80 | (c & 0x3F), f); }
        else { fputc(0xF0 | (c >> 18), f); fputc(0x80 | ((c >> 12) & 0x3F), f); fputc(0x80 | ((c >> 6) & 0x3F), f); fputc(0x80 | (c & 0x3F), f); }
    }
}

static int is_device(const char16_t *name)
{
    const char *p = devices();
    while (*p)
    {
        size_t n = strcspn(p, "|");
        size_t k = 0;
        while (k < n && name[k] && name[k] == (unsigned char)p[k]) k++;
        if (n > 0 && k == n && name[k] == 0) return 1;
        p += n;
        if (*p == '|') p++;
    }
    return 0;
}

uint32_t SendCommandToPrinter(const char16_t *command, const char16_t *strDeviceName, uint32_t *lastError)
{
    const char *path = getenv("MIMAKI_OUTPUT");
    FILE *f;
    *lastError = 0;
    if (!strDeviceName || !is_device(strDeviceName))
    {
        *lastError = 2;
        return 2;
    }
    f = fopen(path ? path : "mimaki-output.txt", "ab");
    if (!f)
    {
        *lastError = 5;
        return 9;
    }
    write_utf8(f, strDeviceName);
    fputc('\t', f);
    write_utf8(f, command);
    fputc('\n', f);
    fclose(f);
    return 0;
}
