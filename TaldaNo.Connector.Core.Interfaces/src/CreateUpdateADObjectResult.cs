/*
 * Status result that returns the job report id and report tag together with a result string.
 */
namespace TaldaNo.Connector.Core.Interfaces {
    [System.Serializable()]
    public class CreateUpdateADObjectResult: StatusResult
    {
        public string Result { get; set; }
        public string JobReportID { get; set; }
        public string UpdateReportTag { get; set; }
    }
}
