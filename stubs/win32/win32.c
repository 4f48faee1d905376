/*
 * Stand-in for the Win32 native calls the suite makes (kernel32 SetSystemTime, user32
 * SendMessage), loaded under Mono through a <dllmap> in each program's app.config.
 * SetSystemTime prints the UTC time it was asked to set and never touches the clock; like
 * Windows without the right to change the clock, it refuses (returns 0, error 1314) for a
 * process that is not root. SendMessage does nothing.
 */
#include <errno.h>
#include <stdio.h>
#include <unistd.h>

typedef struct {
    short wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;
} SYSTEMTIME;

int SetSystemTime(const SYSTEMTIME *st)
{
    if (geteuid() != 0) {
        errno = 1314;
        return 0;
    }
    printf("SetSystemTime %04d-%02d-%02d %02d:%02d:%02d UTC\n",
           st->wYear, st->wMonth, st->wDay, st->wHour, st->wMinute, st->wSecond);
    fflush(stdout);
    return 1;
}

long SendMessage(void *hWnd, int msg, long wParam, void *lParam)
{
    return 0;
}
