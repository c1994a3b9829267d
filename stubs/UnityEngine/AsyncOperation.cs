// Stand-in for the Unity engine: AsyncOperation, always finished.
namespace UnityEngine
{
    /// <summary>An operation that is already done.</summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone => true;
        public float progress => 1f;
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
    }
}
