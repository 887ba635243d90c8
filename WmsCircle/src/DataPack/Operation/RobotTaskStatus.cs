/*
 * Robot task state for one picking id: pod, robot, X/Y point, station, status text and update
 * time.
 */
namespace WmsCircle.DataPack.Operation
{
    public class RobotTaskStatus
    {
        public String PoachingId { get; set; }
        public int PodId { get; set; }
        public int RobotId { get; set; }
        public int PointX { get; set; }
        public int PointY { get; set; }
        public int StationId { get; set; }
        public String Status { get; set; }
        public String UpdateTime { get; set; }
    }
}
