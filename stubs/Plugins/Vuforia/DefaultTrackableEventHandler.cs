// Stand-in for the Vuforia AR plug-in's sample DefaultTrackableEventHandler (not the real plug-in).
using UnityEngine;
using Vuforia;

// Calls OnTrackingFound / OnTrackingLost as the image target on this object is found or lost.
public class DefaultTrackableEventHandler : MonoBehaviour, ITrackableEventHandler
{
    protected TrackableBehaviour mTrackableBehaviour;
    bool hooked;

    protected virtual void Start()
    {
        Hook();
    }

    protected virtual void OnDestroy()
    {
        if (hooked && mTrackableBehaviour != null) mTrackableBehaviour.UnregisterTrackableEventHandler(this);
        hooked = false;
    }

    // Finds the TrackableBehaviour on this object and registers with it (once).
    internal void Hook()
    {
        if (hooked) return;
        if (mTrackableBehaviour == null) mTrackableBehaviour = GetComponent<TrackableBehaviour>();
        if (mTrackableBehaviour == null) return;
        mTrackableBehaviour.RegisterTrackableEventHandler(this);
        hooked = true;
    }

    void ITrackableEventHandler.OnTrackableStateChanged(TrackableBehaviour.Status previous, TrackableBehaviour.Status current)
    {
        if (current == TrackableBehaviour.Status.TRACKED) OnTrackingFound();
        else OnTrackingLost();
    }

    protected virtual void OnTrackingFound()
    {
    }

    protected virtual void OnTrackingLost()
    {
    }
}
