using System.Data;
using System.Collections.Generic;
using System.ServiceModel;
using System.Runtime.InteropServices;

[System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
[ServiceContract(Namespace = "http://ef.elmetro.example/dymgr", ConfigurationName = "IDynamicService")]
[ComVisible(false), Guid("D5B0B955-30FB-44DC-936C-7E8280452387")]
public interface IDynamicService
{
    [OperationContract(Action = "http://ef.elmetro.example/dymgr/IDynamicService/requestData", ReplyAction = "http://ef.elmetro.example/dymgr/IDynamicService/requestDataResponse")]
    string requestData(string ykiho, string json);
    [OperationContract(Action = "http://ef.elmetro.example/dymgr/IDynamicService/requestSimpleData", ReplyAction = "http://ef.elmetro.example/dymgr/IDynamicService/requestSimpleDataResponse")]
    string requestSimpleData(string json);
    [OperationContract]
    bool GetStdVldData(ref DataSet dsData, ref string strErrMsg);
    [OperationContract]
    void SaveErrorLog(List<string> lstErrMsg);
}
