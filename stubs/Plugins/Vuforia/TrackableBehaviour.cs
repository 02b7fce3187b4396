// Stand-in for the Vuforia AR plug-in's TrackableBehaviour and TurnOffBehaviour (not the real plug-in).
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
    internal interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previous, TrackableBehaviour.Status current);
    }

    // The scene object of one image target; its status changes are told to the registered handlers.
    public class TrackableBehaviour : MonoBehaviour
    {
        internal enum Status
        {
            NOT_FOUND,
            TRACKED
        }

        internal ImageTarget target;
        internal Status status = Status.NOT_FOUND;
        readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();

        public string TrackableName => target == null ? "" : target.name;

        internal void RegisterTrackableEventHandler(ITrackableEventHandler handler)
        {
            if (!handlers.Contains(handler)) handlers.Add(handler);
        }

        internal void UnregisterTrackableEventHandler(ITrackableEventHandler handler) => handlers.Remove(handler);

        internal void SetStatus(Status value)
        {
            if (status == value) return;
            Status previous = status;
            status = value;
            // Sample handlers that have not reached their Start yet hook themselves on now.
            foreach (DefaultTrackableEventHandler h in GetComponents<DefaultTrackableEventHandler>())
            {
                if (h.enabled) h.Hook();
            }
            foreach (ITrackableEventHandler h in handlers.ToArray())
            {
                try
                {
                    h.OnTrackableStateChanged(previous, value);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // The loss reaches the handlers on the next frame, as the camera's next picture shows no target.
        internal void LoseLater()
        {
            PendingWork.Begin();
            EngineLoop.RunOnMainThread(() =>
            {
                try
                {
                    if (this && status == Status.TRACKED && !IsTracking()) SetStatus(Status.NOT_FOUND);
                }
                finally
                {
                    PendingWork.End();
                }
            });
        }

        // Whether the camera could see this target now: tracker running, data set active.
        internal bool IsTracking() => TrackerManager.Instance.objectTracker.running && target != null && target.dataSet.active;

        internal override string Describe() => "ImageTarget(" + TrackableName + (status == Status.TRACKED ? ", found)" : ")");
    }

    // Hides the target's own preview mesh in the real plug-in; the stand-in target objects have none.
    public class TurnOffBehaviour : MonoBehaviour
    {
    }
}
