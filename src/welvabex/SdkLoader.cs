/*
 * Starts the welvabex native library and routes its requests for the app thread onto Unity's main
 * thread.
 */
using AOT;
using System.Runtime.InteropServices;
using UnityEngine;

namespace welvabex
{
    public class SdkLoader
    {
        private delegate void RequestAppThreadFunc();
        // 原生层保存的回调，需一直引用以免被回收
        private static RequestAppThreadFunc requestAppThreadFunc = CRequestAppThreadFunc;

        [DllImport(LyUtils.WELVABEX_LIB)]
        private static extern void Welvabex_SdkLoader_init();

        [DllImport(LyUtils.WELVABEX_LIB)]
        private static extern void Welvabex_SdkLoader_setRequestAppThreadFunc(RequestAppThreadFunc requestAppThreadFunc);
        [DllImport(LyUtils.WELVABEX_LIB)]
        private static extern void Welvabex_SdkLoader_dispatchAppThread();
        [DllImport(LyUtils.WELVABEX_LIB)]
        private static extern void Welvabex_SdkLoader_addSearchPath(string path);

        [MonoPInvokeCallback(typeof(RequestAppThreadFunc))]
        private static void CRequestAppThreadFunc()
        {
            LyThread.post(Welvabex_SdkLoader_dispatchAppThread);
        }
        
        public static void init() {
            // LyThread is initialised first, and the callback is registered before native init, so
            // any app-thread request made during init already has a dispatcher to post to.
            LyThread.init();
            Welvabex_SdkLoader_setRequestAppThreadFunc(requestAppThreadFunc);
            Welvabex_SdkLoader_init();
            LyCrash.init();
        }
    }
}
