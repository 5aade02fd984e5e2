// Stand-in for the Unity Ads package (UnityEngine.Advertisements): only the members the game
// calls. No ad is shown: Show tells the listeners that the ad started and, on the next frame, that
// it finished.
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Finished }

    public interface IUnityAdsListener
    {
        void OnUnityAdsReady(string placementId);
        void OnUnityAdsDidError(string message);
        void OnUnityAdsDidStart(string placementId);
        void OnUnityAdsDidFinish(string placementId, ShowResult showResult);
    }

    public static class Advertisement
    {
        static readonly List<IUnityAdsListener> listeners = new List<IUnityAdsListener>();

        public static void Initialize(string gameId, bool testMode = false)
        {
            Debug.Log("Advertisement: initialized " + gameId);
        }

        public static void AddListener(IUnityAdsListener listener)
        {
            if (!listeners.Contains(listener)) listeners.Add(listener);
        }

        public static void Show(string placementId)
        {
            Debug.Log("Advertisement: show " + placementId);
            foreach (var listener in listeners.ToArray()) listener.OnUnityAdsDidStart(placementId);
            Engine.Later(() =>
            {
                foreach (var listener in listeners.ToArray()) listener.OnUnityAdsDidFinish(placementId, ShowResult.Finished);
            });
        }
    }
}
