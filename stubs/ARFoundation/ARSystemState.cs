// Stand-in for AR Foundation's ARSystemState, in its order (checks compare states by order).
namespace UnityEngine.XR.ARFoundation
{
    public enum ARSystemState
    {
        None,
        Unsupported,
        CheckingAvailability,
        NeedsInstall,
        Installing,
        Ready,
        SessionInitializing,
        SessionTracking
    }
}
