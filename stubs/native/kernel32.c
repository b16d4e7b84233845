/* Stand-in for the one Windows kernel32.dll call the library makes, GetVolumeInformation.
   Built by src/ActivationKeyCode.csproj into libkernel32.so, which Mono loads for "kernel32.dll".
   The volume serial number is the low 32 bits of the root file system's id (statvfs "/"). */
#include <sys/statvfs.h>

int GetVolumeInformation(const char *rootPathName, char *volumeNameBuffer, unsigned int volumeNameSize,
                         unsigned int *volumeSerialNumber, unsigned int *maximumComponentLength,
                         unsigned int *fileSystemFlags, char *fileSystemNameBuffer, unsigned int fileSystemNameSize)
{
    struct statvfs st;
    if (statvfs("/", &st) != 0)
        return 0;
    *volumeSerialNumber = (unsigned int)st.f_fsid;
    return 1;
}
