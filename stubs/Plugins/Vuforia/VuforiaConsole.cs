// Stand-in for the Vuforia AR camera seeing the printed page: the console's `see` and `lose` commands (not the real plug-in).
using System.Linq;
using UnityEngine;

namespace Vuforia
{
    internal static class VuforiaConsole
    {
        [ConsoleCommand("see")]
        static string See(string[] args) => Report("see", args, TrackableBehaviour.Status.TRACKED);

        [ConsoleCommand("lose")]
        static string Lose(string[] args) => Report("lose", args, TrackableBehaviour.Status.NOT_FOUND);

        // Reports the named target of an active data set as found or lost, if the AR camera and
        // tracker run; otherwise says why nothing happened.
        static string Report(string cmd, string[] args, TrackableBehaviour.Status status)
        {
            if (args.Length != 1) return cmd + ": usage: " + cmd + " <target>";
            string name = args[0];
            if (VuforiaBehaviour.Current == null) return cmd + ": the AR camera is off";
            if (!CameraDevice.Instance.started) return cmd + ": the AR camera has not started";
            ObjectTracker tracker = TrackerManager.Instance.objectTracker;
            if (!tracker.running) return cmd + ": the tracker is not running";
            var active = tracker.dataSets.Where(d => d.active).SelectMany(d => d.targets).ToList();
            ImageTarget target = active.FirstOrDefault(t => t.name == name);
            if (target == null)
            {
                string known = string.Join(", ", active.Select(t => t.name));
                return cmd + ": no target " + name + " in an active data set" + (known.Length > 0 ? " (targets: " + known + ")" : " (none is active)");
            }
            TrackableBehaviour b = target.behaviour;
            if (!b || !b.gameObject.activeInHierarchy || !b.enabled) return cmd + ": target " + name + " has no active object in the scene";
            if (b.status == status) return cmd + ": target " + name + (status == TrackableBehaviour.Status.TRACKED ? " is already found" : " is not found now");
            b.SetStatus(status);
            return "";
        }
    }
}
