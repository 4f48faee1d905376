/*
 * Stand-in for the Win32 native calls the suite makes (kernel32 SetSystemTime, user32
 * SendMessage), loaded under Mono through a <dllmap> in each program's app.config.
 * SetSystemTime prints the UTC time it was asked to set and never touches the clock;
 * SendMessage does nothing.
 */
#include <stdio.h>

typedef struct {
    short wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;
} SYSTEMTIME;

int SetSystemTime(const SYSTEMTIME *st)
{
    printf("SetSystemTime %04d-%02d-%02d %02d:%02d:%02d UTC\n",
           st->wYear, st->wMonth, st->wDay, st->wHour, st->wMinute, st->wSecond);
    fflush(stdout);
    return 1;
}

long SendMessage(void *hWnd, int msg, long wParam, void *lParam)
{
    return 0;
}
