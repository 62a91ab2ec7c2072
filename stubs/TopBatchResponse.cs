// Stand-in for the TOP SDK's batch response (no registry serves the SDK): the error fields
// that the library reads.
namespace Top.Api
{
    using System.Xml.Serialization;

    public class TopBatchResponse
    {
        [XmlElement("code")]
        public string ErrCode { get; set; }

        [XmlElement("sub_code")]
        public string SubErrCode { get; set; }

        [XmlElement("sub_msg")]
        public string SubErrMsg { get; set; }
    }
}
