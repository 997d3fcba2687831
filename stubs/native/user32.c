/* Stand-in for the Windows user32 window and message calls, written from their callers in Utils.cs and PG5MESSAGING.cs.
   No other program's window exists here: lookups find none and calls to such windows fail as Windows answers them.
   A message sent to one of this program's own windows reaches its control (SetOwnWindowProc).
   One exception, the Project Manager (a host program): where the setting LANVEREX_SPM_PROJECT names the .lanverex5pj
   it has open, its window is found and its messages are answered here (it says on standard output what it did); the
   atoms and INI files are those of the kernel32 stand-in, which this library is linked to. */
#define _GNU_SOURCE
#include <stdint.h>
#include <stdio.h>
#include <libgen.h>
#include <sys/stat.h>
#include "strtable.h"

#define SPM ((void *)0x5350)
#define WM_COPYDATA 0x4A

unsigned short GlobalAddAtom(const char *s);
unsigned short GlobalDeleteAtom(unsigned short a);
unsigned GlobalGetAtomName(unsigned short a, char *buf, int n);
long GetPrivateProfileString(const char *s, const char *k, const char *d, char *buf, unsigned n, const char *path);
long WritePrivateProfileString(const char *s, const char *k, const char *v, const char *path);

typedef struct { int dwData, cbData; const char *lpData; } COPYDATASTRUCT;

static const char *spm_project(void)
{
	const char *p = getenv("LANVEREX_SPM_PROJECT");
	return p && *p ? p : NULL;
}

static char *slashes(char *s)
{
	for (char *c = s; *c; c++)
		if (*c == '\\')
			*c = '/';
	return s;
}

/* <dir>/<name>/<name><ext> */
static char *device_file(const char *dir, const char *name, const char *ext)
{
	char *s;
	asprintf(&s, "%s/%s/%s%s", dir, name, name, ext);
	return s;
}

/* <path> with its extension replaced by ext */
static char *with_ext(const char *path, const char *ext)
{
	char *s, *dot, *c = slashes(strdup(path));
	dot = strrchr(c, '.');
	if (dot && !strchr(dot, '/'))
		*dot = 0;
	asprintf(&s, "%s%s", c, ext);
	free(c);
	return s;
}

static void copy_file(const char *from, const char *to)
{
	FILE *in = fopen(from, "rb"), *out = in ? fopen(to, "wb") : NULL;
	char buf[4096];
	size_t n;
	while (out && (n = fread(buf, 1, sizeof buf, in)) > 0)
		fwrite(buf, 1, n, out);
	if (in)
		fclose(in);
	if (out)
		fclose(out);
}

/* the project's CPU list: adds name (add) or drops it */
static void project_cpu(const char *name, int add)
{
	const char *pj = spm_project();
	char key[32], path[512], cnt[16];
	int n, i, j;
	GetPrivateProfileString("Project", "NumberOfCpus", "0", cnt, sizeof cnt, pj);
	n = atoi(cnt);
	for (i = 1; i <= n; i++) {
		sprintf(key, "CPU%d", i);
		GetPrivateProfileString(key, "Path", "", path, sizeof path, pj);
		if (!strcasecmp(path, name))
			break;
	}
	if (add && i > n) {
		sprintf(key, "CPU%d", i);
		WritePrivateProfileString(key, "Path", name, pj);
		sprintf(cnt, "%d", n + 1);
	} else if (!add && i <= n) {
		for (j = i; j < n; j++) {
			sprintf(key, "CPU%d", j + 1);
			GetPrivateProfileString(key, "Path", "", path, sizeof path, pj);
			sprintf(key, "CPU%d", j);
			WritePrivateProfileString(key, "Path", path, pj);
		}
		sprintf(key, "CPU%d", n);
		WritePrivateProfileString(key, NULL, NULL, pj);
		sprintf(cnt, "%d", n - 1);
	} else
		return;
	WritePrivateProfileString("Project", "NumberOfCpus", cnt, pj);
}

/* a device message: action, master path, station match, name, address, description, program, based-on path,
   enabled, read-only, version, each ended by 0x7F. New and Copy make the device's folder and files in the project. */
