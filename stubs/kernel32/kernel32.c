/*
 * Stand-in for Windows' kernel32.dll: only GetDriveType, which XConvert calls through
 * DllImport. Built by the build into libkernel32.so; App.config maps kernel32.dll to it.
 * Answers from statfs: a network file system gives 4 (DRIVE_REMOTE), a missing path
 * 1 (DRIVE_NO_ROOT_DIR), anything else 3 (DRIVE_FIXED). An empty path is the current folder.
 */
#include <sys/vfs.h>

#define NFS_SUPER_MAGIC 0x6969
#define SMB_SUPER_MAGIC 0x517B
#define CIFS_SUPER_MAGIC 0xFF534D42
#define SMB2_SUPER_MAGIC 0xFE534D42

int GetDriveType(const char *path)
{
    struct statfs info;

    if (statfs((path == 0 || *path == '\0') ? "." : path, &info) != 0)
    {
        return 1;
    }

    switch ((unsigned int)info.f_type)
    {
        case NFS_SUPER_MAGIC:
        case SMB_SUPER_MAGIC:
        case CIFS_SUPER_MAGIC:
        case SMB2_SUPER_MAGIC:
            return 4;
        default:
            return 3;
    }
}
