/*
 * Wraps a Java-side ad object so Unity code can open its dislike dialog and register a managed
 * listener for dislike events.
 */
using UnityEngine;

namespace ByteDance.Union
{
    public sealed class AdDislike
    {
        private readonly AndroidJavaObject ad;

        internal AdDislike(AndroidJavaObject ad)
        {
            this.ad = ad;
        }

        public void ShowDislikeDialog()
        {
            ad.Call("showDislikeDialog");
        }

        public void SetDislikeInteractionCallback(IDislikeInteractionListener listener)
        {
            // The Java call receives this wrapper, not the listener itself.
            var wrapper = new DislikeInteractionCallback(listener);
            ad.Call("setDislikeInteractionCallback", wrapper);
        }
    }
}
