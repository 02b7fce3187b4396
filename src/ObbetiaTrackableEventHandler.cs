/*
 * Shows or hides everything under a tracked image target as Vuforia finds or loses it, by setting
 * the enabled flag on every child Renderer, Collider and Canvas. Only a found target is reported
 * to ARManager by its trackable name; losing tracking just hides the content.
 */
using UnityEngine;
using UnityEngine.UI;


public class ObbetiaTrackableEventHandler : DefaultTrackableEventHandler
{
    public ObbetiaTrackableEventHandler() { }

    protected override void OnTrackingFound()
    {
        // Passing true includes inactive children, so objects that are switched on later already
        // carry the right enabled state.
        Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
        Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);
        Canvas[] canvasComponents = GetComponentsInChildren<Canvas>(true);

        foreach (var item in rendererComponents)
        {
            item.enabled = true;
        }
        foreach (var item in colliderComponents)
        {
            item.enabled = true;
        }
        foreach (var item in canvasComponents)
        {
            item.enabled = true;
        }

        UnitySingleton<ARManager>.Instance.FindTarget(mTrackableBehaviour.TrackableName);
    }

    protected override void OnTrackingLost()
    {
        Renderer[] rendererComponents = GetComponentsInChildren<Renderer>(true);
        Collider[] colliderComponents = GetComponentsInChildren<Collider>(true);
        Canvas[] canvasComponents = GetComponentsInChildren<Canvas>(true);

        foreach (var item in rendererComponents)
        {
            item.enabled = false;
        }
        foreach (var item in colliderComponents)
        {
            item.enabled = false;
        }
        foreach (var item in canvasComponents)
        {
            item.enabled = false;
        }
    }
}
