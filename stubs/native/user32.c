/* Stand-in for the Windows user32 window and message calls, written from their callers in Utils.cs and PG5MESSAGING.cs.
   No other program's window exists here: lookups find none and calls to such windows fail as Windows answers them. */
#include <stdint.h>
#include "strtable.h"

unsigned RegisterWindowMessage(const char *s)
{
	return tab_add(s, 1);
}

void *FindWindow(const char *cls, const char *title)
{
	return 0;
}

int EnumWindows(void *fn, intptr_t l)
{
	return 1;
}

int GetWindowText(void *h, char *buf, int n)
{
	return tab_copy("", buf, n);
}

intptr_t SendMessage(void *h, unsigned m, intptr_t w, intptr_t l)
{
	return 0;
}

intptr_t PostMessage(void *h, unsigned m, intptr_t w, intptr_t l)
{
	return 0;
}

int ReplyMessage(intptr_t r)
{
	return 0;
}

int InSendMessage(void)
{
	return 0;
}

int IsWindow(void *h)
{
	return 0;
}

int ShowWindow(void *h, int cmd)
{
	return 0;
}

/* only this program's own windows are brought forward (MainForm.Error); the form activates itself after */
int SetForegroundWindow(void *h)
{
	return h != 0;
}

int AllowSetForegroundWindow(unsigned pid)
{
	return 1;
}
