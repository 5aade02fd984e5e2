// Stand-in for the TapTap SDK (com.taptap.sdk and its TapTap.AccountUI sample): only the members
// the game calls. Opening the forum prints which forum it would open.
using System;

namespace com.taptap.sdk
{
    public class TapTapConfig
    {
        public string forumId;
    }

    public class TapTapSDK
    {
        public static TapTapSDK Instance { get; } = new TapTapSDK();

        public void OpenTapTapForum(TapTapConfig config)
        {
            Console.WriteLine("TapTap: open forum " + config.forumId);
        }
    }
}

namespace TapTap.AccountUI
{
    public static class TapTapCallbackHandler
    {
        public static com.taptap.sdk.TapTapConfig config = new com.taptap.sdk.TapTapConfig { forumId = "main" };
    }
}
