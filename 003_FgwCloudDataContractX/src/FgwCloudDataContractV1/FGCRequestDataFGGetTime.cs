using System.Runtime.Serialization;

namespace FgwCloudDataContractV1
{
    /// <summary>
    /// fgwcloud/v1/fggettime.cgi REST(application/json)リクエストデータ
    /// </summary>
    [DataContractAttribute()]
    public class FGCRequestDataFGGetTime
    {
    }
}
