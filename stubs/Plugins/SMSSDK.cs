// Stand-in for the MobTech SMSSDK plug-in (SMS verification codes); the SMS the phone would receive is printed (not the real plug-in).
using System.Collections.Generic;
using UnityEngine;

namespace cn.SMSSDK.Unity
{
    public enum CodeType
    {
        Register_Verification_CodeType = 0
    }

    // Which call an answer is for.
    public enum ActionType
    {
        GetCode = 1,
        CommitCode = 2
    }

    // The receiver of the SDK's answers.
    public interface SMSSDKHandler
    {
        void onComplete(int action, object resp);
        void onError(int action, object resp);
    }

    // The contact details of the device's user (nothing is read here).
    public class UserInfo
    {
    }

    public class SMSSDK : MonoBehaviour
    {
        public string appKey;
        public string appSerect;

        // The last code sent to each phone ("zone phone"), kept by the SMS service.
        static readonly Dictionary<string, string> lastCodes = new Dictionary<string, string>();
        static readonly System.Random random = new System.Random();

        SMSSDKHandler handler;

        public void init(string appKey, string appSecret, bool isWarn)
        {
        }

        public void setHandler(SMSSDKHandler h)
        {
            handler = h;
        }

        // Sends a new random 4-digit code to the phone (printed as the SMS it receives); answers on a later frame.
        public void getCode(CodeType type, string phoneNumber, string zone, string tempCode)
        {
            string code = random.Next(1000, 10000).ToString();
            lock (lastCodes) lastCodes[Key(zone, phoneNumber)] = code;
            Debug.Log("SMS to " + phoneNumber + ": your code is " + code);
            Answer(ActionType.GetCode, true, "{}");
        }

        // Checks the code against the last one sent to the phone; answers on a later frame.
        public void commitCode(string phoneNumber, string zone, string code)
        {
            string last;
            lock (lastCodes) lastCodes.TryGetValue(Key(zone, phoneNumber), out last);
            if (last != null && last == code) Answer(ActionType.CommitCode, true, "{\"phone\":\"" + phoneNumber + "\",\"zone\":\"" + zone + "\"}");
            else Answer(ActionType.CommitCode, false, "{\"error\":\"wrong verification code\"}");
        }

        static string Key(string zone, string phone) => (zone ?? "") + " " + (phone ?? "");

        void Answer(ActionType action, bool ok, string resp)
        {
            SMSSDKHandler h = handler;
            PendingWork.Begin();
            EngineLoop.RunOnMainThread(() =>
            {
                try
                {
                    if (h == null) return;
                    if (ok) h.onComplete((int)action, resp);
                    else h.onError((int)action, resp);
                }
                finally
                {
                    PendingWork.End();
                }
            });
        }
    }
}
