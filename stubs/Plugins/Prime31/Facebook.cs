// Stand-in for the Prime31 Facebook plug-in: a sign-in with no session; posts and reauthorization fail as not logged in.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public class P31Error
    {
        public string message;

        public P31Error(string message)
        {
            this.message = message;
        }
    }

    public enum FacebookSessionDefaultAudience
    {
        OnlyMe
    }

    public static class FacebookManager
    {
#pragma warning disable 0067 // no session ever opens
        public static event Action sessionOpenedEvent;
        public static event Action<P31Error> loginFailedEvent;
        public static event Action reauthorizationSucceededEvent;
#pragma warning restore 0067
        public static event Action<P31Error> reauthorizationFailedEvent;

        internal static void OnReauthorizationFailed(P31Error error)
        {
            if (reauthorizationFailedEvent != null)
                reauthorizationFailedEvent(error);
        }
    }

    public static class FacebookCombo
    {
        public static void init()
        {
        }

        /// <summary>
        /// Always false here, so no session is ever seen as valid.
        /// </summary>
        public static bool isSessionValid()
        {
            return false;
        }

        public static List<object> getSessionPermissions()
        {
            return new List<object>();
        }

        /// <summary>
        /// Fails at once, raising reauthorizationFailedEvent before returning; no Facebook dialog
        /// is shown.
        /// </summary>
        public static void reauthorizeWithPublishPermissions(string[] permissions, FacebookSessionDefaultAudience defaultAudience)
        {
            FacebookManager.OnReauthorizationFailed(new P31Error(Facebook.NotLoggedIn));
        }
    }

    public class Facebook
    {
        internal const string NotLoggedIn = "not logged in";

        private static Facebook m_instance = new Facebook();

        public static Facebook instance
        {
            get { return m_instance; }
        }

        /// <summary>
        /// Calls the handler immediately with the not-logged-in error and a null result, as
        /// postImage does; nothing is posted.
        /// </summary>
        public void postMessageWithLinkAndLinkToImage(string message, string link, string linkName, string linkToImage, string caption, Action<string, object> completionHandler)
        {
            completionHandler(NotLoggedIn, null);
        }

        public void postImage(byte[] image, string message, Action<string, object> completionHandler)
        {
            completionHandler(NotLoggedIn, null);
        }
    }
}
