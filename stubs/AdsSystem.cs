// Stand-in for the ad service, which is not rebuilt here: it shows no video and answers as for a
// rewarded video watched to the end.
using System;

namespace Ad
{
    public class AdsSystem
    {
        private static AdsSystem instance;

        // True when a video can be shown.
        public bool IsVideoFlag = true;

        public static AdsSystem GetInstance()
        {
            return instance ?? (instance = new AdsSystem());
        }

        public void ShowVideo(Action<string> callback)
        {
            callback(CallBackStatus.SUCCEED.ToString());
        }
    }
}
