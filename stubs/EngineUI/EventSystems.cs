// Stand-in for the Unity engine's UnityEngine.EventSystems event data (not the real engine).
namespace UnityEngine.EventSystems
{
    // What an event trigger hands its handlers; the console's `send` passes null for it.
    public class BaseEventData
    {
    }
}
