/*
 * Stand-in for the kernel32 and user32 calls that CDIntf makes and that Mono lacks on Linux.
 * CDIntf.dll.config maps kernel32.dll and user32.dll to this library for CDIntf.dll.
 *   LoadLibrary, GetProcAddress, FreeLibrary: dlopen, dlsym and dlclose; a bare name is looked up
 *     in the folder this library was loaded from first, as Windows looks in the program's folder.
 *   RegisterWindowMessage: 0xC000 + the X atom of the name on $DISPLAY, the same id in every
 *     process on that display, as Windows' global atom table gives.
 *   GetClassName: under Mono a window handle is its X window id; the class name is made from it.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdio.h>
#include <string.h>
#include <X11/Xlib.h>

void *LoadLibrary(const char *name)
{
    Dl_info self;
    if (name == NULL)
        return NULL;
    if (strchr(name, '/') == NULL && dladdr((void *)LoadLibrary, &self) && self.dli_fname) {
        char path[4096];
        const char *slash = strrchr(self.dli_fname, '/');
        if (slash != NULL) {
            snprintf(path, sizeof path, "%.*s/%s", (int)(slash - self.dli_fname), self.dli_fname, name);
            void *module = dlopen(path, RTLD_NOW | RTLD_LOCAL);
            if (module != NULL)
                return module;
        }
    }
    return dlopen(name, RTLD_NOW | RTLD_LOCAL);
}

void *GetProcAddress(void *module, const char *name)
{
    return module != NULL && name != NULL ? dlsym(module, name) : NULL;
}

int FreeLibrary(void *module)
{
    return module != NULL && dlclose(module) == 0;
}

unsigned int RegisterWindowMessage(const char *name)
{
    static Display *display;
    if (display == NULL)
        display = XOpenDisplay(NULL);
    if (display == NULL || name == NULL)
        return 0;
    return 0xC000 + (unsigned int)XInternAtom(display, name, False);
}

/* The engine stand-in turns this name back into the window: see post_event in cdintf.c. */
int GetClassName(void *window, char *buffer, int size)
{
    if (buffer == NULL || size <= 0)
        return 0;
    int length = snprintf(buffer, (size_t)size, "SWFWindow%lu", (unsigned long)window);
    return length < size ? length : size - 1;
}