static int spm_device(char *msg)
{
	char *f[11], *p = msg, *dir = dirname(strdup(spm_project())), *dst, *src;
	const char *ext[] = { ".5hw", ".saiadev" };
	int i, n = 0;
	for (; n < 11 && (f[n] = p) && (p = strchr(p, 0x7F)); p++, n++)
		*p = 0;
	if (n < 11)
		return 0;
	printf("Project Manager: %s %s\n", f[0], *f[3] ? f[3] : f[2]);
	fflush(stdout);
	if (!strcmp(f[0], "New") || !strcmp(f[0], "Copy")) {
		asprintf(&dst, "%s/%s", dir, f[3]);
		mkdir(dst, 0777);
		free(dst);
		/* Copy: the match is the source device's name in this project, or its path */
		src = !strcmp(f[0], "New") ? (*f[7] ? strdup(f[7]) : NULL)
			: strpbrk(f[2], "/\\") ? slashes(strdup(f[2])) : device_file(dir, f[2], ".lanverex5pc");
		for (i = 0; src && i < 2; i++) {
			char *a = with_ext(src, ext[i]), *b = device_file(dir, f[3], ext[i]);
			copy_file(a, b);
			free(a);
			free(b);
		}
		dst = device_file(dir, f[3], ".lanverex5pc");
		if (!strcmp(f[0], "Copy"))
			copy_file(src, dst);
		else {
			FILE *fp = fopen(dst, "wb");
			if (fp)
				fprintf(fp, "[Device]\r\nDescription=%s\r\nNumberOfFiles=0\r\n", f[5]);
			if (fp)
				fclose(fp);
		}
		free(dst);
		free(src);
		project_cpu(f[3], 1);
	} else if (!strcmp(f[0], "Delete"))
		project_cpu(f[3], 0);
	free(dir);
	return 1;
}

static int spm_locks;

static intptr_t spm_message(unsigned m, intptr_t w, intptr_t l)
{
	char buf[300], *s;
	intptr_t r = 1;
	if (m == tab_find("Lanverex52.GetProjectPath"))
		return GlobalAddAtom(spm_project());
	if (m == tab_find("Lanverex52.NotifyFileSaved")) {
		GlobalGetAtomName(l, buf, sizeof buf);
		printf("Project Manager: saved %s\n", buf);
	} else if (m == tab_find("Lanverex52.GotoSymbolDef")) {
		GlobalGetAtomName(w, buf, sizeof buf);
		printf("Project Manager: go to definition of %s", buf);
		GlobalGetAtomName(l >> 16, buf, sizeof buf);
		printf(" in %s", buf);
		GlobalGetAtomName(l & 0xFFFF, buf, sizeof buf);
		printf(" %s\n", buf);
		GlobalDeleteAtom(w);
		GlobalDeleteAtom(l >> 16);
		GlobalDeleteAtom(l & 0xFFFF);
	} else if (m == WM_COPYDATA) {
		const COPYDATASTRUCT *cd = (const COPYDATASTRUCT *)l;
		s = strndup(cd->lpData, cd->cbData);
		if (!strcmp(s, "Lock"))
			spm_locks++;
		else if (!strcmp(s, "Unlock"))
			/* answers 0 once nothing is locked: the program repeats Unlock until then */
			r = spm_locks > 0 ? spm_locks-- : 0;
		else
			r = spm_device(s);
		free(s);
	} else
		r = 0;
	fflush(stdout);
	return r;
}

unsigned RegisterWindowMessage(const char *s)
{
	return tab_add(s, 1);
}

void *FindWindow(const char *cls, const char *title)
{
	return cls && !strcmp(cls, "Lanverex52:SpmWClass") && spm_project() ? SPM : 0;
}

int EnumWindows(void *fn, intptr_t l)
{
	return 1;
}

int GetWindowText(void *h, char *buf, int n)
{
	return tab_copy("", buf, n);
}

/* The program's own windows: their controls get the messages sent to them through the caller that the program's side
   of this stand-in (stubs/OwnWindows.cs) hands in. */
static intptr_t (*own_window)(void *h, unsigned m, intptr_t w, intptr_t l);

void SetOwnWindowProc(intptr_t (*fn)(void *, unsigned, intptr_t, intptr_t))
{
	own_window = fn;
}

intptr_t SendMessage(void *h, unsigned m, intptr_t w, intptr_t l)
{
	if (h == SPM && spm_project())
		return spm_message(m, w, l);
	return h && own_window ? own_window(h, m, w, l) : 0;
}

intptr_t PostMessage(void *h, unsigned m, intptr_t w, intptr_t l)
{
	return h == SPM && spm_project() ? spm_message(m, w, l) != 0 : 0;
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
	return h == SPM && spm_project();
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
