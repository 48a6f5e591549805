using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Channels;

[GeneratedCode("System.ServiceModel", "4.0.0.0"), DebuggerStepThrough, ComVisible(false), Guid("47e52cca-52d6-4942-a76e-765049c6dde8")]
public class DynamicServiceClient : ClientBase<IDynamicService>, IDynamicService
{
    public DynamicServiceClient()
    {
    }

    public DynamicServiceClient(string endpointConfigurationName) : base(endpointConfigurationName)
    {
    }

    public DynamicServiceClient(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress)
    {
    }

    public DynamicServiceClient(string endpointConfigurationName, EndpointAddress remoteAddress) : base(endpointConfigurationName, remoteAddress)
    {
    }

    public DynamicServiceClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
    {
    }

    public string requestData(string ykiho, string json)
    {
        return base.Channel.requestData(ykiho, json);
    }

    public string requestSimpleData(string json)
    {
        return base.Channel.requestSimpleData(json);
    }

    public bool GetStdVldData(ref DataSet dsData, ref string strErrMsg)
    {
        return base.Channel.GetStdVldData(ref dsData, ref strErrMsg);
    }

    public void SaveErrorLog(List<string> lstErrMsg)
    {
        base.Channel.SaveErrorLog(lstErrMsg);
    }
}
