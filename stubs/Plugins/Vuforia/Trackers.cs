// Stand-in for the Vuforia AR plug-in's TrackerManager, ObjectTracker, DataSet, StateManager and Trackable (not the real plug-in).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace Vuforia
{
    public static class VuforiaUnity
    {
        public enum StorageType
        {
            STORAGE_ABSOLUTE = 2
        }
    }

    // An image target of a data set.
    public interface Trackable
    {
    }

    internal sealed class ImageTarget : Trackable
    {
        public string name;
        public DataSet dataSet;
        public TrackableBehaviour behaviour;
    }

    public abstract class Tracker
    {
    }

    public class TrackerManager
    {
        public static TrackerManager Instance { get; } = new TrackerManager();

        internal readonly ObjectTracker objectTracker = new ObjectTracker();
        readonly StateManager stateManager = new StateManager();

        TrackerManager() { }

        public T GetTracker<T>() where T : Tracker => objectTracker as T;

        public StateManager GetStateManager() => stateManager;
    }

    public class ObjectTracker : Tracker
    {
        internal bool running;
        internal readonly List<DataSet> dataSets = new List<DataSet>();

        internal ObjectTracker() { }

        public bool Start()
        {
            running = true;
            return true;
        }

        // Targets being tracked are lost once the tracker stops.
        public void Stop()
        {
            running = false;
            foreach (DataSet ds in dataSets.Where(d => d.active)) ds.LoseAll();
        }

        public DataSet CreateDataSet()
        {
            var ds = new DataSet();
            dataSets.Add(ds);
            return ds;
        }

        // As in the plug-in, a data set is only activated while the tracker is stopped.
        public bool ActivateDataSet(DataSet dataSet)
        {
            if (dataSet == null || !dataSets.Contains(dataSet) || !dataSet.loaded)
            {
                Debug.LogError("Vuforia: the data set could not be activated (not loaded)");
                return false;
            }
            if (running)
            {
                Debug.LogError("Vuforia: stop the tracker before activating a data set");
                return false;
            }
            dataSet.active = true;
            return true;
        }

        public bool DeactivateDataSet(DataSet dataSet)
        {
            if (dataSet == null || !dataSet.active) return false;
            dataSet.active = false;
            dataSet.LoseAll();
            return true;
        }

        public bool DestroyDataSet(DataSet dataSet, bool destroyTrackables)
        {
            if (dataSet == null || !dataSets.Contains(dataSet)) return false;
            if (dataSet.active)
            {
                Debug.LogError("Vuforia: an active data set cannot be destroyed");
                return false;
            }
            dataSets.Remove(dataSet);
            if (destroyTrackables)
            {
                foreach (ImageTarget t in dataSet.targets)
                {
                    if (t.behaviour) UnityEngine.Object.Destroy(t.behaviour.gameObject);
                }
            }
            return true;
        }

        public IEnumerable<DataSet> GetActiveDataSets() => dataSets.Where(d => d.active).ToList();
    }

    public class DataSet
    {
        internal readonly List<ImageTarget> targets = new List<ImageTarget>();
        internal bool loaded, active;

        internal DataSet() { }

        // Reads the image targets of the dataset XML (the .dat must lie beside it) and makes a
        // TrackableBehaviour object for each.
        public bool Load(string path, VuforiaUnity.StorageType storageType)
        {
            if (loaded) return false;
            string dat = Path.ChangeExtension(path, ".dat");
            // Only the existence of the .dat file is checked and its contents are never read,
            // whereas the plug-in loads the targets' tracking data from it.
            if (!File.Exists(path) || !File.Exists(dat))
            {
                Debug.LogError("Vuforia: failed to load data set " + path + " (the .xml and .dat files must both exist)");
                return false;
            }
            List<string> names;
            try
            {
                // Only ImageTarget elements with a name become targets. Other kinds of target that
                // the XML can hold, such as cylinder or multi targets, are skipped here, though
                // the plug-in loads them too.
                names = XDocument.Load(path).Descendants("ImageTarget")
                    .Select(e => (string)e.Attribute("name")).Where(n => !string.IsNullOrEmpty(n)).ToList();
            }
            catch (Exception e)
            {
                Debug.LogError("Vuforia: failed to read data set " + path + ": " + e.Message);
                return false;
            }
            foreach (string name in names)
            {
                var t = new ImageTarget { name = name, dataSet = this };
                var g = new GameObject(name);
                t.behaviour = g.AddComponent<TrackableBehaviour>();
                t.behaviour.target = t;
                targets.Add(t);
            }
            loaded = true;
            return true;
        }

        public IEnumerable<Trackable> GetTrackables() => targets.Cast<Trackable>().ToList();

        internal void LoseAll()
        {
            foreach (ImageTarget t in targets)
            {
                if (t.behaviour && t.behaviour.status == TrackableBehaviour.Status.TRACKED) t.behaviour.LoseLater();
            }
        }
    }

    public class StateManager
    {
        internal StateManager() { }

        // The behaviours of every data set still held by the tracker.
        public IEnumerable<TrackableBehaviour> GetTrackableBehaviours() =>
            TrackerManager.Instance.objectTracker.dataSets.SelectMany(d => d.targets).Select(t => t.behaviour).Where(b => b).ToList();

        public void DestroyTrackableBehavioursForTrackable(Trackable trackable, bool destroyGameObject)
        {
            if (!(trackable is ImageTarget t) || !t.behaviour) return;
            if (destroyGameObject) UnityEngine.Object.Destroy(t.behaviour.gameObject);
            else UnityEngine.Object.Destroy(t.behaviour);
        }
    }
}
