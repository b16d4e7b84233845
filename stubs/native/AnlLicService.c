/* Stand-in for the vendor's native AnlLicService.dll, which can't be had here.
   Built by src/ActivationKeyCode.csproj into libAnlLicService.so, which Mono loads for "AnlLicService.dll".
   AnlCalcCrc computes a real CRC-16 (CCITT, initial value 0xFFFF); AnlExecuteCommand never reaches
   the licence server and always refuses with the status NO_ONLINE. */
#include <stdio.h>

#define STATUS_NO_ONLINE 2

int AnlCalcCrc(const char *value, unsigned short *crc)
{
    unsigned short c = 0xFFFF;
    for (; *value; value++)
    {
        c ^= (unsigned short)((unsigned char)*value << 8);
        for (int bit = 0; bit < 8; bit++)
            c = (c & 0x8000) ? (unsigned short)((c << 1) ^ 0x1021) : (unsigned short)(c << 1);
    }
    *crc = c;
    return 1;
}

int AnlExecuteCommand(const char *command, const char *param, char **result)
{
    static char buffer[512];
    snprintf(buffer, sizeof buffer, "ERROR-%s-%d", command, STATUS_NO_ONLINE);
    *result = buffer;
    return 0;
}
