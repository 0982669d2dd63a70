// Stand-in for the Java side of the FreeWheel ad plug-in (com.tallavex.services.FreeWheelController): a
// request loads a slot (SLOT_LOADED next frame); showing it sends SHOW_STARTED next frame and SHOW_ENDED after
// AdSeconds of unscaled time; showing with no slot sends ERROR. Messages go to the object and method init named.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class FreeWheelPlugin
    {
        internal const string ClassName = "com.tallavex.services.FreeWheelController";
        internal const float AdSeconds = 1f;

        private static string messageObject;
        private static string messageMethod;
        private static bool slotLoaded;
        private static readonly List<KeyValuePair<float, string>> pending = new List<KeyValuePair<float, string>>();
        private static bool ticking;

        internal static object Call(string methodName, object[] args)
        {
            switch (methodName)
            {
                case "init":
                    messageObject = args.Length > 1 ? args[1] as string : null;
                    messageMethod = args.Length > 2 ? args[2] as string : null;
                    slotLoaded = false;
                    Debug.Log("FreeWheel plug-in: init, messages to " + messageObject + "." + messageMethod);
                    return null;
                case "setServerInfo":
                    Debug.Log("FreeWheel plug-in: server info " + string.Join(", ", args));
                    return null;
                case "requestAds":
                    slotLoaded = true;
                    Debug.Log("FreeWheel plug-in: ad slot loaded");
                    Send(0f, "SLOT_LOADED");
                    return null;
                case "isReadyToPlayAds":
                    return slotLoaded;
                case "showAds":
                    if (!slotLoaded)
                    {
                        Debug.Log("FreeWheel plug-in: no ad slot to show");
                        Send(0f, "ERROR");
                        return null;
                    }
                    slotLoaded = false;
                    Debug.Log("FreeWheel plug-in: showing an ad");
                    Send(0f, "SHOW_STARTED");
                    Send(AdSeconds, "SHOW_ENDED");
                    return null;
                default:
                    Debug.Log("FreeWheel plug-in: unknown method " + methodName);
                    return null;
            }
        }

        // Queues a message for the frame after `delay` seconds of unscaled time (0 = the next frame).
        private static void Send(float delay, string message)
        {
            pending.Add(new KeyValuePair<float, string>(delay, message));
            if (!ticking)
            {
                ticking = true;
                Engine.Tick += Tick;
            }
        }

        private static void Tick(float scaledDelta, float unscaledDelta)
        {
            List<string> due = new List<string>();
            for (int i = 0; i < pending.Count; i++)
            {
                float left = pending[i].Key - unscaledDelta;
                if (left <= 0.0001f)
                {
                    due.Add(pending[i].Value);
                    pending.RemoveAt(i);
                    i--;
                }
                else
                {
                    pending[i] = new KeyValuePair<float, string>(left, pending[i].Value);
                }
            }
            if (pending.Count == 0)
            {
                ticking = false;
                Engine.Tick -= Tick;
            }
            foreach (string message in due)
            {
                GameObject receiver = string.IsNullOrEmpty(messageObject) ? null : GameObject.Find(messageObject);
                if (receiver == null)
                {
                    Debug.Log("FreeWheel plug-in: no object " + messageObject + " for " + message);
                    continue;
                }
                receiver.SendMessage(messageMethod, message);
            }
        }
    }
}
