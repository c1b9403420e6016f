/* Stand-in for the welvabex SDK's native library, written for the calls of the game's
 * SdkLoader: it keeps the app-thread request callback, and init requests the app thread once from
 * a thread of its own, as the native SDK does when it has work for the game's main thread. */
#include <pthread.h>
#include <stddef.h>

typedef void (*RequestAppThreadFunc)(void);

static RequestAppThreadFunc s_requestAppThread;

void Welvabex_SdkLoader_setRequestAppThreadFunc(RequestAppThreadFunc func)
{
    s_requestAppThread = func;
}

static void *request_app_thread(void *arg)
{
    (void)arg;
    if (s_requestAppThread != NULL)
        s_requestAppThread();
    return NULL;
}

/* Returns once the request has been made. */
void Welvabex_SdkLoader_init(void)
{
    pthread_t thread;
    if (pthread_create(&thread, NULL, request_app_thread, NULL) == 0)
        pthread_join(thread, NULL);
}

/* Runs the SDK's pending main-thread work; this stand-in has none. */
void Welvabex_SdkLoader_dispatchAppThread(void)
{
}

void Welvabex_SdkLoader_addSearchPath(const char *path)
{
    (void)path;
}
