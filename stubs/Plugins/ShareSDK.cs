// Stand-in for the ShareSDK plug-in (WeChat sign-in); the profile comes from a settings file (not the real plug-in).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public enum PlatformType
    {
        WeChat = 22
    }

    public enum ResponseState
    {
        Begin = 0,
        Success = 1,
        Fail = 2,
        Cancel = 3
    }

    public class ShareSDK : MonoBehaviour
    {
        public delegate void EventHandler(int reqID, ResponseState state, PlatformType type, Hashtable data);

        public EventHandler showUserHandler;

        static int lastRequest;
        readonly HashSet<PlatformType> authorized = new HashSet<PlatformType>();

        // Signs in on the platform and answers showUserHandler on a later frame with the user's
        // profile (read from the UNITY_WECHAT_PROFILE file), or Fail when there is none.
        public int GetUserInfo(PlatformType type)
        {
            int reqID = ++lastRequest;
            PendingWork.Begin();
            EngineLoop.RunOnMainThread(() =>
            {
                try
                {
                    ResponseState state;
                    Hashtable data = ReadProfile(out string error);
                    if (data != null)
                    {
                        state = ResponseState.Success;
                        authorized.Add(type);
                    }
                    else
                    {
                        state = ResponseState.Fail;
                        data = new Hashtable { { "error_msg", error } };
                    }
                    if (showUserHandler != null) showUserHandler(reqID, state, type, data);
                }
                finally
                {
                    PendingWork.End();
                }
            });
            return reqID;
        }

        public void CancelAuthorize(PlatformType type)
        {
            // Only the set that Describe reads is cleared. GetUserInfo here never checks that set,
            // so every call reads the profile file again. The plug-in's own CancelAuthorize
            // removes the platform's stored sign-in.
            authorized.Remove(type);
        }

        static Hashtable ReadProfile(out string error)
        {
            error = null;
            string file = Settings.WeChatProfile;
            if (!File.Exists(file))
            {
                error = "no WeChat profile at " + file;
                return null;
            }
            try
            {
                if (MiniJSON.jsonDecode(File.ReadAllText(file)) is Hashtable profile) return profile;
                error = "the WeChat profile is not a JSON object: " + file;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            return null;
        }

        internal override string Describe() => authorized.Count > 0 ? "ShareSDK(" + string.Join(", ", authorized) + " signed in)" : null;
    }
}
