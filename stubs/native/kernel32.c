/* Stand-in for the Windows kernel32 profile (INI file) and global atom calls, written from their callers in Utils.cs and PG5MESSAGING.cs. */
#define _GNU_SOURCE
#include <stdio.h>
#include <ctype.h>
#include "strtable.h"

typedef struct { char **l; int n; int crlf; } ini;

static char *trim(char *s)
{
	char *e = s + strlen(s);
	while (isspace((unsigned char)*s))
		s++;
	while (e > s && isspace((unsigned char)e[-1]))
		*--e = 0;
	return s;
}

static char *fixpath(const char *p)
{
	char *s = strdup(p);
	for (char *c = s; *c; c++)
		if (*c == '\\')
			*c = '/';
	return s;
}

static void load(const char *path, ini *f)
{
	char *p = fixpath(path), *b, *s, *e;
	FILE *fp = fopen(p, "rb");
	long sz;
	free(p);
	f->l = NULL;
	f->n = 0;
	f->crlf = 1;
	if (!fp)
		return;
	fseek(fp, 0, SEEK_END);
	sz = ftell(fp);
	rewind(fp);
	b = malloc(sz + 1);
	b[fread(b, 1, sz, fp)] = 0;
	fclose(fp);
	f->crlf = !*b || strstr(b, "\r\n");
	f->l = malloc(sizeof(char *) * (sz + 1));
	for (s = b; *s; s = e) {
		e = s + strcspn(s, "\n");
		f->l[f->n++] = strndup(s, e - s - (e > s && e[-1] == '\r'));
		if (*e)
			e++;
	}
	free(b);
}

static void unload(ini *f)
{
	for (int i = 0; i < f->n; i++)
		free(f->l[i]);
	free(f->l);
}

/* the section name of a header line in buf, else NULL */
static char *sect(const char *line, char *buf)
{
	while (isspace((unsigned char)*line))
		line++;
	if (*line != '[')
		return NULL;
	snprintf(buf, 1024, "%.*s", (int)strcspn(line + 1, "]"), line + 1);
	return trim(buf);
}

/* line index of the header of section s, or -1; *end gets the line after the section */
static int findsec(ini *f, const char *s, int *end)
{
	char t[1024], *h;
	int i, at = -1;
	for (i = 0; i < f->n; i++)
		if ((h = sect(f->l[i], t))) {
			if (at >= 0)
				break;
			if (!strcasecmp(h, s))
				at = i;
		}
	*end = i;
	return at;
}

/* line index of key k in lines sec+1..end-1, or -1; *val gets a copy of its raw value */
static int findkey(ini *f, int sec, int end, const char *k, char **val)
{
	for (int i = sec + 1; i < end; i++) {
		char *eq = strchr(f->l[i], '='), *key;
		if (!eq)
			continue;
		key = strndup(f->l[i], eq - f->l[i]);
		if (!strcasecmp(trim(key), k)) {
			free(key);
			*val = strdup(eq + 1);
			return i;
		}
		free(key);
	}
	return -1;
}

long GetPrivateProfileString(const char *s, const char *k, const char *d, char *buf, unsigned n, const char *path)
{
	ini f;
	int end, sec;
	char *raw = NULL, *v, *dd = strdup(d ? d : "");
	long r;
	load(path, &f);
	v = trim(dd);
	if (s && k && (sec = findsec(&f, s, &end)) >= 0 && findkey(&f, sec, end, k, &raw) >= 0) {
		v = trim(raw);
		size_t l = strlen(v);
		if (l >= 2 && (*v == '"' || *v == '\'') && v[l - 1] == *v) {
			v[l - 1] = 0;
			v++;
		}
	}
	r = tab_copy(v, buf, n);
	free(raw);
	free(dd);
	unload(&f);
	return r;
}

static void put(ini *f, int at, char *line)
{
	memmove(f->l + at + 1, f->l + at, sizeof(char *) * (f->n++ - at));
	f->l[at] = line;
}

static void drop(ini *f, int from, int to)
{
	for (int i = from; i < to; i++)
		free(f->l[i]);
	memmove(f->l + from, f->l + to, sizeof(char *) * (f->n - to));
	f->n -= to - from;
}

long WritePrivateProfileString(const char *s, const char *k, const char *v, const char *path)
{
	ini f;
	int end, sec, i;
	char *raw = NULL, *line, *p;
	FILE *fp;
	if (!s)
		return 1; /* flush: nothing is cached */
	load(path, &f);
	f.l = realloc(f.l, sizeof(char *) * (f.n + 3));
	sec = findsec(&f, s, &end);
	if (sec < 0) {
		if (!k || !v) {
			unload(&f);
			return 1;
		}
		asprintf(&line, "[%s]", s);
		put(&f, f.n, line);
		sec = f.n - 1;
		end = f.n;
	}
	if (!k)
		drop(&f, sec, end);
	else if ((i = findkey(&f, sec, end, k, &raw)) >= 0 && !v)
		drop(&f, i, i + 1);
	else if (v) {
		asprintf(&line, "%s=%s", k, v);
		if (i >= 0) {
			free(f.l[i]);
			f.l[i] = line;
		} else {
			while (end > sec + 1 && !f.l[end - 1][strspn(f.l[end - 1], " \t")])
				end--;
			put(&f, end, line);
		}
	}
	free(raw);
	p = fixpath(path);
	fp = fopen(p, "wb");
	free(p);
	for (i = 0; fp && i < f.n; i++)
		fprintf(fp, "%s%s", f.l[i], f.crlf ? "\r\n" : "\n");
	unload(&f);
	return fp && !fclose(fp);
}

unsigned short GlobalAddAtom(const char *s)
{
	return s && strlen(s) <= 255 ? tab_add(s, 1) : 0;
}

unsigned short GlobalFindAtom(const char *s)
{
	return tab_find(s);
}

unsigned short GlobalDeleteAtom(unsigned short a)
{
	return tab_del(a);
}

unsigned GlobalGetAtomName(unsigned short a, char *buf, int n)
{
	return tab_get(a) ? tab_copy(tab_get(a), buf, n) : 0;
}
