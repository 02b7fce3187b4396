// Stand-in for the Loom threading helper: runs work off the main thread; the console waits for it.
using System;
using System.Threading.Tasks;
using UnityEngine;

public static class Loom
{
    public static void RunAsync(Action a)
    {
        PendingWork.Begin();
        Task.Run(() =>
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                PendingWork.End();
            }
        });
    }
}
