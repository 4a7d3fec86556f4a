/*
 * Stand-in for the Windows host (user32 and shell32), not a part of the library: it lets
 * NorroRel.Windows.Forms run under Mono on a machine without Windows. It holds only the calls that
 * the library makes. Its tray keeps the notification area's icons in memory and prints one line to
 * stderr for each change; balloons and posted messages are printed too. Built as libuser32.so,
 * with libshell32.so linked to it, so that both share one state.
 */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define NIM_ADD 0
#define NIM_MODIFY 1
#define NIM_DELETE 2
#define NIF_MESSAGE 0x01
#define NIF_ICON 0x02
#define NIF_TIP 0x04
#define NIF_INFO 0x10
#define EM_SHOWBALLOONTIP 0x1503
#define ERROR_INVALID_PARAMETER 87
#define ERROR_NOT_SUPPORTED 50

/* NOTIFYICONDATA as Mono marshals it: CharSet.Auto is ANSI, so the strings are inline char arrays. */
typedef struct {
	int32_t cbSize;
	void *hWnd;
	int32_t uID;
	int32_t uFlags;
	int32_t uCallbackMessage;
	void *hIcon;
	char szTip[128];
	int32_t dwState;
	int32_t dwStateMask;
	char szInfo[256];
	int32_t uVersion;
	char szInfoTitle[64];
	int32_t dwInfoFlags;
	uint8_t guidItem[16];
} NOTIFYICONDATA;

/* EDITBALLOONTIP: its strings are UTF-16 (LPWStr). */
typedef struct {
	int32_t cbStruct;
	const uint16_t *pszTitle;
	const uint16_t *pszText;
	int32_t ttiIcon;
} EDITBALLOONTIP;

typedef struct TrayIcon {
	void *hWnd;
	int32_t uID;
	int32_t uCallbackMessage;
	void *hIcon;
	char szTip[128];
	struct TrayIcon *next;
} TrayIcon;

static TrayIcon *tray;

typedef struct Atom {
	char *name;
	uint32_t id;
	struct Atom *next;
} Atom;

static Atom *atoms;
static uint32_t nextAtom = 0xC000;

uint32_t RegisterWindowMessage(const char *name)
{
	Atom *a;
	for (a = atoms; a; a = a->next)
		if (strcmp(a->name, name) == 0)
			return a->id;
	a = malloc(sizeof *a);
	a->name = strdup(name);
	a->id = nextAtom++;
	a->next = atoms;
	atoms = a;
	return a->id;
}

static TrayIcon **findIcon(void *hWnd, int32_t uID)
{
	TrayIcon **p;
	for (p = &tray; *p; p = &(*p)->next)
		if ((*p)->hWnd == hWnd && (*p)->uID == uID)
			break;
	return p;
}

static void applyFields(TrayIcon *icon, const NOTIFYICONDATA *data)
{
	if (data->uFlags & NIF_MESSAGE)
		icon->uCallbackMessage = data->uCallbackMessage;
	if (data->uFlags & NIF_ICON)
		icon->hIcon = data->hIcon;
	if (data->uFlags & NIF_TIP)
		snprintf(icon->szTip, sizeof icon->szTip, "%.*s", (int)sizeof data->szTip, data->szTip);
}

int32_t Shell_NotifyIcon(int32_t message, const NOTIFYICONDATA *data)
{
	TrayIcon **p = findIcon(data->hWnd, data->uID);
	TrayIcon *icon = *p;
	const char *verb;

	switch (message) {
	case NIM_ADD:
		if (icon)
			return 0;
		icon = calloc(1, sizeof *icon);
		icon->hWnd = data->hWnd;
		icon->uID = data->uID;
		icon->next = tray;
		tray = icon;
		verb = "add";
		break;
	case NIM_MODIFY:
		if (!icon)
			return 0;
		verb = "modify";
		break;
	case NIM_DELETE:
		if (!icon)
			return 0;
		fprintf(stderr, "tray: delete %p/%d\n", icon->hWnd, icon->uID);
		*p = icon->next;
		free(icon);
		return 1;
	default:
		return 0;
	}
	applyFields(icon, data);
	if (data->uFlags & (NIF_MESSAGE | NIF_ICON | NIF_TIP))
		fprintf(stderr, "tray: %s %p/%d icon %p tip \"%s\"\n", verb, icon->hWnd, icon->uID, icon->hIcon, icon->szTip);
	if (data->uFlags & NIF_INFO)
		fprintf(stderr, "tray: balloon %p/%d title \"%.*s\" text \"%.*s\" icon %d\n", icon->hWnd, icon->uID,
			(int)sizeof data->szInfoTitle, data->szInfoTitle, (int)sizeof data->szInfo, data->szInfo, data->dwInfoFlags);
	return 1;
}

/* Prints a UTF-16 string as UTF-8. */
static void printWide(const uint16_t *s)
{
	uint32_t c;
	for (; s && *s; s++) {
		c = *s;
		if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
		if (c < 0x80)
			fputc(c, stderr);
		else if (c < 0x800)
			fprintf(stderr, "%c%c", 0xC0 | c >> 6, 0x80 | (c & 0x3F));
		else if (c < 0x10000)
			fprintf(stderr, "%c%c%c", 0xE0 | c >> 12, 0x80 | (c >> 6 & 0x3F), 0x80 | (c & 0x3F));
		else
			fprintf(stderr, "%c%c%c%c", 0xF0 | c >> 18, 0x80 | (c >> 12 & 0x3F), 0x80 | (c >> 6 & 0x3F), 0x80 | (c & 0x3F));
	}
}

/* A failure's last error goes in errno, which Mono saves for a SetLastError call. */
int32_t SendMessage(void *hWnd, uint32_t msg, intptr_t wParam, const EDITBALLOONTIP *tip)
{
	if (msg != EM_SHOWBALLOONTIP) {
		errno = ERROR_NOT_SUPPORTED;
		return 0;
	}
	if (!tip || tip->cbStruct != sizeof *tip) {
		errno = ERROR_INVALID_PARAMETER;
		return 0;
	}
	fprintf(stderr, "edit balloon %p title \"", hWnd);
	printWide(tip->pszTitle);
	fprintf(stderr, "\" text \"");
	printWide(tip->pszText);
	fprintf(stderr, "\" icon %d\n", tip->ttiIcon);
	return 1;
}

int32_t PostMessage(void *hWnd, int32_t msg, intptr_t wParam, intptr_t lParam)
{
	fprintf(stderr, "post %p message 0x%x\n", hWnd, msg);
	return 1;
}
