/*
 * Sends JSON requests, standard-validation data queries and error logs to a WCF service. Every
 * call opens a new DynamicServiceClient over a shared WSHttpBinding and the URL read at
 * construction. Failures do not leave these methods as exceptions. requestData and
 * requestSimpleData turn them into a DynamicResponse with Result false and an error.agent code.
 * GetStdVldData reports them through its error-message argument. SaveErrorLog drops them. The
 * binding has no message security and very large size limits, and the URL comes from an XML
 * settings file, with a fallback to a fixed localhost address.
 */
namespace ELMETRO.DynamicEntry.Service.Library
{
    using ELMETRO.DynamicEntry.ResponseModel;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;

    [Guid("15D18DD8-606C-400A-9A56-CEDD23EF11E6"), ClassInterface(ClassInterfaceType.AutoDual), ComVisible(false)]
    public class DynamicServiceLibrary
    {
        private WSHttpBinding binding;
        private string url;

        /// <summary>
        /// InitBinding must run before any call, because each service method builds its client from
        /// Binding and Url.
        /// </summary>
        public DynamicServiceLibrary()
        {
            this.InitBinding();
            this.Url = this.GetValueBySectionNameAndKey("appSettings", "DynamicServer.Url");
        }

        public DynamicServiceLibrary(ContextName contextName)
        {
            this.InitBinding();
            this.Url = this.GetValueBySectionNameAndKey("appSettings", "DynamicServer.Url");
        }

        /// <summary>
        /// Every timeout is three minutes. Message, string, array and name-table limits are
        /// int.MaxValue so that large DataSet and JSON replies are not rejected. Nesting depth is
        /// capped at 32.
        /// </summary>
        private void InitBinding()
        {
            this.Binding = new WSHttpBinding();
            this.Binding.OpenTimeout = new TimeSpan(0, 3, 0);
            this.Binding.CloseTimeout = new TimeSpan(0, 3, 0);
            this.Binding.ReceiveTimeout = new TimeSpan(0, 3, 0);
            this.Binding.SendTimeout = new TimeSpan(0, 3, 0);
            this.Binding.BypassProxyOnLocal = false;
            this.Binding.UseDefaultWebProxy = true;
            this.Binding.AllowCookies = false;
            this.Binding.MaxBufferPoolSize = int.MaxValue;
            this.Binding.MaxReceivedMessageSize = int.MaxValue;
            this.Binding.MessageEncoding = WSMessageEncoding.Text;
            this.Binding.TextEncoding = Encoding.UTF8;
            this.Binding.ReaderQuotas.MaxDepth = 32;
            this.Binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            this.Binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            this.Binding.ReaderQuotas.MaxBytesPerRead = 4096;
            this.Binding.ReaderQuotas.MaxNameTableCharCount = int.MaxValue;
            this.Binding.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.None;
            this.Binding.Security.Transport.Realm = "";
            this.Binding.Security.Mode = SecurityMode.None;
            this.Binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Windows;
            // Because this assignment comes later, the effective setting is false even though it
            // is set to true above.
            this.Binding.UseDefaultWebProxy = false;
        }

        public DynamicResponse requestData(string ykiho, string fnctNm, string json)
        {
            // The client is disposed at the end of the using block whether the call succeeds or
            // not.
            using (DynamicServiceClient client = new DynamicServiceClient(this.Binding, new EndpointAddress(this.Url)))
            {
                try
                {
                    // Deserialization runs inside the try as well, so a reply that is not valid
                    // JSON ends up as error.agent.unknown.
                    return JsonConvert.DeserializeObject<DynamicResponse>(client.requestData(ykiho, json));
                }
                catch (EndpointNotFoundException exception)
                {
                    // Abort tears down the channel first, so disposing the client afterwards does
                    // not attempt a graceful close on a faulted channel.
                    client.Abort();
                    return new DynamicResponse { Result = false, ErrorMessage = exception.Message, ErrorCode = "error.agent.endpoint" };
                }
                catch (Exception exception)
                {
                    client.Abort();
                    return new DynamicResponse { Result = false, ErrorMessage = exception.Message, ErrorCode = "error.agent.unknown" };
                }
            }
        }

        public DynamicResponse requestSimpleData(string fnctNm, string json)
        {
            using (DynamicServiceClient client = new DynamicServiceClient(this.Binding, new EndpointAddress(this.Url)))
            {
                try
                {
                    return JsonConvert.DeserializeObject<DynamicResponse>(client.requestSimpleData(json));
                }
                catch (EndpointNotFoundException exception)
                {
                    client.Abort();
                    return new DynamicResponse { Result = false, ErrorMessage = exception.Message, ErrorCode = "error.agent.endpoint" };
                }
                catch (Exception exception)
                {
                    client.Abort();
                    return new DynamicResponse { Result = false, ErrorMessage = exception.Message, ErrorCode = "error.agent.unknown" };
                }
            }
        }

        /// <summary>
        /// Returns false and puts the exception message into strErrMsg if the call throws. On
        /// success, both ref arguments carry what the service sent back.
        /// </summary>
        public bool GetStdVldData(ref DataSet dsData, ref string strErrMsg)
        {
            using (DynamicServiceClient client = new DynamicServiceClient(this.Binding, new EndpointAddress(this.Url)))
            {
                bool result = false;
                try
                {
                    result = client.GetStdVldData(ref dsData, ref strErrMsg);
                }
                catch (Exception exception)
                {
                    client.Abort();
                    strErrMsg = exception.Message;
                }
                return result;
            }
        }

        /// <summary>
        /// Reads the value attribute of the add element whose key matches, inside the named section
        /// of a fixed config file. A missing entry gives the localhost default silently. A load or
        /// parse error shows a message box and gives the same default.
        /// </summary>
        internal string GetValueBySectionNameAndKey(string sectionName, string key)
        {
            string value = "";
            try
            {
                string fileName = string.Format("{0}\\{1}", "C:\\Temp\\ELMETRO", "ElmetroIea.config");
                XmlDocument document = new XmlDocument();
                // With no resolver, the document does not fetch DTDs or other external resources
                // named in the file.
                document.XmlResolver = null;
                document.Load(fileName);
                XmlNode node = document.SelectSingleNode(string.Format("//{0}/add[@key='{1}']", sectionName, key));
                if (node != null)
                {
                    value = node.Attributes["value"].Value;
                }
                else
                {
                    value = "http://localhost:3333/dymgr";
                }
            }
            catch (Exception)
            {
                MessageBox.Show("서비스 url 정보를 불러오는중에 에러가 발생하였습니다.");
                value = "http://localhost:3333/dymgr";
            }
            return value;
        }

        /// <summary>
        /// Any exception is swallowed after Abort, so the caller never learns whether the log was
        /// stored.
        /// </summary>
        public void SaveErrorLog(List<string> lstErrMsg)
        {
            using (DynamicServiceClient client = new DynamicServiceClient(this.Binding, new EndpointAddress(this.Url)))
            {
                try
                {
                    client.SaveErrorLog(lstErrMsg);
                }
                catch (Exception)
                {
                    client.Abort();
                }
            }
        }

        public WSHttpBinding Binding
        {
            get
            {
                return this.binding;
            }
            set
            {
                this.binding = value;
            }
        }

        public string Url
        {
            get
            {
                return this.url;
            }
            set
            {
                this.url = value;
            }
        }

        public enum ContextName
        {
            RtsMgr,
            EmrMgr
        }
    }
}
