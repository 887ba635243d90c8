/*
 * Request body that lists pod ids. The single-id and enumerable constructors build a new list.
 */
namespace WmsCircle.DataPack.Cycle
{
    public class CycleAddTaskRequest
    {
        public CycleAddTaskRequest(int podId)
        {
            PodIds = new List<int>();
            PodIds.Add(podId);
        }
        public CycleAddTaskRequest(IEnumerable<int> podIds)
        {
            PodIds = new List<int>();
            PodIds.AddRange(podIds);
        }
        /// <summary>
        /// A List&lt;int&gt; argument binds to this overload, so PodIds shares the caller's list
        /// and later edits to it show up here.
        /// </summary>
        public CycleAddTaskRequest(List<int> pods)
        {
            PodIds = pods;
        }
        public List<int> PodIds { get; set; }
    }
}
