/*
 * Keeps a bounded set of pages loaded in the engine. Between native calls a Page lives in its page
 * file; Register reloads it from that file when its handle is zero and makes it the most recently
 * used, and the least recently used page beyond the capacity is saved back to its page file and
 * freed. Unregister only forgets a page: its Dispose frees the image itself.
 */
using System;
using System.Collections.Generic;
using Normenex.OmniPage.CSDK.CAPI;

namespace Normenex.OmniPage.CSDK.Objects
{
    internal static class PageCache
    {
        /// <summary>
        /// How many pages stay loaded at once.
        /// </summary>
        internal const int Capacity = 8;

        static readonly LinkedList<Page> loaded = new LinkedList<Page>();

        internal static void Register(Page page)
        {
            Page evicted = null;
            lock (loaded)
            {
                if (page.hpage == IntPtr.Zero)
                {
                    CSDKException.Check(RecAPI.kRecLoadImgF(page.Settings.settingID, page.tempFileName, out page.hpage, 0), true);
                    CSDKException.Check(Engine.kRecCreatePageFile(page.Settings.settingID, page.hpage, page.tempFileName), true);
                }
                loaded.Remove(page);
                loaded.AddFirst(page);
                if (loaded.Count > Capacity)
                {
                    evicted = loaded.Last.Value;
                    loaded.RemoveLast();
                }
            }
            if (evicted != null)
            {
                lock (evicted)
                {
                    if (evicted.hpage != IntPtr.Zero)
                    {
                        CSDKException.Check(Engine.kRecClosePageFile(evicted.Settings.settingID, evicted.hpage), true);
                        RecAPI.kRecFreeImg(evicted.hpage);
                        evicted.hpage = IntPtr.Zero;
                    }
                }
            }
        }

        internal static void Unregister(Page page)
        {
            lock (loaded)
                loaded.Remove(page);
        }
    }
}
