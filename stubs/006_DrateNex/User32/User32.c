/*
 * Stands in for the Windows window manager (user32.dll) that the glue imports: SendMessageW,
 * PostMessageW, and what a host window needs to receive them (SetWindowLongPtrW with
 * GWLP_WNDPROC, PeekMessageW, DispatchMessageW). Built with the machine's C compiler into
 * libuser32.so, where Mono finds it for the DllImports as written. A window here is a handle the
 * host gave a window procedure; a sent message calls that procedure at once and returns its
 * result, a posted one waits in the queue until the host's loop peeks and dispatches it.
 */
#include <stdint.h>
#include <string.h>

typedef intptr_t (*WNDPROC)(intptr_t hWnd, uint32_t msg, uintptr_t wParam, intptr_t lParam);

typedef struct { intptr_t hwnd; uint32_t message; uintptr_t wParam; intptr_t lParam; uint32_t time; int32_t x, y; } MSG;

#define GWLP_WNDPROC (-4)
#define PM_REMOVE 1
#define MAX_WINDOWS 64
#define MAX_QUEUE 256

static struct { intptr_t hwnd; WNDPROC proc; } windows[MAX_WINDOWS];
static MSG queue[MAX_QUEUE];
static int queued;

static WNDPROC find(intptr_t hWnd)
{
    for (int i = 0; i < MAX_WINDOWS; i++)
        if (windows[i].proc && windows[i].hwnd == hWnd)
            return windows[i].proc;
    return 0;
}

intptr_t SetWindowLongPtrW(intptr_t hWnd, int index, intptr_t value)
{
    if (index != GWLP_WNDPROC || hWnd == 0)
        return 0;
    int free = -1;
    for (int i = 0; i < MAX_WINDOWS; i++) {
        if (windows[i].proc && windows[i].hwnd == hWnd) {
            intptr_t old = (intptr_t)windows[i].proc;
            windows[i].proc = (WNDPROC)value;
            return old;
        }
        if (!windows[i].proc && free < 0)
            free = i;
    }
    if (free >= 0 && value) {
        windows[free].hwnd = hWnd;
        windows[free].proc = (WNDPROC)value;
    }
    return 0;
}

intptr_t SendMessageW(intptr_t hWnd, uint32_t msg, uintptr_t wParam, intptr_t lParam)
{
    WNDPROC proc = find(hWnd);
    return proc ? proc(hWnd, msg, wParam, lParam) : 0;
}

int32_t PostMessageW(intptr_t hWnd, uint32_t msg, uintptr_t wParam, intptr_t lParam)
{
    if (!find(hWnd) || queued == MAX_QUEUE)
        return 0;
    MSG m = { hWnd, msg, wParam, lParam, 0, 0, 0 };
    queue[queued++] = m;
    return 1;
}

int32_t PeekMessageW(MSG *msg, intptr_t hWnd, uint32_t first, uint32_t last, uint32_t remove)
{
    for (int i = 0; i < queued; i++) {
        if ((hWnd == 0 || queue[i].hwnd == hWnd) &&
            ((first == 0 && last == 0) || (queue[i].message >= first && queue[i].message <= last))) {
            *msg = queue[i];
            if (remove & PM_REMOVE) {
                memmove(&queue[i], &queue[i + 1], (queued - i - 1) * sizeof(MSG));
                queued--;
            }
            return 1;
        }
    }
    return 0;
}

intptr_t DispatchMessageW(const MSG *msg)
{
    WNDPROC proc = find(msg->hwnd);
    return proc ? proc(msg->hwnd, msg->message, msg->wParam, msg->lParam) : 0;
}
